// Stand-in for the Unity engine: Application (levels from the Host's scene list, quit, URLs, data path, licence check).
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class Application
	{
		internal static int s_Level = -1;
		internal static string s_LevelName = "";
		static string s_DataPath;

		public static int loadedLevel { get { return s_Level; } }
		public static string loadedLevelName { get { return s_LevelName; } }
		public static bool isLoadingLevel { get { return Host.s_PendingLoad >= 0; } }

		// LoadLevel happens at the end of the frame; LoadLevelAdditive builds at once and keeps what is loaded.
		public static void LoadLevel(int index) { Load(index, index.ToString(), false); }
		public static void LoadLevel(string name) { Load(Host.LevelIndex(name), name, false); }
		public static void LoadLevelAdditive(int index) { Load(index, index.ToString(), true); }
		public static void LoadLevelAdditive(string name) { Load(Host.LevelIndex(name), name, true); }

		static void Load(int index, string label, bool additive)
		{
			if (!Host.CheckLevel(index, label))
				return;
			if (additive)
				Host.Build(index);
			else
				Host.s_PendingLoad = index;
		}

		public static void Quit()
		{
			if (Host.QuitRequested)
				return;
			Messages.SendToAll("OnApplicationQuit", new object[0]);
			PlayerPrefs.Save();
			Host.RequestQuit();
		}

		public static void OpenURL(string url) { Host.Print("url " + url); }

		public static string persistentDataPath
		{
			get
			{
				if (s_DataPath == null)
				{
					s_DataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
					if (string.IsNullOrEmpty(s_DataPath))
						s_DataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
				}
				return s_DataPath;
			}
			set
			{
				PlayerPrefs.Reload();
				s_DataPath = value;
			}
		}

		public static bool isEditor { get { return false; } }

		// The game's licence check stays in force: available, and this build is not genuine.
		public static bool genuineCheckAvailable { get { return true; } }
		public static bool genuine { get { return false; } }
	}
}
