using System;
using UnityEngine;

// Small helpers for writing the scene list: the plainest form of the scenes the game loads.
public static partial class Scenes
{
	// A GameObject with the given components, under parent (if any), at a local position.
	public static GameObject Obj(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent;
		foreach (Type t in components)
			go.AddComponent(t);
		return go;
	}

	public static GameObject Obj(string name, params Type[] components)
	{
		return Obj(name, null, components);
	}

	public static T Add<T>(GameObject go) where T : Component
	{
		return (T)go.AddComponent(typeof(T));
	}

	// n children named prefix0..prefix(n-1) (or the given names), each with the components.
	public static GameObject[] Children(Transform parent, string prefix, int n, params Type[] components)
	{
		GameObject[] list = new GameObject[n];
		for (int i = 0; i < n; i++)
			list[i] = Obj(prefix + i, parent, components);
		return list;
	}

	public static T[] Comps<T>(GameObject[] objects) where T : Component
	{
		return Array.ConvertAll(objects, o => o.GetComponent<T>());
	}
}
