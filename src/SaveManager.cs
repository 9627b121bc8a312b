/*
 * Moves story progress between the live keys read during play and slot copies of them.
 * ResetPrefsForNewGame writes starting values into the live keys. SaveOnSlot and LoadFromSlot both
 * go through CopySlot, whose toSlot flag picks the direction, so every key saved is also loaded.
 * Second-player keys are copied only in network or split-screen games.
 */
using UnityEngine;

/// <summary>
/// Story saves. Slot N keeps each campaign key as key + N (the names Utils.ShowSavedGames reads);
/// numbered keys (level ranks, purchased weapons) as key + number + "_" + N, so that slot keys
/// cannot meet other numbered keys.
/// </summary>
public static class SaveManager
{
	private const int totalLevels = 8;
	private const int totalWeapons = 24;

	/// <summary>
	/// These groups differ in the default passed to GetInt: 0 here and 1 in keysDefault1. A slot
	/// without "PP_CurrentLevel3" therefore loads from slot 3 at level 1.
	/// </summary>
	private static string[] keysDefault0 = new string[] { "PP_TotalScore", "PP_Arcade", "PP_Difficulty", "PP_Character", "PP_Lives", "PP_COOP", "PP_Character_P2", "PP_TotalMoneyEarned", "PP_WeaponB", "PP_WeaponC", "PPA_LostALife" };
	private static string[] keysDefault1 = new string[] { "PP_CurrentLevel", "PP_WeaponA", "PP_CurrentWeapon", "PPA_AllPowerUpsFound" };
	private static string[] floatKeys = new string[] { "PP_Health", "PP_MaxHealth" };
	// Second player's keys; where one is missing its readers fall back to the first player's.
	private static string[] keysP2 = new string[] { "PP_WeaponA", "PP_WeaponB", "PP_WeaponC", "PP_CurrentWeapon", "PP_TotalScore" };

	public static void ResetPrefsForNewGame(bool isWifiNetworkGame, bool arcadeMode, bool splitScreen)
	{
		// Level 1 gets rank value 4 and levels 2 to 8 get 5, which is also the default CopySlot
		// reads for a missing rank.
		EPP.SetInt("PP_RankLevel1", 4);
		for (int i = 2; i <= totalLevels; i++)
			EPP.SetInt("PP_RankLevel" + i, 5);
		EPP.SetInt("PP_CurrentLevel", 1);
		EPP.SetInt("PP_TotalScore", 0);
		EPP.SetInt("PP_TotalMoneyEarned", 0);
		EPP.SetInt("PP_Score", 0);
		EPP.SetFloat("PP_TimeLevel", 0f);
		EPP.SetInt("PP_WeaponA", 1);
		EPP.SetInt("PP_WeaponB", 0);
		EPP.SetInt("PP_WeaponC", 0);
		EPP.SetInt("PP_CurrentWeapon", 1);
		EPP.SetInt("PPA_AllPowerUpsFound", 1);
		EPP.SetInt("PPA_LostALife", 0);
		// Weapon 1 is owned (1) and weapons 2 to 24 are not (0), matching PP_WeaponA and
		// PP_CurrentWeapon set to 1.
		for (int i = 1; i <= totalWeapons; i++)
			EPP.SetInt("PPW_Weapon" + i, i == 1 ? 1 : 0);

		// A single-player reset leaves earlier _P2 keys as they were.
		if (isWifiNetworkGame || splitScreen)
		{
			EPP.SetInt("PP_WeaponA_P2", 1);
			EPP.SetInt("PP_WeaponB_P2", 0);
			EPP.SetInt("PP_WeaponC_P2", 0);
			EPP.SetInt("PP_CurrentWeapon_P2", 1);
			EPP.SetInt("PP_TotalScore_P2", 0);
			for (int i = 1; i <= totalWeapons; i++)
				EPP.SetInt("PPW_Weapon_P2" + i, i == 1 ? 1 : 0);
		}
	}

	public static void SaveOnSlot(int slot, bool isWifiNetworkGame, bool arcadeMode, bool splitScreen)
	{
		CopySlot(slot, true, isWifiNetworkGame || splitScreen);
		EPP.SetInt("PP_SaveSlot" + slot, 1);
	}

	public static void LoadFromSlot(int slot, bool isWifiNetworkGame, bool splitScreen)
	{
		CopySlot(slot, false, isWifiNetworkGame || splitScreen);
		// A slot holds the game between levels: no level is left running.
		EPP.SetInt("PP_GameInProgress", 1);
		// Level time and score are not stored in a slot, so loading zeroes them.
		EPP.SetFloat("PP_TimeLevel", 0f);
		EPP.SetInt("PP_Score", 0);
	}

	/// <summary>
	/// For slot 3, "PP_TotalScore" pairs with "PP_TotalScore3" and level 2's rank pairs with
	/// "PP_RankLevel2_3".
	/// </summary>
	private static void CopySlot(int slot, bool toSlot, bool coop)
	{
		foreach (string key in keysDefault0)
			CopyInt(key, key + slot, toSlot, 0);
		foreach (string key in keysDefault1)
			CopyInt(key, key + slot, toSlot, 1);
		foreach (string key in floatKeys)
		{
			if (toSlot)
				EPP.SetFloat(key + slot, EPP.GetFloat(key, 0f));
			else
				EPP.SetFloat(key, EPP.GetFloat(key + slot, 0f));
		}
		for (int i = 1; i <= totalLevels; i++)
			CopyInt("PP_RankLevel" + i, "PP_RankLevel" + i + "_" + slot, toSlot, 5);
		for (int i = 1; i <= totalWeapons; i++)
			CopyInt("PPW_Weapon" + i, "PPW_Weapon" + i + "_" + slot, toSlot, 0);

		if (coop)
		{
			foreach (string key in keysP2)
			{
				// Saving reads the live _P2 key and falls back to the first player's live key.
				// Loading reads key + "_P2" + slot and falls back to the first player's slot key,
				// so slot 1 without "PP_WeaponA_P21" takes "PP_WeaponA1", or 0.
				if (toSlot)
					EPP.SetInt(key + "_P2" + slot, EPP.GetInt(key + "_P2", EPP.GetInt(key, 0)));
				else
					EPP.SetInt(key + "_P2", EPP.GetInt(key + "_P2" + slot, EPP.GetInt(key + slot, 0)));
			}
			for (int i = 1; i <= totalWeapons; i++)
			{
				if (toSlot)
					EPP.SetInt("PPW_Weapon_P2" + i + "_" + slot, EPP.GetInt("PPW_Weapon_P2" + i, EPP.GetInt("PPW_Weapon" + i, 0)));
				else
					EPP.SetInt("PPW_Weapon_P2" + i, EPP.GetInt("PPW_Weapon_P2" + i + "_" + slot, EPP.GetInt("PPW_Weapon" + i + "_" + slot, 0)));
			}
		}
	}

	private static void CopyInt(string key, string slotKey, bool toSlot, int defaultValue)
	{
		if (toSlot)
			EPP.SetInt(slotKey, EPP.GetInt(key, defaultValue));
		else
			EPP.SetInt(key, EPP.GetInt(slotKey, defaultValue));
	}
}
