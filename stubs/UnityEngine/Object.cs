// Stand-in for the Unity engine: Object, the base of engine objects (identity, null checks, Destroy, Instantiate, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextID;
		internal int m_InstanceID = ++s_NextID;
		internal string m_Name = "";
		internal bool m_Destroyed;

		public string name
		{
			get { Component c = this as Component; return (object)c != null && (object)c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name; }
			set { Component c = this as Component; if ((object)c != null && (object)c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
		}

		public int GetInstanceID() { return m_InstanceID; }

		public override int GetHashCode() { return m_InstanceID; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if ((object)o == null && other != null)
				return false;
			return Compare(this, o);
		}

		// As in Unity: a destroyed object equals null.
		static bool Compare(Object a, Object b)
		{
			if ((object)a == null)
				return (object)b == null || b.m_Destroyed;
			if ((object)b == null)
				return a.m_Destroyed;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object x, Object y) { return Compare(x, y); }
		public static bool operator !=(Object x, Object y) { return !Compare(x, y); }
		public static implicit operator bool(Object exists) { return !Compare(exists, null); }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		// Unity destroys at the end of the frame (or after t seconds of game time).
		public static void Destroy(Object obj, float t)
		{
			if ((object)obj == null)
				return;
			// Outside a frame step, a delay of zero destroys the object at once in this stub, so
			// it already equals null on return; Unity still waits for the end of the frame.
			if (t <= 0f && !Host.s_InStep)
				DestroyNow(obj);
			else
				Host.s_Destroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
		}

		public static void DestroyImmediate(Object obj)
		{
			if ((object)obj != null)
				DestroyNow(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed)
				return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if ((object)go != null)
				go.DestroyTree();
			else if (c is Transform)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if ((object)c != null)
				c.DestroyComponent();
			else
				obj.m_Destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			// Any GameObject or component gets the flag in this stub, unlike Unity, which keeps
			// only root objects (and components on them) across loads and warns for the others.
			GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
			if ((object)go != null)
				go.m_DontDestroy = true;
		}

		public static Object Instantiate(Object original) { return Clone(original, false, default(Vector3), default(Quaternion)); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }

		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
			if ((object)src == null)
			{
				// A null original reaches this line and throws NullReferenceException in this
				// stub, whereas Unity throws an ArgumentException.
				Object o = (Object)original.MemberwiseClone();
				o.m_InstanceID = ++s_NextID;
				o.m_Name = original.m_Name + "(Clone)";
				o.m_Destroyed = false;
				return o;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> made = new List<GameObject>();
			GameObject copy = CloneTree(src, map, made);
			foreach (object o in map.Values)
				if (o is Component)
					Remap(o, map);
			Transform t = copy.m_Transform;
			t.m_LocalPosition = place ? position : src.m_Transform.position;
			t.m_LocalRotation = place ? rotation : src.m_Transform.rotation;
			copy.m_Name = src.m_Name + "(Clone)";
			foreach (GameObject g in made)
				Host.AddObject(g);
			if (Host.s_Building == null)
				Host.AwakeAll(made);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<GameObject> made)
		{
			GameObject g = (GameObject)src.MemberwiseClone();
			g.m_InstanceID = ++s_NextID;
			g.m_IsAsset = g.m_DontDestroy = g.m_Destroyed = false;
			g.m_Components = new List<Component>();
			map[src] = g;
			made.Add(g);
			foreach (Component c in src.m_Components)
			{
				Component k = (Component)c.MemberwiseClone();
				k.m_InstanceID = ++s_NextID;
				k.m_GameObject = g;
				MonoBehaviour mb = k as MonoBehaviour;
				if ((object)mb != null)
					mb.m_Awoken = mb.m_Started = mb.m_EnableSent = false;
				g.m_Components.Add(k);
				map[c] = k;
			}
			Transform t = g.m_Transform = (Transform)map[src.m_Transform];
			t.m_Parent = null;
			t.m_Children = new List<Transform>();
			foreach (Transform child in src.m_Transform.m_Children)
			{
				GameObject cg = CloneTree(child.m_GameObject, map, made);
				cg.m_Transform.m_Parent = t;
				t.m_Children.Add(cg.m_Transform);
			}
			return g;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		// Fields that may hold references into the cloned hierarchy (the engine's own bookkeeping excluded).
		static FieldInfo[] RefFields(Type type)
		{
			FieldInfo[] list;
			if (s_Fields.TryGetValue(type, out list))
				return list;
			List<FieldInfo> found = new List<FieldInfo>();
			for (Type t = type; t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.FieldType.IsValueType && f.FieldType != typeof(string))
						found.Add(f);
			return s_Fields[type] = found.ToArray();
		}

		// Arrays and lists are copied (as Unity's serialiser does); references into the clone are redirected.
		static void Remap(object target, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in RefFields(target.GetType()))
			{
				object v = f.GetValue(target);
				object n;
				if (v == null)
					continue;
				if (v is Object)
				{
					if (map.TryGetValue(v, out n))
						f.SetValue(target, n);
				}
				else if (v is Array a && a.Rank == 1)
				{
					Array b = (Array)a.Clone();
					if (!a.GetType().GetElementType().IsValueType)
						for (int i = 0; i < b.Length; i++)
						{
							object e = b.GetValue(i);
							if (e != null && map.TryGetValue(e, out n))
								b.SetValue(n, i);
						}
					f.SetValue(target, b);
				}
				else if (v is IList l && v.GetType().IsGenericType)
				{
					IList b = (IList)Activator.CreateInstance(v.GetType());
					foreach (object e in l)
						b.Add(e != null && map.TryGetValue(e, out n) ? n : e);
					f.SetValue(target, b);
				}
			}
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		// Active objects of the loaded scenes only.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Host.s_Objects)
				if (go.m_Active && !go.m_Destroyed && !go.m_IsAsset)
					Collect(go, type, found);
			return found.ToArray();
		}

		public static Object[] FindObjectsOfTypeAll(Type type) { return Resources.FindObjectsOfTypeAll(type); }

		internal static void Collect(GameObject go, Type type, List<Object> found)
		{
			if (type.IsInstanceOfType(go))
				found.Add(go);
			foreach (Component c in go.m_Components)
				if (type.IsInstanceOfType(c))
					found.Add(c);
		}
	}
}
