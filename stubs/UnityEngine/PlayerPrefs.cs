// Stand-in for the Unity engine: PlayerPrefs, kept in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string s_Folder;
		static bool s_Dirty;

		static string FilePath(string folder) { return Path.Combine(folder, "playerprefs.txt"); }

		// One line a key: type letter, key and value, tab-separated, with \ t n r escaped.
		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values != null)
					return s_Values;
				s_Values = new Dictionary<string, object>();
				s_Folder = Application.persistentDataPath;
				string file = FilePath(s_Folder);
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file))
					{
						string[] f = line.Split('\t');
						if (f.Length != 3)
							continue;
						string key = Unescape(f[1]), v = Unescape(f[2]);
						if (f[0] == "i")
							s_Values[key] = int.Parse(v, CultureInfo.InvariantCulture);
						else if (f[0] == "f")
							s_Values[key] = float.Parse(v, CultureInfo.InvariantCulture);
						else
							s_Values[key] = v;
					}
				return s_Values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					c = s[++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				b.Append(c);
			}
			return b.ToString();
		}

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			Changed();
		}

		// Written at once between frames, at the end of the frame during one.
		static void Changed()
		{
			s_Dirty = true;
			// Unity writes to disk only on Save or on quit; here each change reaches the file by
			// the end of the frame.
			if (!Host.s_InStep)
				Save();
		}

		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
			Changed();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Changed();
		}

		public static void Save()
		{
			if (s_Values == null || !s_Dirty)
				return;
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in s_Values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				b.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			Directory.CreateDirectory(s_Folder);
			File.WriteAllText(FilePath(s_Folder), b.ToString());
			s_Dirty = false;
		}

		// Saves to the old folder and reads again from Application.persistentDataPath.
		internal static void Reload()
		{
			Save();
			s_Values = null;
		}
	}
}
