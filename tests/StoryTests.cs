using System.Linq;
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

// Story levels, game over, story end, clovers and badges, driven through the scenes.
public class StoryTests
{
	static readonly (string, object)[] NewRun = {
		("PP_CurrentLevel", 1), ("PP_Lives", 9), ("PP_GameInProgress", 1), ("PP_RankLevel1", 4),
		("PP_WeaponA", 1), ("PP_CurrentWeapon", 1), ("PPW_Weapon1", 1), ("PP_Health", 600f), ("PP_MaxHealth", 600f) };

	static (string, object)[] Run(params (string, object)[] more)
	{
		var all = new System.Collections.Generic.List<(string, object)>(NewRun);
		all.AddRange(more);
		return all.ToArray();
	}

	// Spawns, aim and scores draw on Random: a fixed seed makes each run the same.
	static Game Seeded(params (string, object)[] prefs)
	{
		Game game = new Game(prefs);
		UnityEngine.Random.seed = 5;
		return game;
	}

	static MainController Main => (MainController)Object.FindObjectOfType(typeof(MainController));
	static PlayerController Player => (PlayerController)Object.FindObjectOfType(typeof(PlayerController));

	// Holds a stick (finger 1 right, finger 0 left) pushed 30 px towards a world point (or direction), re-aimed every half second.
	static void Stick(Game game, int finger, Func<Vector3> target, float seconds)
	{
		Vector3 pad = Camera.main.WorldToScreenPoint((finger == 1 ? Main.RightControlPad : Main.LeftControlPad).position);
		game.Do($"touch {finger} began {pad.x} {pad.y}");
		for (float t = 0; t < seconds; t += 0.5f)
		{
			Vector3 to = target() - Player.transform.position;
			Vector2 d = new Vector2(to.x, to.z).normalized * 30f;
			game.Do($"touch {finger} moved {pad.x + d.x} {pad.y + d.y}").Wait(0.5f);
		}
		game.Do($"touch {finger} ended {pad.x} {pad.y}");
	}

	static void Stick(Game game, int finger, float x, float z, float seconds) => Stick(game, finger, () => Player.transform.position + new Vector3(x, 0, z), seconds);

	static GameObject Kamikaze => GameObject.Find("PoolKamikazeEnemy0");

	static void TapScreen(Game game) => game.Do("touch 0 began 240 160", "touch 0 ended 240 160").Wait(0.5f);

	[Fact]
	public void LevelOneStartsFromTheMapAndAKamikazeRunsAtThePlayerAndExplodes()
	{
		using (var game = Seeded(Run(("PP_GameInProgress", 0))).Start("LevelSelectMenu").Wait(3).Tap("levelBadgesClickColliders0").Wait(1).Tap("levelBubbleClickRect0").Wait(2))
		{
			Assert.True("GamePlay" == Application.loadedLevelName, game.Text);
			Assert.False(Main.loadingScreenBackground.active);
			Assert.Equal(Vector3.zero, Player.transform.position);
			for (int i = 0; i < 20 && Kamikaze == null; i++)
				game.Wait(0.5f);
			GameObject kamikaze = Kamikaze;
			float start = (kamikaze.transform.position - Player.transform.position).magnitude;
			game.Wait(1);
			Assert.True((kamikaze.transform.position - Player.transform.position).magnitude < start - 1f);
			for (int i = 0; i < 30 && kamikaze.active; i++)
				game.Wait(0.5f);
			Assert.True(Player.health < 600f);
		}
	}

