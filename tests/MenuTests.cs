/*
 * Boots the game from its first scene and walks the menus by tapping named objects. It then checks
 * the objects shown, the scene loaded and the PlayerPrefs values the taps leave. Prefs passed to
 * Boot seed the save before start, and the asserts read -999 for a key that was never written.
 * Some tests call SaveManager directly or set the static PlaystationPhone flag and reset it
 * afterwards.
 */
using UnityEngine;
using Xunit;

// The main menu, driven from Splash by taps as the Player does.
public class MenuTests
{
	/// <summary>
	/// Start with no scene name begins at the game's first scene, and one second passes before any
	/// tap.
	/// </summary>
	static Game Boot(params (string, object)[] prefs)
	{
		return new Game(prefs).Start().Wait(1);
	}

	/// <summary>
	/// Treats a found object as shown; the asserts rely on hidden menu groups not being found.
	/// </summary>
	static bool Active(string name)
	{
		return Game.Find(name) != null;
	}

	static void TapEmpty(Game game)
	{
		// Point (2,2) lies near the screen's corner, clear of the buttons, so the tap lands on
		// empty space.
		game.Do("touch 0 began 2 2", "touch 0 ended 2 2").Wait(0.5f);
	}

	/// <summary>
	/// The Arcade case needs four taps through story slides in MainMenu before the map and ends
	/// with 9 lives; the Mercenary Hard case goes straight to the map with 5 lives and character
	/// index 6.
	/// </summary>
	[Theory]
	[InlineData("boundsArcade", "characterBob", "boundsEasy", 4, 0, 0, 0, 9)]
	[InlineData("boundsMercenary", "characterSanta", "boundsHard", 0, 1, 6, 1, 5)]
	public void NewStoryGameWritesItsPrefsAndOpensTheLevelMap(string mode, string character, string difficulty, int slides, int arcade, int who, int hard, int lives)
	{
		using (var game = Boot())
		{
			// Each mode is tapped twice, because the first tap only opens its info bubble.
			game.Tap("buttonSinglePlayer", mode, mode, character, difficulty);
			Assert.Equal(slides > 0 ? "MainMenu" : "LevelSelectMenu", Application.loadedLevelName);
			for (int i = 0; i < slides; i++)
				game.Tap("loadingScreen");
			Assert.Equal("LevelSelectMenu", Application.loadedLevelName);
			Assert.Equal(arcade, Game.Int("PP_Arcade"));
			Assert.Equal(who, Game.Int("PP_Character"));
			Assert.Equal(hard, Game.Int("PP_Difficulty"));
			Assert.Equal(lives, Game.Int("PP_Lives"));
			// A new story opens level 1 at rank 4 and locks level 2 at rank 5.
			Assert.Equal(4, Game.Int("PP_RankLevel1"));
			Assert.Equal(5, Game.Int("PP_RankLevel2"));
		}
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	public void JohnIsRefusedUntilUnlocked(int unlocked)
	{
		using (var game = Boot(("PP_JohnGoreUnlocked", unlocked)))
		{
			game.Tap("buttonSinglePlayer", "boundsArcade", "boundsArcade");
			// Without the unlock pref the locked image covers the character, and tapping it only
			// shows the locked text and leaves PP_Character unwritten. Once unlocked, the
			// character writes index 1 and opens the difficulty menu.
			Assert.Equal(unlocked == 0, Active("JohnGoreLockedImage"));
			game.Tap(unlocked == 0 ? "JohnGoreLockedImage" : "characterMiniGore");
			Assert.Equal(unlocked == 0, Active("CharacterTextJohnLocked"));
			Assert.Equal(unlocked == 0 ? -999 : 1, Game.Int("PP_Character"));
			Assert.Equal(unlocked == 1, Active("DifficultySelectMenuGroup"));
		}
	}

	[Fact]
	public void ModeAndDifficultyMenusIgnoreATapOnEmptySpaceAndModesNeedTwoTaps()
	{
		using (var game = Boot())
		{
			game.Tap("buttonSinglePlayer");
			TapEmpty(game);
			Assert.True(Active("ArcadeMercenarySelectGroup"));
			Assert.False(Active("BubbleArcadeInfo"));
			game.Tap("boundsArcade");
			Assert.True(Active("BubbleArcadeInfo"));
			Assert.False(Active("CharacterSelectGroup"));
			// The first tap on a mode opened only its bubble; no mode was written.
			Assert.Equal(-999, Game.Int("PP_Arcade"));
			// Nor does the difficulty menu take a tap on empty space for Easy.
			game.Tap("boundsArcade", "characterBob");
			TapEmpty(game);
			Assert.True(Active("DifficultySelectMenuGroup"));
			// A tap on empty space chooses no difficulty, so the menu stays and PP_Difficulty
			// stays unwritten.
			Assert.Equal(-999, Game.Int("PP_Difficulty"));
		}
	}

	[Fact]
	public void GameInProgressAsksBeforeANewStoryGame()
	{
		using (var game = Boot(("PP_GameInProgress", 1), ("PP_Arcade", 1)))
		{
			game.Tap("buttonSinglePlayer", "buttonNewGame", "boundsArcade", "boundsArcade");
			Assert.True(Active("GameInProgressButtonsGroup"));
			// No keeps the running game's PP_Arcade of 1; Yes then resets it to 0 for the new
			// Arcade game and goes on to character select.
			game.Tap("GameInProgressNo");
			Assert.Equal(1, Game.Int("PP_Arcade"));
			game.Tap("boundsArcade", "GameInProgressYes");
			Assert.Equal(0, Game.Int("PP_Arcade"));
			Assert.True(Active("CharacterSelectGroup"));
		}
	}

	[Theory]
	[InlineData("SurvivalButtonClassic", "characterBob", 0, 0)]
	[InlineData("SurvivalButtonWave", "characterScottish", 1, 2)]
	public void NewSurvivalGameLoadsGamePlay(string type, string character, int wave, int who)
	{
		using (var game = Boot())
		{
			game.Tap("buttonSinglePlayer", "ArcadeMercenarySurvivalButton", type, character).Wait(0.5f);
			Assert.Contains("scene GamePlay", game.Text);
			Assert.Equal(wave, Game.Int("PPS_Arcade"));
			Assert.Equal(who, Game.Int("PPS_Character"));
			Assert.Equal(1, Game.Int("PPS_SurvivalInProgress"));
			Assert.Equal(1, Game.Int("PPS_Survival_Mode"));
			// Only the wave type writes PPS_CurrentWave, as 1; the classic type leaves it
			// unwritten.
			Assert.Equal(wave == 1 ? 1 : -999, Game.Int("PPS_CurrentWave"));
		}
	}

	/// <summary>
	/// An autosave of a story in progress plus a filled slot 2 holding a different game, so loading
	/// the slot visibly replaces the live values.
	/// </summary>
	static readonly (string, object)[] Saved = {
		("PP_GameInProgress", 1), ("PP_TotalScore", 4200), ("PP_Lives", 7), ("PP_RankLevel1", 2), ("PP_RankLevel2", 4), ("PP_RankLevel3", 5),
		("PP_RankLevel4", 5), ("PP_RankLevel5", 5), ("PP_RankLevel6", 5), ("PP_RankLevel7", 5),
		("PP_SaveSlot2", 1), ("PP_TotalScore2", 300), ("PP_Arcade2", 1), ("PP_Difficulty2", 1), ("PP_Character2", 2),
		("PP_Lives2", 5), ("PP_CurrentLevel2", 3) };

	[Fact]
	public void LoadGameShowsTheSavesAndLoadsASlotAfterTheOverwriteQuestion()
	{
		using (var game = Boot(Saved))
		{
			game.Tap("buttonSinglePlayer", "buttonLoadGame");
			Assert.Contains("text autosaveSlotStoryHeaderText: The Forest - AutoSave", game.Text);
			// Slot texts list the character, mode, difficulty, lives and score, the score padded
			// to six digits in Arcade (4200 gives 004200) and prefixed with a dollar sign in
			// Mercenary.
			Assert.Contains("text autosaveSlotStoryText: Bob / Arcade | Easy |  / 7 Lives | 004200", game.Text);
			Assert.Contains("text saveSlotHeaderText2: The Village", game.Text);
			Assert.Contains("text saveSlotText2: Rob / Mercenary | Hard |  / 5 Lives | $300", game.Text);
			// Slot 1 was never saved, so it shows no text.
			Assert.False(Active("saveSlotText1"));
			// No leaves the running total at 4200; Yes copies slot 2's values into the live keys
			// and opens the map.
			game.Tap("saveSlotRectangle2", "saveGameOverwriteNoSlot2");
			Assert.False(Active("saveGameOverwriteGroupSlot2"));
			Assert.Equal(4200, Game.Int("PP_TotalScore"));
			game.Tap("saveSlotRectangle2", "saveGameOverwriteYesSlot2");
			Assert.Equal("LevelSelectMenu", Application.loadedLevelName);
			Assert.Equal(300, Game.Int("PP_TotalScore"));
			Assert.Equal(2, Game.Int("PP_Character"));
			Assert.Equal(1, Game.Int("PP_Arcade"));
			Assert.Equal(5, Game.Int("PP_Lives"));
		}
	}

	[Theory]
	[InlineData(0f, "LevelSelectMenu")]
	[InlineData(12.5f, "GamePlay")]
	public void StoryAutosaveResumes(float timeLevel, string scene)
	{
		// A saved level time of 0 resumes at the map, while 12.5 seconds already played resumes
		// straight into GamePlay; either way survival mode is off.
		using (var game = Boot(("PP_GameInProgress", 1), ("PP_TimeLevel", timeLevel), ("PP_CurrentLevel", 1)))
		{
			game.Tap("buttonSinglePlayer", "buttonLoadGame", "autosaveSlotStoryRectangle").Wait(0.5f);
			Assert.Contains("scene " + scene, game.Text);
			Assert.Equal(0, Game.Int("PPS_Survival_Mode"));
		}
	}

	[Fact]
	public void SlotKeepsTheCampaignUntilLoaded()
	{
		using (new Game(("PP_TotalMoneyEarned", 900), ("PP_RankLevel3", 1), ("PPW_Weapon7", 1), ("PP_CurrentLevel", 4), ("PP_Health", 250f)))
		{
			SaveManager.SaveOnSlot(3, false, false, false);
			// The reset clears the weapon key, as the zero read shows, so every value read after
			// LoadFromSlot must come from slot 3, the float health included.
			SaveManager.ResetPrefsForNewGame(false, true, false);
			Assert.Equal(0, Game.Int("PPW_Weapon7"));
			SaveManager.LoadFromSlot(3, false, false);
			Assert.Equal(1, Game.Int("PP_SaveSlot3"));
			Assert.Equal(900, Game.Int("PP_TotalMoneyEarned"));
			Assert.Equal(1, Game.Int("PP_RankLevel3"));
			Assert.Equal(1, Game.Int("PPW_Weapon7"));
			Assert.Equal(4, Game.Int("PP_CurrentLevel"));
			Assert.Equal(250f, PlayerPrefs.GetFloat("PP_Health", 0f));
		}
	}

	[Fact]
	public void OptionsToggleAndRecolourCreditsPageAndBack()
	{
		using (var game = Boot())
		{
			// boundsSfx is tapped twice, so it ends on; music and pads are toggled once, to off.
			game.Tap("buttonOptions", "boundsMusic", "boundsSfx", "boundsShowPads", "boundsSfx");
			Assert.Equal(0, Game.Int("PP_MusicOn"));
			Assert.Equal(1, Game.Int("PP_SfxOn"));
			Assert.Equal(0, Game.Int("PP_ShowPads"));
			// An option that is off is coloured red, one that is on green.
			Assert.Equal(Color.red, Game.Find("boundsMusicPicture").renderer.material.color);
			Assert.Equal(Color.green, Game.Find("boundsSfxPicture").renderer.material.color);
			game.Tap("boundsCredits");
			// Three credits pages, each dismissed by a tap on empty space, lead back to the
			// options menu.
			for (int page = 1; page <= 3; page++)
			{
				Assert.True(Active("CreditsMenu" + page + "Group"));
				TapEmpty(game);
			}
			Assert.True(Active("OptionsMenuGroup"));
			game.Tap("boundsOptionsBack").Wait(0.5f);
			Assert.False(Active("OptionsMenuGroup"));
			Assert.True(Active("buttonLeaderboards"));
		}
	}

	[Fact]
	public void OnlineShowsTheWifiPanelAndQuitQuits()
	{
		using (var game = Boot())
		{
			game.Tap("buttonMultiPlayer").Wait(0.5f).Tap("buttonOnline");
			Assert.True(Active("AboutWifiPanel"));
			// The text comes when the fetch at start fails, in real time.
			var clock = System.Diagnostics.Stopwatch.StartNew();
			// Loops on real elapsed time, up to five seconds, because the text waits on a fetch
			// finishing rather than on game frames.
			while (!game.Text.Contains("text textMeshAboutWifi: You can join a game using") && clock.ElapsedMilliseconds < 5000)
				game.Wait(0.1f);
			Assert.Contains("text textMeshAboutWifi: You can join a game using", game.Text);
			TapEmpty(game);
			Assert.False(Active("AboutWifiPanel"));
			game.Tap("buttonLeaderboards");
			// From this menu, buttonLeaderboards asks the host to quit.
			Assert.True(Host.QuitRequested);
		}
	}

	[Fact]
	public void EscapeTapsTheEscapeNodeOfTheCurrentMenu()
	{
		using (var game = Boot())
		{
			// Escape on the first menu leaves its buttons on screen; later, each Escape backs out
			// one level, from difficulty to character, then out of mode select to the main
			// buttons.
			game.Do("key Escape").Wait(0.5f);
			Assert.True(Active("buttonSinglePlayer"));
			game.Tap("buttonSinglePlayer", "boundsArcade", "boundsArcade", "characterBob");
			game.Do("key Escape").Wait(0.5f);
			Assert.True(Active("CharacterSelectGroup"));
			Assert.False(Active("DifficultySelectMenuGroup"));
			game.Do("key Escape").Wait(0.5f);
			game.Do("key Escape").Wait(1);
			Assert.False(Active("ArcadeMercenarySelectGroup"));
			Assert.True(Active("buttonOptions"));
		}
	}

	[Fact]
	public void KeypadMovesBetweenNodesAndConfirms()
	{
		using (var game = new Game())
		{
			// The flag is static, so finally turns it off even when an assert fails, keeping
			// keypad mode out of other tests.
			Utils.PlaystationPhone = true;
			try
			{
				game.Start("MainMenu").Wait(1);
				Vector3 scale = Game.Find("buttonMultiPlayer").transform.localScale;
				game.Do("key DownArrow");
				// DownArrow puts focus on buttonMultiPlayer, which grows to 1.2 times its scale;
				// JoystickButton0 then confirms it and shows the multiplayer buttons.
				Assert.Equal(scale * 1.2f, Game.Find("buttonMultiPlayer").transform.localScale);
				game.Do("key JoystickButton0").Wait(1);
				Assert.True(Active("buttonNewGame"));
				Assert.True(Active("buttonJoinGame"));
			}
			finally { Utils.PlaystationPhone = false; }
		}
	}
}
