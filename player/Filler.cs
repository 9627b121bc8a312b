using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

// Fills what a built scene leaves unset, as Unity's deserialiser would: blank placeholders named after
// the field for engine-type fields, empty arrays and lists, "" for strings, new [Serializable] objects.
public static class Filler
{
	const int Columns = 24, Rows = 12, MaxDepth = 7;
	static readonly Assembly Engine = typeof(GameObject).Assembly;
	static readonly GameObject[] slots = new GameObject[Columns * Rows];
	static Camera gridCamera;

	public static void Fill(List<GameObject> built)
	{
		var objects = new List<GameObject>();
		foreach (GameObject go in built)
			Collect(go.transform, objects);
		var scripts = new List<Component>();
		foreach (GameObject go in objects)
			foreach (Component c in go.GetComponents(typeof(Component)))
				if (c != null && c.GetType().Assembly != Engine)
					scripts.Add(c);
		// Cameras first, so that the placeholders can be laid out in front of the scene's camera.
		foreach (Component c in scripts)
			FillFields(c, 0, true);
		gridCamera = null;
		foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)))
			if (gridCamera == null || (cam.gameObject.tag == "MainCamera" && gridCamera.gameObject.tag != "MainCamera"))
				gridCamera = cam;
		foreach (Component c in scripts)
			FillFields(c, 0, false);
	}

	static void Collect(Transform t, List<GameObject> list)
	{
		if (list.Contains(t.gameObject))
			return;
		list.Add(t.gameObject);
		for (int i = 0; i < t.childCount; i++)
			Collect(t.GetChild(i), list);
	}

	static void FillFields(object target, int depth, bool camerasOnly)
	{
		foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.IsInitOnly || f.IsNotSerialized || f.DeclaringType.Assembly == Engine || !Serialized(f.FieldType))
				continue;
			if (camerasOnly && f.FieldType != typeof(Camera))
				continue;
			object value = f.GetValue(target);
			if (value == null || (value is Object o && o == null))
			{
				value = Blank(f.FieldType, f.Name, depth);
				if (value != null)
					f.SetValue(target, value);
			}
			else if (depth < MaxDepth && Custom(f.FieldType))
				FillFields(value, depth + 1, false);
			else if (value is Array array && depth < MaxDepth)
				FillElements(array, depth);
		}
	}

	static void FillElements(Array array, int depth)
	{
		Type e = array.GetType().GetElementType();
		if (e != typeof(string) && !Custom(e))
			return;
		for (int i = 0; i < array.Length; i++)
		{
			if (array.GetValue(i) == null)
				array.SetValue(Blank(e, "", depth), i);
			else if (e != typeof(string))
				FillFields(array.GetValue(i), depth + 1, false);
		}
	}

	static bool Custom(Type t)
	{
		return t.IsClass && t.IsSerializable && !t.IsAbstract && !t.IsGenericType && t.Assembly != Engine
			&& t.Assembly == typeof(SplashScreen).Assembly && !typeof(Object).IsAssignableFrom(t)
			&& !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null;
	}

	static bool Serialized(Type t)
	{
		if (t.IsArray)
			return t.GetArrayRank() == 1 && Serialized(t.GetElementType()) && !t.GetElementType().IsArray;
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			return Serialized(t.GetGenericArguments()[0]);
		return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
			|| (t.IsValueType && t.Assembly == Engine) || Custom(t);
	}

	static object Blank(Type t, string name, int depth)
	{
		if (t == typeof(string))
			return "";
		if (t.IsArray)
			return Array.CreateInstance(t.GetElementType(), 0);
		if (t.IsGenericType)
			return Activator.CreateInstance(t);
		if (t == typeof(GameObject))
			return new GameObject(name);
		if (typeof(Component).IsAssignableFrom(t))
			return Part(t, name);
		if (typeof(Object).IsAssignableFrom(t))
			return Asset(t, name);
		if (Custom(t) && depth < MaxDepth)
		{
			object o = Activator.CreateInstance(t, true);
			FillFields(o, depth + 1, false);
			return o;
		}
		return null;
	}

	static Component Part(Type t, string name)
	{
		if (t == typeof(Collider))
			t = typeof(BoxCollider);
		else if (t == typeof(Renderer))
			t = typeof(MeshRenderer);
		else if (t == typeof(GUIElement))
			t = typeof(GUITexture);
		else if (t == typeof(Component))
			t = typeof(Transform);
		if (t.IsAbstract)
			return null;
		GameObject go = new GameObject(name);
		if (t == typeof(Transform))
			return go.transform;
		if (t == typeof(TextMesh))
			go.AddComponent(typeof(MeshRenderer));
		Component c = go.GetComponent(t);
		if (c == null)
			c = go.AddComponent(t);
		if (c is Collider)
			Place(go);
		return c;
	}

	static Object Asset(Type t, string name)
	{
		Object a;
		if (t == typeof(Texture2D) || t == typeof(Texture))
			a = new Texture2D(64, 64);
		else if (t == typeof(Material))
			a = new Material(Shader.Find("Diffuse"));
		else if (t.IsAbstract)
			return null;
		else
			a = (Object)Activator.CreateInstance(t, true);
		a.name = name;
		return a;
	}

	// A free slot of a grid in front of the scene's camera, far enough from the others that a tap hits it alone.
	static void Place(GameObject go)
	{
		int i = Array.FindIndex(slots, s => s == null);
		if (i < 0)
			return;
		slots[i] = go;
		float step = 1f / (Columns + 1), vx = (i % Columns + 1) * step, vy = 1f - (i / Columns + 1f) / (Rows + 1);
		if (gridCamera != null)
		{
			Vector3 p = gridCamera.ViewportToWorldPoint(new Vector3(vx, vy, 10));
			float size = 0.6f * Mathf.Min((gridCamera.ViewportToWorldPoint(new Vector3(vx + step, vy, 10)) - p).magnitude,
				(gridCamera.ViewportToWorldPoint(new Vector3(vx, vy + 1f / (Rows + 1), 10)) - p).magnitude);
			go.transform.position = p;
			go.transform.rotation = gridCamera.transform.rotation;
			go.transform.localScale = Vector3.one * size;
		}
		else
		{
			go.transform.position = new Vector3((vx - 0.5f) * 13f, (vy - 0.5f) * 6.9f, 10);
			go.transform.localScale = Vector3.one * 0.3f;
		}
	}
}