	[Fact]
	public void ShootingAKamikazeAndTheSpawnHouseScoresAndClearsTheArea()
	{
		using (var game = Seeded(NewRun).Start("GamePlay").Wait(3))
		{
			for (int i = 0; i < 20 && Kamikaze == null; i++)
				game.Wait(0.5f);
			GameObject kamikaze = Kamikaze;
			Stick(game, 1, () => kamikaze.active ? kamikaze.transform.position : Vector3.zero, 2f);
			Assert.False(kamikaze.active);
			Assert.True(Player.health > 550f && AManager.instance.Score >= 10);
			Stick(game, 1, () => new Vector3(6, 0, 15), 4f);
			Assert.Null(Object.FindObjectOfType(typeof(SpawnHouse)));
			// The ruins are no target for auto-aim.
			TargetList targets = AManager.instance.enemyList;
			Assert.DoesNotContain("SpawnHouse15", Enumerable.Range(0, targets.Count).Select(i => targets[i].name));
			Assert.True(AManager.instance.Score >= 10 + 25);
			Assert.True(GameObject.Find("HouseRuins15").active);
			Assert.Null(GameObject.Find("InvisibleWall40"));
			Assert.Contains("text IconGo: GO!", game.Text);
		}
	}

	// Resumed at the last respawn point, with none ahead of it, the level still starts.
	[Fact]
	public void ResumeAtTheLastRespawnPointStartsTheLevel()
	{
		using (var game = Seeded(Run(("PP_CurrentRespawn", 3))).Start("GamePlay").Wait(3))
		{
			Assert.DoesNotContain("Exception", game.Text);
			Assert.Contains("next respawn point not found", game.Text);
		}
	}

	// A house's slot is free again once its enemy is killed (back in its pool): it spawns more than its two at once.
	[Fact]
	public void SpawnHouseSpawnsAgainOnceItsEnemiesAreKilled()
	{
		using (var game = Seeded(NewRun).Start("GamePlay").Wait(3))
		{
			for (int i = 0; i < 40; i++)
			{
				foreach (BaseEnemy enemy in Object.FindObjectsOfType(typeof(BaseEnemy)))
					enemy.SendMessage("ApplyDamage", new AttackerInfo(Player.transform, 5000f));
				game.Wait(0.5f);
			}
			Assert.True(AManager.instance.ExtraSpawnedDamageReceivers > 2, AManager.instance.ExtraSpawnedDamageReceivers.ToString());
		}
	}

	// A house with no ruins is not a damage receiver: its fall counts as no kill.
	[Fact]
	public void HouseWithoutRuinsIsNotCountedAsKilled()
	{
		using (var game = Seeded(NewRun).Start("GamePlay").Wait(3))
		{
			int total = AManager.instance.TotalDamageReceivers;
			GameObject house = new GameObject("BareHouse");
			house.AddComponent<AudioSource>();
			house.AddComponent<SpawnHouse>();
			house.transform.position = new Vector3(-6f, 0f, 30f);
			game.Wait(0.1f);
			house.SendMessage("ApplyDamage", new AttackerInfo(Player.transform, 5000f));
			Assert.Equal(total, AManager.instance.TotalDamageReceivers);
			Assert.Equal(0, AManager.instance.KilledDamageReceivers);
		}
	}

	// Auto-aim turns the player toward the area's enemies; the wall still holds while the spawn house stands.
	[Fact]
	public void AreaWallHoldsATurnedPlayerUntilTheAreaIsCleared()
	{
		using (var game = Seeded(Run(("PP_CurrentRespawn", 1), ("PP_AutoAim", 1))).Start("GamePlay").Wait(3))
		{
			Stick(game, 0, 0f, 1f, 16f);
			Assert.NotNull(Object.FindObjectOfType(typeof(SpawnHouse)));
			Assert.InRange(Player.transform.position.z, 70f, 75f);
		}
	}

	// Walking over the rocket launcher pickup (z 10) fills slot B, says so, and the slot fires it.
	[Fact]
	public void WeaponPickupFillsSlotBAndItFires()
	{
		using (var game = Seeded(Run(("PP_WeaponB", 0), ("PP_WeaponC", 0))).Start("GamePlay").Wait(3))
		{
			Stick(game, 0, 0f, 1f, 2.5f);
			Assert.Equal(new[] { 1, 4, 0 }, new[] { Player.WeaponA, Player.WeaponB, Player.WeaponC });
			Assert.Equal(new[] { "vfx_i_got_a_gun" }, PlayTests.Voices());
			game.Tap("WeaponSlotB");
			Assert.Equal(2, Player.CurrentWeapon);
			game.Do("touch 1 began 413 78", "touch 1 moved 460 78").Wait(0.2f);
			Assert.True(Player.Shooting);
			Assert.Contains(Player.rocketPoolParentL1.Cast<Transform>(), rocket => rocket.gameObject.active);
		}
	}

