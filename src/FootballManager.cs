using UnityEngine;

/// <summary>
/// Referee of the football field (object "FootballController").
/// </summary>
public class FootballManager : MonoBehaviour
{
	// Both sides are down.
	public void ShowDrawMessage()
	{
		Utils.LevelStatusSingleton.ShowText("Draw!");
	}
}
