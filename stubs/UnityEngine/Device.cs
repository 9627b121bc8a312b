// Stand-in for the Unity engine: device parts (AndroidJavaClass/Object, Ping, SystemInfo, TouchScreenKeyboard).
using System;
using System.Net.NetworkInformation;

namespace UnityEngine
{
	// No Android runtime: only android.os.Build.MODEL answers, from the DEVICE_MODEL setting.
	public class AndroidJavaObject : IDisposable
	{
		internal string m_ClassName;

		public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

		public T Get<T>(string fieldName) { return default(T); }

		public T GetStatic<T>(string fieldName)
		{
			if (m_ClassName == "android.os.Build" && fieldName == "MODEL" && typeof(T) == typeof(string))
				return (T)(object)(Environment.GetEnvironmentVariable("DEVICE_MODEL") ?? "");
			return default(T);
		}

		public void Call(string methodName, params object[] args) { }

		public T Call<T>(string methodName, params object[] args) { return default(T); }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	// A real ICMP ping: isDone once a reply came back; time is -1 until then.
	public sealed class Ping
	{
		volatile bool m_Done;
		volatile int m_Time = -1;
		readonly string m_IP;

		public Ping(string address)
		{
			m_IP = address;
			try
			{
				new System.Net.NetworkInformation.Ping().SendPingAsync(address, 5000).ContinueWith(t =>
				{
					if (t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion && t.Result.Status == IPStatus.Success)
					{
						m_Time = (int)t.Result.RoundtripTime;
						m_Done = true;
					}
				});
			}
			catch (Exception) { }
		}

		public bool isDone { get { return m_Done; } }
		public int time { get { return m_Time; } }
		public string ip { get { return m_IP; } }
	}

	public sealed class SystemInfo
	{
		public static string deviceName { get { return Environment.MachineName; } }
	}

	public sealed class TouchScreenKeyboard
	{
		public static bool autorotateToPortrait = true;
		public static bool autorotateToPortraitUpsideDown = true;
		public static bool autorotateToLandscapeLeft = true;
		public static bool autorotateToLandscapeRight = true;
	}
}
