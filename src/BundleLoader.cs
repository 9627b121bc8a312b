/*
 * Names the game's asset bundles with their sizes and counts how many bundle indices still need
 * downloading.
 */
using UnityEngine;

public class BundleLoader {

	public enum Bundle {

		Vfx,

		MusicMenu, 
		MusicGame,

		TexArenaGround,
		TexBombero,
		TexBoris,
		TexButchefeller,
		TexFootball,
		TexGameOver,
		TexLevelSelect,
		TexMainMenuBG,
		TexMercenary,
		TexMiniGore,
		TexRupert,
		TexWeaponShop,
		TexEndExplosion,
		TexEndMercy,
		TexEndGuerrilla,
		TexGuerrillaLogo,
	}

	public static AssetBundle assetBundleVfx;

	/// <summary>
	/// Parallel arrays indexed by bundle ID: size entry i belongs to name i, in the order of the
	/// first three Bundle members.
	/// </summary>
	public static string[] assetBundleNames = {"vfx", "music_menu", "music_game"};
	public static long[] assetBundleSizes = {4992894L, 1442168L, 2800487L};
	public static long[] assetBundleSizesSmall = {1675440L, 713788L, 1383898L};

	public static bool BundleAlreadyDownloaded(int bundleID) {
		return true;
	}

	/// <summary>
	/// Since BundleAlreadyDownloaded returns true for every ID, this yields 0.
	/// </summary>
	public static int CheckNumberOfBundlesToDownload() {
		int bundlesToDownload = 0;
		for (int i = 0; i < assetBundleNames.Length; i++) {
			if (!BundleAlreadyDownloaded(i)) {
				bundlesToDownload++;
			}
		}
		return bundlesToDownload;
	}
}
