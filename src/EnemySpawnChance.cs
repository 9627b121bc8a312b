using UnityEngine;

/// <summary>
/// Chance (0..1) of each enemy type being a candidate at each campaign spawn.
/// </summary>
[System.Serializable]
public class EnemySpawnChance
{
	public float Demolition;
	public float Shooter;
	public float Bomber;
	public float Flamer;
}
