using UnityEngine;

public static class Cnst
{
	// Names of the story levels, indexed by level number - 1.
	public static string[] LEVEL_NAMES = new string[] { "The Farm", "The Forest", "The Village", "The Quarry", "The Swamp", "The Mountain", "The Castle", "The Stadium" };
}