	// Two of the level's four pickups taken: the stats show 2/4 and half the power-up bonus.
	[Fact]
	public void WonLevelCountsThePickupsFoundOutOfThosePlaced()
	{
		using (var game = Seeded(NewRun).Start("GamePlay").Wait(3))
		{
			Stick(game, 0, 0f, 1f, 4f);
			Main.StartWinLevelCoroutine();
			game.Wait(8);
			Assert.Contains("2/4", Main.statsTextMiddle.text);
			Assert.Equal("50", Main.statsTextRight.text.Split('\n')[2]);
		}
	}

	// The player clears both areas of the level (checkpoint at z 40) and walks out past the last wall.
	[Theory]
	[InlineData(1, "LevelSelectMenu")]
	[InlineData(7, "StoryEnd")]
	public void ClearingTheLastAreaWinsTheLevel(int level, string next)
	{
		using (var game = Seeded(Run(("PP_CurrentLevel", level))).Start("GamePlay").Wait(3))
		{
			Stick(game, 1, 6f, 15f, 4f);
			// A finger put down while the player is knocked down is not taken as the stick.
			while (!Player.IsControllable)
				game.Wait(0.1f);
			Stick(game, 0, 0f, 1f, 18f);
			Assert.Equal(1, Game.Int("PP_CurrentRespawn"));
			Stick(game, 1, () => new Vector3(6, 0, 55), 4f);
			Stick(game, 0, 0f, 1f, 16f);
			game.Wait(4);
			TapScreen(game);
			Assert.Contains("Rank", game.Text);
			Assert.Equal(Game.Int("PP_RankLevel" + level) < 4, true);
			Assert.Equal(4, Game.Int("PP_RankLevel" + (level + 1)));
			Assert.Equal(0f, PlayerPrefs.GetFloat("PP_TimeLevel", -1f));
			Assert.Equal(next, Application.loadedLevelName);
		}
	}

	[Fact]
	public void LosingTheLastLifeLoadsGameOverWithTheScoreInTheTable()
	{
		using (var game = Seeded(Run(("PP_Lives", 0), ("PP_Health", 50f), ("PP_TotalScore", 500))).Start("GamePlay"))
		{
			for (int i = 0; i < 40 && Application.loadedLevelName == "GamePlay"; i++)
				game.Wait(0.5f);
			Assert.Equal("GameOver", Application.loadedLevelName);
			game.Wait(2);
			Assert.Contains("text EasyLeaderBoard: <. 500 / 2. 0", game.Text);
			Assert.Equal(500, Game.Int("PP_HighScore_Easy0"));
			TapScreen(game);
			game.Tap("YesButton");
			Assert.Equal("LevelSelectMenu", Application.loadedLevelName);
			Assert.Equal(9, Game.Int("PP_Lives"));
			Assert.Equal(0, Game.Int("PP_TotalScore"));
		}
	}

	// A hard mercenary run ranks its money below equal scores; Yes gives 5 lives, No goes to the menu.
	[Theory]
	[InlineData("YesButton", "LevelSelectMenu", 5, 0)]
	[InlineData("NoButton", "MainMenu", -999, 500)]
	public void GameOverPlacesTheScoreAndContinuesOrQuits(string button, string scene, int lives, int money)
	{
		using (var game = new Game(("PP_Arcade", 1), ("PP_Difficulty", 1), ("PP_TotalMoneyEarned", 500),
			("PP_HighScoreMerc_Hard0", 900), ("PP_HighScoreMerc_Hard1", 500), ("PP_HighScoreMerc_Hard2", 200)).Start("GameOver").Wait(3))
		{
			Assert.Contains("text ModeText: Mercenary Mode / High Scores", game.Text);
			Assert.Contains("text HardLeaderBoard: 1. $900 / 2. $500 / <. $500 / 4. $200 / 5. $0", game.Text);
			TapScreen(game);
			game.Tap(button);
			Assert.Equal(scene, Application.loadedLevelName);
			Assert.Equal(lives, Game.Int("PP_Lives"));
			Assert.Equal(money, Game.Int("PP_TotalMoneyEarned"));
		}
	}

