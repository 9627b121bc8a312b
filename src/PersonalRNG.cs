using UnityEngine;

/// <summary>
/// A random sequence of its own (linear congruential), so that two devices given the same seed
/// draw the same numbers for an enemy.
/// </summary>
public class PersonalRNG
{
	public int seed;
	
	public PersonalRNG()
	{
		seed = Random.Range(1, int.MaxValue);
	}
	
	// In [0, 1): the top 24 bits of the next step.
	public float value
	{
		get
		{
			seed = seed * 1103515245 + 12345;
			return ((seed >> 7) & 0xffffff) / 16777216.0f;
		}
	}
	
	public float Range(float min, float max)
	{
		return min + (max - min) * value;
	}
}
