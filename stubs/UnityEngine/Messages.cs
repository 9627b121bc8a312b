// Stand-in for the Unity engine: script messages by reflection (private and inherited methods included).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	internal static class Messages
	{
		internal sealed class Method
		{
			public MethodInfo info;
			public Type[] parameters;

			public object Invoke(object target, object[] args)
			{
				object[] a = null;
				if (parameters.Length > 0)
				{
					a = new object[parameters.Length];
					for (int i = 0; i < a.Length; i++)
					{
						object v = args[i];
						Type p = parameters[i];
						a[i] = v != null && !p.IsInstanceOfType(v) && p.IsPrimitive && v is IConvertible ? Convert.ChangeType(v, p) : v;
					}
				}
				return info.Invoke(target, BindingFlags.DoNotWrapExceptions, null, a, null);
			}
		}

		internal sealed class TypeMessages
		{
			public Method Awake, Start, Update, LateUpdate, FixedUpdate, OnGUI, OnEnable, OnDisable, OnDestroy;
		}

		static readonly Dictionary<Type, Dictionary<string, Method[]>> s_Methods = new Dictionary<Type, Dictionary<string, Method[]>>();
		static readonly Dictionary<Type, TypeMessages> s_Types = new Dictionary<Type, TypeMessages>();

		// Every method of that name, the most derived first.
		static Method[] All(Type type, string name)
		{
			Dictionary<string, Method[]> byName;
			if (!s_Methods.TryGetValue(type, out byName))
				s_Methods[type] = byName = new Dictionary<string, Method[]>();
			Method[] list;
			if (byName.TryGetValue(name, out list))
				return list;
			List<Method> found = new List<Method>();
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && !mi.IsGenericMethodDefinition)
						found.Add(new Method { info = mi, parameters = Array.ConvertAll(mi.GetParameters(), p => p.ParameterType) });
			return byName[name] = found.ToArray();
		}

		// By argument count; a method without parameters also takes a message sent with one value.
		internal static Method Find(Type type, string name, int argCount)
		{
			Method[] list = All(type, name);
			foreach (Method m in list)
				if (m.parameters.Length == argCount)
					return m;
			foreach (Method m in list)
				if (m.parameters.Length == 0)
					return m;
			return null;
		}

		internal static TypeMessages For(Type type)
		{
			TypeMessages tm;
			if (!s_Types.TryGetValue(type, out tm))
				s_Types[type] = tm = new TypeMessages
				{
					Awake = Find(type, "Awake", 0), Start = Find(type, "Start", 0), Update = Find(type, "Update", 0),
					LateUpdate = Find(type, "LateUpdate", 0), FixedUpdate = Find(type, "FixedUpdate", 0), OnGUI = Find(type, "OnGUI", 0),
					OnEnable = Find(type, "OnEnable", 0), OnDisable = Find(type, "OnDisable", 0), OnDestroy = Find(type, "OnDestroy", 0)
				};
			return tm;
		}

		// Calls a message; an exception is logged (as Unity does) and the frame goes on.
		internal static object Call(MonoBehaviour target, Method m)
		{
			if (m == null)
				return null;
			try { return m.Invoke(target, null); }
			catch (Exception e) { Host.LogException(e); return null; }
		}

		public static bool Send(Component target, string method, object[] args)
		{
			Method m = Find(target.GetType(), method, args.Length);
			if (m == null)
				return false;
			try
			{
				IEnumerator routine = m.Invoke(target, args) as IEnumerator;
				MonoBehaviour mb = target as MonoBehaviour;
				if (routine != null && (object)mb != null)
					mb.StartCoroutine(routine);
			}
			catch (Exception e) { Host.LogException(e); }
			return true;
		}

		static bool SendTo(GameObject go, string method, object[] args)
		{
			bool found = false;
			if (go.m_Active && !go.m_Destroyed)
				foreach (Component c in go.m_Components.ToArray())
					if (c is MonoBehaviour && !c.m_Destroyed)
						found |= Send(c, method, args);
			return found;
		}

		public static void SendToGameObject(GameObject go, string method, object[] args) { SendTo(go, method, args); }

		public static void SendToAll(string method, object[] args)
		{
			foreach (MonoBehaviour mb in Host.s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_GameObject.m_Active && !mb.m_GameObject.m_IsAsset)
					Send(mb, method, args);
		}

		// mode 0: that object, 1: it and its parents, 2: it and all its children.
		internal static void Deliver(GameObject go, int mode, string method, object[] args, SendMessageOptions options)
		{
			bool found = mode == 2 ? Broadcast(go, method, args) : SendTo(go, method, args);
			if (mode == 1)
				for (Transform t = go.m_Transform.m_Parent; (object)t != null; t = t.m_Parent)
					found |= SendTo(t.m_GameObject, method, args);
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}

		static bool Broadcast(GameObject go, string method, object[] args)
		{
			bool found = SendTo(go, method, args);
			foreach (Transform t in go.m_Transform.m_Children.ToArray())
				found |= Broadcast(t.m_GameObject, method, args);
			return found;
		}
	}
}
