// Stand-in for the Unity engine: Host, the player loop (scene list, frames, output) that the Player and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>
		/// Every frame advances time by this fixed 1/30 s step, whereas Unity's deltaTime follows
		/// the real frame time.
		/// </summary>
		const float FrameStep = 1f / 30f;
		static readonly List<KeyValuePair<string, Action>> s_Scenes = new List<KeyValuePair<string, Action>>();
		internal static List<GameObject> s_Objects = new List<GameObject>();
		internal static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static List<GameObject> s_Building;
		internal static List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
		internal static bool s_InStep, s_Dirty;
		internal static int s_PendingLoad = -1;
		static bool s_Quit;

		// Called after a scene's build ran, with the objects it made, before their Awake.
		public static Action<List<GameObject>> SceneBuilt;
		public static event Action<string> Output;
		public static bool QuitRequested { get { return s_Quit; } }

		public static void AddScene(string name, Action build) { s_Scenes.Add(new KeyValuePair<string, Action>(name, build)); }
		public static void ClearScenes() { s_Scenes.Clear(); }
		public static void Print(string line) { if (Output != null) Output(line); }

		internal static void RequestQuit()
		{
			s_Quit = true;
			Print("quit");
		}

		internal static void LogException(Exception e)
		{
			string[] lines = e.ToString().Split('\n');
			Print("error: " + lines[0].Trim() + (lines.Length > 1 ? " " + lines[1].Trim() : ""));
		}

		public static void Start()
		{
			Application.LoadLevel(0);
			LoadPending();
		}

		public static void Run(float seconds)
		{
			for (int i = (int)Math.Ceiling(seconds / FrameStep - 1e-4); i > 0; i--)
				Step();
		}

		// A level asked for in a frame loads at the start of the next one, once that frame was shown.
		public static void Step()
		{
			LoadPending();
			s_InStep = true;
			try
			{
				Time.Advance(FrameStep);
				RunDestroys();
				if (s_Dirty)
				{
					s_Objects.RemoveAll(go => go.m_Destroyed || go.m_IsAsset);
					s_Behaviours.RemoveAll(mb => mb.m_Destroyed || mb.m_GameObject.m_IsAsset);
					s_Dirty = false;
				}
				MonoBehaviour[] list = s_Behaviours.ToArray();
				foreach (MonoBehaviour mb in list)
					if (!mb.m_Started && mb.Live)
					{
						mb.m_Started = true;
						IEnumerator routine = Messages.Call(mb, mb.Msgs.Start) as IEnumerator;
						if (routine != null)
							mb.StartCoroutine(routine);
					}
				// FixedUpdate and the physics step run exactly once per frame here, using the
				// frame's delta. Unity runs them on a separate fixed timestep (0.02 s by default),
				// zero or more times per frame.
				Call(list, m => m.FixedUpdate);
				Physics.Step(Time.deltaTime);
				Call(list, m => m.Update);
				Coroutine.ResumeAll();
				Call(list, m => m.LateUpdate);
				GUI.BeginFrame();
				Call(list, m => m.OnGUI);
				Input.EndFrame();
				RunDestroys();
				PlayerPrefs.Save();
			}
			finally
			{
				s_InStep = false;
			}
		}

		static void Call(MonoBehaviour[] list, Func<Messages.TypeMessages, Messages.Method> message)
		{
			foreach (MonoBehaviour mb in list)
				if (mb.m_Started && mb.Live)
				{
					Messages.Method m = message(mb.Msgs);
					if (m != null)
						Messages.Call(mb, m);
				}
		}

		static void RunDestroys()
		{
			double now = Time.s_Time + 1e-6;
			List<KeyValuePair<Object, double>> due = s_Destroys.FindAll(d => d.Value <= now);
			if (due.Count == 0)
				return;
			s_Destroys.RemoveAll(d => d.Value <= now);
			foreach (KeyValuePair<Object, double> d in due)
				Object.DestroyNow(d.Key);
		}

		internal static int LevelIndex(string name) { return s_Scenes.FindIndex(s => s.Key == name); }

		internal static bool CheckLevel(int index, string label)
		{
			if (index >= 0 && index < s_Scenes.Count)
				return true;
			Debug.LogError("Level '" + label + "' (" + index + ") couldn't be loaded because it has not been added to the build settings.");
			return false;
		}

		static void LoadPending()
		{
			if (s_PendingLoad < 0)
				return;
			int index = s_PendingLoad;
			s_PendingLoad = -1;
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && !go.m_IsAsset && !go.m_DontDestroy && (object)go.m_Transform.m_Parent == null)
					go.DestroyTree();
			Time.s_LevelLoadTime = Time.s_Time;
			Application.s_Level = index;
			Application.s_LevelName = s_Scenes[index].Key;
			Build(index);
			Print("scene " + s_Scenes[index].Key);
			Messages.SendToAll("OnLevelWasLoaded", new object[] { index });
		}

		// Objects made by the build (and by SceneBuilt) get Awake and OnEnable only afterwards, as Unity loads fields first.
		internal static void Build(int index)
		{
			List<GameObject> prev = s_Building, built = new List<GameObject>();
			s_Building = built;
			try
			{
				s_Scenes[index].Value();
				if (SceneBuilt != null)
					SceneBuilt(new List<GameObject>(built));
			}
			finally
			{
				s_Building = prev;
			}
			if (prev != null)
				prev.AddRange(built);
			else
				AwakeAll(built);
		}

		internal static void AddObject(GameObject go)
		{
			if (go.m_IsAsset)
			{
				Resources.s_Assets.Add(go);
				return;
			}
			s_Objects.Add(go);
			if (s_Building != null)
				s_Building.Add(go);
			foreach (Component c in go.m_Components)
				if (c is MonoBehaviour)
					s_Behaviours.Add((MonoBehaviour)c);
		}

		internal static void AwakeAll(List<GameObject> list)
		{
			foreach (GameObject go in list.ToArray())
				if (go.InScene)
					foreach (Component c in go.m_Components.ToArray())
						(c as MonoBehaviour)?.DoAwake();
			foreach (GameObject go in list.ToArray())
				if (go.InScene)
					foreach (Component c in go.m_Components.ToArray())
						(c as MonoBehaviour)?.DoEnable();
		}

		// For tests: every object goes (without messages), time starts again, prefs are read again.
		public static void Reset()
		{
			foreach (GameObject go in s_Objects)
				go.MarkDestroyed();
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Destroys.Clear();
			Coroutine.s_All.Clear();
			Resources.Reset();
			s_Building = null;
			s_PendingLoad = -1;
			s_Quit = false;
			s_Dirty = false;
			Application.s_Level = -1;
			Application.s_LevelName = "";
			Time.Reset();
			Input.Reset();
			Network.Reset();
			PlayerPrefs.Reload();
		}
	}
}
