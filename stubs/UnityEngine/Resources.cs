// Stand-in for the Unity engine: Resources, which answers every path with a blank asset of the asked type.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Resources
	{
		internal static bool s_MakingAsset;
		internal static List<GameObject> s_Assets = new List<GameObject>();
		static Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		// The same path and type give the same asset, as in Unity.
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			Object asset;
			if (!s_Loaded.TryGetValue(key, out asset) || asset == null)
				s_Loaded[key] = asset = Blank(path.Substring(path.LastIndexOf('/') + 1), systemTypeInstance);
			return asset;
		}

		internal static Object Blank(string name, Type type)
		{
			Object asset;
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				s_MakingAsset = true;
				GameObject go;
				try { go = new GameObject(name); }
				finally { s_MakingAsset = false; }
				asset = type == typeof(Object) || type == typeof(GameObject) ? go : (go.GetComponent(type) ?? go.AddComponent(type));
			}
			else if (type.IsAssignableFrom(typeof(Texture2D)))
				asset = new Texture2D(64, 64);
			else
				asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}

		// Every object, inactive ones and assets included.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Host.s_Objects)
				if (!go.m_Destroyed && !go.m_IsAsset)
					Object.Collect(go, type, found);
			foreach (GameObject go in s_Assets)
				if (!go.m_Destroyed)
					Object.Collect(go, type, found);
			return found.ToArray();
		}

		internal static void Reset()
		{
			foreach (GameObject go in s_Assets)
				go.MarkDestroyed();
			s_Assets.Clear();
			s_Loaded.Clear();
		}
	}
}
