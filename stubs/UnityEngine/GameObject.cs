// Stand-in for the Unity engine: GameObject (components, Unity 3 activation, find, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_Active = true;
		internal bool m_IsAsset;
		internal bool m_DontDestroy;
		string m_Tag = "Untagged";
		int m_Layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			m_Name = name;
			m_IsAsset = Resources.s_MakingAsset;
			m_Transform = (Transform)AddRaw(typeof(Transform));
			Host.AddObject(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }
		public Renderer renderer { get { return (Renderer)GetComponent(typeof(Renderer)); } }
		public Collider collider { get { return (Collider)GetComponent(typeof(Collider)); } }
		public AudioSource audio { get { return (AudioSource)GetComponent(typeof(AudioSource)); } }
		public Animation animation { get { return (Animation)GetComponent(typeof(Animation)); } }
		public NetworkView networkView { get { return (NetworkView)GetComponent(typeof(NetworkView)); } }
		public GUIText guiText { get { return (GUIText)GetComponent(typeof(GUIText)); } }
		public GUITexture guiTexture { get { return (GUITexture)GetComponent(typeof(GUITexture)); } }
		public Camera camera { get { return (Camera)GetComponent(typeof(Camera)); } }
		public Rigidbody rigidbody { get { return (Rigidbody)GetComponent(typeof(Rigidbody)); } }

		/// <summary>
		/// Any string is stored here. Unity throws a UnityException when the tag is not defined in
		/// its tag manager.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value; } }
		/// <summary>
		/// Any int is stored here. Unity accepts only layers 0 to 31 and logs an error for any
		/// other value.
		/// </summary>
		public int layer { get { return m_Layer; } set { m_Layer = value; } }
		public bool CompareTag(string tag) { return m_Tag == tag; }

		// Unity 3: applies to this object alone.
		public bool active
		{
			get { return m_Active; }
			set
			{
				if (m_Active == value || m_Destroyed)
					return;
				m_Active = value;
				if (m_IsAsset || Host.s_Building != null)
					return;
				foreach (Component c in m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null)
						continue;
					if (value)
					{
						mb.DoAwake();
						mb.DoEnable();
					}
					else
					{
						mb.DoDisable();
						Coroutine.Stop(mb, null);
					}
				}
			}
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform t in m_Transform.m_Children.ToArray())
				t.m_GameObject.SetActiveRecursively(state);
		}

		internal Component AddRaw(Type type)
		{
			GameObject prev = Component.s_Owner;
			Component.s_Owner = this;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			finally { Component.s_Owner = prev; }
			c.m_GameObject = this;
			m_Components.Add(c);
			return c;
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type q in new Type[] { r.m_Type0, r.m_Type1 })
					if (q != null && GetComponent(q) == null)
						AddComponent(q);
			Component c = AddRaw(componentType);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && !m_IsAsset)
			{
				Host.s_Behaviours.Add(mb);
				if (Host.s_Building == null && m_Active)
				{
					mb.DoAwake();
					mb.DoEnable();
				}
			}
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				for (Type t = c.GetType(); t != null; t = t.BaseType)
					if (t.Name == type)
						return c;
			return null;
		}

		public Component[] GetComponents(Type type) { return m_Components.FindAll(c => type.IsInstanceOfType(c)).ToArray(); }

		public Component GetComponentInChildren(Type type)
		{
			Component found = m_Active ? GetComponent(type) : null;
			if (found != null)
				return found;
			foreach (Transform t in m_Transform.m_Children)
			{
				found = t.m_GameObject.GetComponentInChildren(type);
				if (found != null)
					return found;
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(type, includeInactive, found);
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)c);
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (m_Active || includeInactive)
				foreach (Component c in m_Components)
					if (type.IsInstanceOfType(c))
						found.Add(c);
			foreach (Transform t in m_Transform.m_Children)
				t.m_GameObject.CollectInChildren(type, includeInactive, found);
		}

		internal bool InScene { get { return m_Active && !m_Destroyed && !m_IsAsset; } }

		// A name with '/' is a path: its last parts must match the object and its parents.
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			foreach (GameObject go in Host.s_Objects)
			{
				if (!go.InScene || go.m_Name != parts[parts.Length - 1])
					continue;
				Transform t = go.m_Transform;
				int i = parts.Length - 2;
				for (; i >= 0 && parts[i] != ""; i--)
				{
					t = t.m_Parent;
					if ((object)t == null || t.m_GameObject.m_Name != parts[i])
						break;
				}
				if (i < 0 || (parts[i] == "" && (object)t.m_Parent == null))
					return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null in this stub, whereas Unity throws a
			// UnityException.
			foreach (GameObject go in Host.s_Objects)
				if (go.InScene && go.m_Tag == tag)
					return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array in this stub, whereas Unity throws a
			// UnityException.
			return Host.s_Objects.FindAll(go => go.InScene && go.m_Tag == tag).ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Messages.Deliver(this, 0, methodName, new object[0], options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Deliver(this, 0, methodName, new object[] { value }, options); }

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { Messages.Deliver(this, 1, methodName, new object[0], options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { Messages.Deliver(this, 1, methodName, new object[] { value }, options); }

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { Messages.Deliver(this, 2, methodName, new object[0], options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { Messages.Deliver(this, 2, methodName, new object[] { parameter }, options); }

		// OnDisable and OnDestroy for the whole tree, then every part is marked destroyed.
		internal void DestroyTree()
		{
			if (m_Destroyed)
				return;
			foreach (Transform t in m_Transform.m_Children.ToArray())
				t.m_GameObject.DestroyTree();
			foreach (Component c in m_Components.ToArray())
				if (!(c is Transform))
					c.DestroyComponent();
			Transform p = m_Transform.m_Parent;
			if ((object)p != null)
				p.m_Children.Remove(m_Transform);
			m_Transform.m_Parent = null;
			MarkDestroyed();
		}

		internal void MarkDestroyed()
		{
			m_Destroyed = true;
			foreach (Component c in m_Components)
				c.m_Destroyed = true;
			Host.s_Dirty = true;
		}
	}
}
