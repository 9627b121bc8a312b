/*
 * Opens LevelSelectMenu with a fixed Mercenary save, optionally extended by extra prefs, then taps
 * badges, bubbles and save slots. It checks the menu's objects, the scene loaded and the prefs
 * written. Played and Menu look up live objects on each call, so they reflect the state after the
 * latest tap.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The level map (badges, bubbles, starting and resuming levels) and saving to a slot.
public class LevelMapTests
{
	// Mercenary, level 1 open, level 2 won with A, the rest locked.
	static readonly (string, object)[] Map = {
		("PP_Arcade", 1), ("PP_RankLevel1", 4), ("PP_RankLevel2", 1), ("PP_RankLevel3", 5), ("PP_RankLevel4", 5), ("PP_RankLevel5", 5),
		("PP_RankLevel6", 5), ("PP_RankLevel7", 5), ("PP_TotalScore", 5000), ("PP_Lives", 3), ("PP_WeaponA", 1), ("PP_WeaponB", 4) };

	/// <summary>
	/// Extra prefs follow Map in the array; BubbleLoadsByRankAndProgress relies on one of them
	/// replacing a rank that Map already sets.
	/// </summary>
	static Game MapGame(params (string, object)[] more) => new Game(Map.Concat(more).ToArray()).Start("LevelSelectMenu").Wait(1.6f);

	/// <summary>
	/// True when any playing source has the named clip; the tests use it to hear the error click on
	/// refused taps.
	/// </summary>
	internal static bool Played(string clip) =>
		Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().Any(a => a.clip != null && a.clip.name == clip && a.isPlaying);

	static LevelSelectMenu Menu => (LevelSelectMenu)Object.FindObjectOfType(typeof(LevelSelectMenu));

	[Fact]
	public void MapShowsRanksAndStartsLevelOne()
	{
		using (var game = MapGame())
		{
			var menu = Menu;
			Assert.False(menu.loadingScreen.active || menu.tips.Any(t => t.gameObject.active));
			Assert.True(menu.levelBadges[0].active && !menu.levelBadgesA[0].active);
			Assert.True(menu.levelBadgesA[1].active && !menu.levelBadges[1].active);
			// Indices 2 to 6, levels 3 to 7, carry rank 5 and show the lock.
			Assert.All(Enumerable.Range(2, 5), i => Assert.True(menu.levelBadgesLock[i].active));
			// A locked badge plays the error click and opens no bubble.
			game.Tap("levelBadgesClickColliders2");
			Assert.True(Played("soundClickError"));
			Assert.False(menu.levelBubbleClickRect[2].gameObject.active);
			game.Tap("levelBadgesClickColliders0");
			Assert.Contains("text LevelNameText: The Farm", game.Text);
			game.Tap("levelBubbleClickRect0");
			Assert.Equal("GamePlay", Application.loadedLevelName);
			Assert.True(menu.loadingScreen.active && menu.LoadingText.gameObject.active);
			Assert.Contains(menu.tips, t => t.gameObject.active);
			// Starting level 1 sets the current level to 1, the score to 0 and in-progress to 1,
			// and copies weapons A 1 and B 4, lives 3 and total score 5000 into the PPT_ keys.
			Assert.Equal(new[] { 1, 0, 1, 1, 4, 3, 5000 }, new[] { "PP_CurrentLevel", "PP_Score", "PP_GameInProgress", "PPT_WeaponA",
				"PPT_WeaponB", "PPT_Lives", "PPT_TotalScore" }.Select(Game.Int));
		}
	}

	// Levels past the first meet the genuine check (in force: GameOver); the level in progress resumes without it.
	[Theory]
	[InlineData(1, 4, 0f, "GameOver", 1)]
	[InlineData(1, 1, 0f, "GameOver", 0)]
	[InlineData(1, 4, 30f, "GamePlay", -999)]
	[InlineData(0, 4, 30f, "GamePlay", 1)]
	public void BubbleLoadsByRankAndProgress(int badge, int rank, float timeLevel, string scene, int keepScore)
	{
		// Level 2 at rank 4 with no time played goes to GameOver with KeepScore 1, and at rank 1
		// with KeepScore 0. Level 2 in progress with 30 seconds played resumes in GamePlay, leaves
		// KeepScore unset and keeps score 700. Level 1 with time saved starts afresh with
		// KeepScore 1.
		using (var game = MapGame(("PP_RankLevel" + (badge + 1), rank), ("PP_GameInProgress", 1), ("PP_CurrentLevel", 2),
			("PP_TimeLevel", timeLevel), ("PP_Score", 700)))
		{
			game.Tap("levelBadgesClickColliders" + badge, "levelBubbleClickRect" + badge);
			Assert.Equal(scene, Application.loadedLevelName);
			Assert.Equal(keepScore, Game.Int("PP_KeepScore"));
			Assert.Equal(keepScore == -999 ? 700 : 0, Game.Int("PP_Score"));
			// The current level stays 2 when level 2's badge was tapped or the level resumed;
			// otherwise level 1 was started.
			Assert.Equal(badge + 1 == 2 || keepScore == -999 ? 2 : 1, Game.Int("PP_CurrentLevel"));
		}
	}

	[Fact]
	public void TapElsewhereDismissesTheBubbleAndBackLoadsMainMenu()
	{
		using (var game = MapGame())
		{
			game.Tap("levelBadgesClickColliders0", "dummyBubbleDismissButton");
			Assert.Equal("LevelSelectMenu", Application.loadedLevelName);
			Assert.False(Menu.levelBubbleClickRect[0].gameObject.active);
			game.Tap("backButton");
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}
	}

	[Fact]
	public void SaveToEmptySlotThenOverwriteAsksYesNoAndEscapeLeavesTheMap()
	{
		using (var game = MapGame(("PP_GameInProgress", 1), ("PP_CurrentLevel", 2)))
		{
			// Saving into empty slot 2 copies the progress keys under the slot's suffix, names the
			// level in the header and closes the save menu.
			game.Tap("saveButton", "saveSlotRectangle2");
			Assert.Equal(new[] { 1, 2, 5000, 1, 4 }, new[] { "PP_SaveSlot2", "PP_CurrentLevel2", "PP_TotalScore2", "PP_Arcade2", "PP_WeaponB2" }.Select(Game.Int));
			Assert.Contains("text saveSlotHeaderText2: The Forest", game.Text);
			Assert.False(Menu.saveGameMenuGroup.gameObject.active);
			// Changing the live total after saving makes an overwrite visible: No keeps 5000 in
			// the slot, Yes writes 9000.
			PlayerPrefs.SetInt("PP_TotalScore", 9000);
			game.Tap("saveButton", "saveSlotRectangle2");
			Assert.True(Menu.saveGameOverwriteGroupSlot[2].gameObject.active);
			game.Tap("saveGameOverwriteNoSlot2");
			Assert.False(Menu.saveGameOverwriteGroupSlot[2].gameObject.active);
			Assert.Equal(5000, Game.Int("PP_TotalScore2"));
			// The save menu is still open after the No answer, so the slot is tapped again without
			// saveButton.
			game.Tap("saveSlotRectangle2", "saveGameOverwriteYesSlot2");
			Assert.Equal(9000, Game.Int("PP_TotalScore2"));
			// Back on the map, Escape is the map's back button again.
			game.Do("key Escape").Wait(0.5f);
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}
	}

	// Saved with a level's bubble open, Escape dismisses the bubble and stays on the map.
	[Fact]
	public void EscapeAfterSavingDismissesAnOpenBubble()
	{
		using (var game = MapGame(("PP_GameInProgress", 1)))
		{
			game.Tap("levelBadgesClickColliders0", "saveButton", "saveSlotRectangle2");
			Assert.True(Menu.levelBubbleClickRect[0].gameObject.active);
			game.Do("key Escape").Wait(1);
			Assert.Equal("LevelSelectMenu", Application.loadedLevelName);
			Assert.False(Menu.levelBubbleClickRect[0].gameObject.active);
		}
	}

	[Fact]
	public void AutosaveCardsCannotBeOverwritten()
	{
		using (var game = MapGame(("PP_GameInProgress", 1)))
		{
			// The autosave card refuses with the error click and writes no slot; -999 shows that
			// PP_SaveSlot1 was never set.
			game.Tap("saveButton", "autosaveSlotStoryRectangle");
			Assert.True(Played("soundClickError"));
			Assert.Equal(-999, Game.Int("PP_SaveSlot1"));
			game.Tap("saveBackButton");
			Assert.False(Menu.saveGameMenuGroup.gameObject.active);
		}
	}
}