	[Fact]
	public void StoryEndStepsThroughItsScreensUnlocksJohnAndShowsTheTable()
	{
		using (var game = new Game(("PP_TotalScore", 800)).Start("StoryEnd").Wait(1))
		{
			game.Tap("NextButton");
			Assert.Equal(1, Game.Int("PP_JohnGoreUnlocked"));
			Assert.Contains("text JohnGoreUnlockedText: John Gore unlocked!", game.Text);
			game.Tap("NextButton", "NextButton").Wait(1);
			Assert.Contains("text StoryGroupTitle: Story", game.Text);
			Assert.Contains("text EasyLeaderBoard: <. 800 / 2. 0", game.Text);
			Assert.Contains("text NewHighScoreText: New High Score!", game.Text);
			game.Tap("NextButton");
			Assert.Equal("LevelSelectMenu", Application.loadedLevelName);
		}
	}

	[Fact]
	public void StoryEndAsJohnGoesStraightToTheTable()
	{
		using (var game = new Game(("PP_Character", 1)).Start("StoryEnd").Wait(1))
		{
			Assert.Contains("text HardLeaderBoard: 1. 0", game.Text);
			game.Tap("NextButton");
			Assert.Equal(-999, Game.Int("PP_JohnGoreUnlocked"));
			Assert.Equal("LevelSelectMenu", Application.loadedLevelName);
		}
	}

	// UIClovers and LevelBadge are in no scene yet: each is put on an object of the scene that shows it.
	[Theory]
	[InlineData(UIClovers.CloversCharacter.PlayerOne, 2, "SinglePlayerCloverPlayerOne", 2)]
	[InlineData(UIClovers.CloversCharacter.JohnGore, 3, "SinglePlayerCloverGore", 3)]
	[InlineData(UIClovers.CloversCharacter.PlayerTwo, 3, "SplitScreenCloverPlayerTwo", 0)]
	public void CloversShowTheCountInTheSinglePlayerLayout(UIClovers.CloversCharacter character, int count, string icons, int lit)
	{
		using (var game = new Game(NewRun).Start("GamePlay").Wait(1))
		{
			UIClovers clovers = (UIClovers)new GameObject("UIClovers").AddComponent(typeof(UIClovers));
			foreach (var f in typeof(UIClovers).GetFields())
				f.SetValue(clovers, new GameObject(f.Name) { active = false });
			clovers.ShowClovers(character, count);
			int shown = 0;
			for (int i = 1; i <= 3; i++)
				shown += ((GameObject)typeof(UIClovers).GetField(icons + i).GetValue(clovers)).active ? 1 : 0;
			Assert.Equal(lit, shown);
			clovers.ShowMinigoreHead();
			Assert.True(clovers.GUI_SinglePlayerMiniGoreHead.active && !clovers.GUI_SplitScreenMiniGoreHead.active);
			clovers.HideMinigoreUI();
			Assert.False(clovers.SinglePlayerCloverGore1.active || clovers.GUI_MiniGoreCamera.active);
		}
	}

	[Fact]
	public void LevelBadgeLoopsOnlyItsPulse()
	{
		using (var game = new Game(NewRun).Start("LevelSelectMenu"))
		{
			GameObject badge = GameObject.Find("levelBadges0");
			badge.AddComponent(typeof(LevelBadge));
			game.Wait(0.1f);
			Assert.Equal(WrapMode.Once, badge.animation.wrapMode);
			Assert.Equal(WrapMode.Loop, badge.animation["pulse"].wrapMode);
		}
	}
}
