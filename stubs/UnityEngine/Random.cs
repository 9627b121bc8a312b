// Stand-in for the Unity engine: Random.
namespace UnityEngine
{
	public sealed class Random
	{
		static int currentSeed = System.Environment.TickCount;
		static System.Random rng = new System.Random(currentSeed);

		public static int seed
		{
			get { return currentSeed; }
			// Reseeds System.Random, so a seed repeats its own sequence here but not the numbers
			// Unity gives for that seed.
			set { currentSeed = value; rng = new System.Random(value); }
		}

		// 0 to 1, both ends included.
		public static float value { get { return (float)(rng.Next(0x1000001) / (double)0x1000000); } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static int Range(int min, int max)
		{
			if (max > min) return min + rng.Next(max - min);
			if (max < min) return min - rng.Next(min - max);
			return min;
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				while (v.sqrMagnitude > 1f);
				return v;
			}
		}
	}
}
