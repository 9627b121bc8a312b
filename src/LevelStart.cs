using UnityEngine;

/// <summary>
/// In each level scene: hands the level's respawn points to LevelStatus once the scene is loaded.
/// </summary>
public class LevelStart : MonoBehaviour
{
	public Transform respawnPointsParent;
	
	void Start()
	{
		Utils.LevelStatusSingleton.StartLevel(respawnPointsParent);
	}
}
