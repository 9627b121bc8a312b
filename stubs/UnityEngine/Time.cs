// Stand-in for the Unity engine: Time, driven by the Host's fixed frame step.
namespace UnityEngine
{
	public sealed class Time
	{
		internal static double s_Time, s_RealTime, s_LevelLoadTime;
		internal static float s_DeltaTime;
		internal static int s_Frame;
		static float s_TimeScale = 1f;

		public static float time { get { return (float)s_Time; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value; } }
		public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }
		public static float realtimeSinceStartup { get { return (float)s_RealTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get { return s_Frame; } }

		internal static void Advance(float step)
		{
			s_Frame++;
			// Real time here advances by the frame step, not by the wall clock as in Unity.
			s_RealTime += step;
			s_DeltaTime = step * s_TimeScale;
			s_Time += s_DeltaTime;
		}

		internal static void Reset()
		{
			s_Time = s_RealTime = s_LevelLoadTime = 0;
			s_DeltaTime = 0f;
			s_Frame = 0;
			s_TimeScale = 1f;
		}
	}
}
