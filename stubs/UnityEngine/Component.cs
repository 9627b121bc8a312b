// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (messages, coroutines).
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal static GameObject s_Owner;
		internal GameObject m_GameObject;

		/// <summary>
		/// The game object comes from s_Owner, so that must be set before construction; Unity
		/// attaches components only through AddComponent.
		/// </summary>
		public Component() { m_GameObject = s_Owner; }

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.m_Transform; } }
		public Renderer renderer { get { return m_GameObject.renderer; } }
		public Collider collider { get { return m_GameObject.collider; } }
		public AudioSource audio { get { return m_GameObject.audio; } }
		public Animation animation { get { return m_GameObject.animation; } }
		public NetworkView networkView { get { return m_GameObject.networkView; } }
		public GUIText guiText { get { return m_GameObject.guiText; } }
		public GUITexture guiTexture { get { return m_GameObject.guiTexture; } }
		public Camera camera { get { return m_GameObject.camera; } }
		public Rigidbody rigidbody { get { return m_GameObject.rigidbody; } }

		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
		public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
		public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() where T : Component { return m_GameObject.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type) { return m_GameObject.GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_GameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName) { m_GameObject.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value) { m_GameObject.SendMessageUpwards(methodName, value); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { m_GameObject.SendMessageUpwards(methodName, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName) { m_GameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { m_GameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, parameter, options); }

		internal void DestroyComponent()
		{
			if (m_Destroyed)
				return;
			MonoBehaviour mb = this as MonoBehaviour;
			if ((object)mb != null)
			{
				mb.DoDisable();
				if (mb.m_Awoken)
					Messages.Call(mb, mb.Msgs.OnDestroy);
				Coroutine.Stop(mb, null);
			}
			m_GameObject.m_Components.Remove(this);
			m_Destroyed = true;
			Host.s_Dirty = true;
		}
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if ((object)mb == null)
					return;
				if (value)
					mb.DoEnable();
				else
					mb.DoDisable();
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started, m_EnableSent;
		Messages.TypeMessages m_Msgs;

		internal Messages.TypeMessages Msgs { get { return m_Msgs ?? (m_Msgs = Messages.For(GetType())); } }

		// Ready for Start, Update and OnGUI.
		internal bool Live { get { return m_Awoken && !m_Destroyed && enabled && m_GameObject.m_Active; } }

		internal void DoAwake()
		{
			if (m_Awoken || m_Destroyed)
				return;
			m_Awoken = true;
			Messages.Call(this, Msgs.Awake);
		}

		internal void DoEnable()
		{
			if (m_EnableSent || !Live)
				return;
			m_EnableSent = true;
			Messages.Call(this, Msgs.OnEnable);
		}

		internal void DoDisable()
		{
			if (!m_EnableSent)
				return;
			m_EnableSent = false;
			Messages.Call(this, Msgs.OnDisable);
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Begin(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null, new object[0]); }

		public Coroutine StartCoroutine(string methodName, object value) { return StartCoroutine(methodName, value, new object[] { value }); }

		Coroutine StartCoroutine(string methodName, object value, object[] args)
		{
			Messages.Method m = Messages.Find(GetType(), methodName, args.Length);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.info.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Coroutine.Begin(this, (IEnumerator)m.Invoke(this, args), methodName);
		}

		// Only coroutines started by that name.
		public void StopCoroutine(string methodName) { Coroutine.Stop(this, methodName); }

		public void StopAllCoroutines() { Coroutine.Stop(this, null); }

		public static void print(object message) { Debug.Log(message); }
	}
}
