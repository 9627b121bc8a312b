// Stand-in for the Unity engine: Screen (a 480 x 320 phone screen) and ScreenOrientation.
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
		Landscape = 3
	}

	public sealed class Screen
	{
		public static int width { get { return 480; } }
		public static int height { get { return 320; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; } = -2;
	}
}
