// Stand-in for the Unity engine: Debug, whose log lines go to the Host's output, and Gizmos (editor drawing: nothing drawn).
namespace UnityEngine
{
	public sealed class Debug
	{
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Host.Print(Text(message)); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Host.Print("warning: " + Text(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Host.Print("error: " + Text(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
