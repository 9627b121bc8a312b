/*
 * Runs GamePlay in both survival variants, classic and wave-with-shop, from seeded PPS_ prefs.
 * Tests hold the attack stick so auto-aim kills enemies, or apply lethal damage to the player, and
 * then check the score, the saved high-score tables, the end-screen text and the next scene. Main,
 * Status, Enemies and Table read live scene objects and prefs between waits.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// GamePlay in survival with the prefs the main menu's survival path writes.
public class SurvivalTests
{
	/// <summary>
	/// wave goes to PPS_Arcade. With 0, scores land in PP_HighScore_Survival and show as six
	/// digits. With 1, the run has a wave shop, uses PP_HighScore_WaveAttack and shows dollars.
	/// </summary>
	static (string, object)[] NewRun(int wave) => new (string, object)[] {
		("PPS_Survival_Mode", 1), ("PPS_Arcade", wave), ("PPS_CurrentWave", 1), ("PPWS_Weapon1", 1), ("PPS_Character", 0),
		("PPS_Health", 1500f), ("PPS_WeaponA", 1), ("PPS_WeaponB", 0), ("PPS_WeaponC", 0), ("PPS_CurrentWeapon", 1),
		("PPS_SpawnEnemiesCurrent", 0), ("PPS_CurrentDifficulty", 0f), ("PPS_Score", 0), ("PPS_SurvivalInProgress", 1),
		("PPS_TimeLevel", 0.001f), ("PP_ScoreMultiplierNew", 1), ("PP_AutoAim", 1) };

	static Game Run(int wave, params (string, object)[] more) => new Game(NewRun(wave).Concat(more).ToArray());

	// Auto-aim is on: holding the attack stick shoots at the closest enemy.
	static Game Shoot(Game game) => game.Do("touch 1 began 413 78", "touch 1 moved 460 78");

	static MainController Main => (MainController)Object.FindObjectOfType(typeof(MainController));
	static LevelStatus Status => (LevelStatus)Object.FindObjectOfType(typeof(LevelStatus));
	static string[] Enemies() => Object.FindObjectsOfType(typeof(BaseEnemy)).Select(e => e.name).ToArray();
	/// <summary>
	/// The five classic-survival table entries, index 0 being the best.
	/// </summary>
	static int[] Table() => Enumerable.Range(0, 5).Select(i => Game.Int("PP_HighScore_Survival" + i)).ToArray();

	[Theory]
	[InlineData("SurvivalRetryButton", "GamePlay")]
	[InlineData("SurvivalQuitButton", "MainMenu")]
	public void ClassicRunScoresAndDeathPutsTheScoreInTheTable(string button, string scene)
	{
		// The seeded table is 90000, 50, 40, then two unset entries. A score above 50 must land
		// second, push 50 and 40 down and leave 0 last.
		using (var game = Run(0, ("PP_HighScore_Survival0", 90000), ("PP_HighScore_Survival1", 50), ("PP_HighScore_Survival2", 40)).Start("GamePlay"))
		{
			// 32 s gives shooting enemies and a boss time to appear before 15 s of auto-aimed
			// fire.
			game.Wait(32);
			Assert.Contains(Enemies(), e => e.StartsWith("PoolShooting"));
			Assert.Contains(Enemies(), e => e.StartsWith("PoolBoss"));
			Shoot(game).Wait(15);
			int score = AManager.instance.Score;
			Assert.True(score > 50);
			// Classic mode zero-pads the score to six digits, so 70 shows as 000070.
			Assert.Contains("text ScoreText: " + score.ToString("000000"), game.Text);

			game.Do("touch 1 ended 460 78");
			// 5000 damage kills the player outright and ends the run.
			Main.PlayerOneController.ApplyDamage(new AttackerInfo(Main.PlayerOneController.transform, 5000f));
			game.Wait(5);
			Assert.Equal(new[] { 90000, score, 50, 40, 0 }, Table());
			Assert.Contains($"1. 90000\n<. {score}\n3. 50\n4. 40\n5. 0", Main.statsSurvivalEndText.text);
			Assert.Equal(0, Game.Int("PPS_SurvivalInProgress"));

			game.Tap(button).Wait(1);
			Assert.Equal(scene, Application.loadedLevelName);
			// Retry and quit both reset PPS_Score to 0.
			Assert.Equal(0, Game.Int("PPS_Score"));
		}
	}

	[Fact]
	public void WaveClearOpensTheShopWithTheScoreAndLeavingStartsWaveTwo()
	{
		using (var game = Run(1, ("PPS_Score", 3000)).Start("GamePlay"))
		{
			Shoot(game).Wait(8);
			Assert.Contains("text WaveText: Wave 1", game.Text);
			for (int i = 0; i < 30 && !Main.ShopAvailable; i++)
				game.Wait(2);
			Assert.Contains("text WaveText: Wave clear", game.Text);
			Assert.Contains("text VisitShopText: Visit the shop!", game.Text);
			// Wave 1 is 22 enemies, 10 points each (no boss in the first 30 s).
			Assert.Equal(3220, AManager.instance.Score);

			game.Do("touch 1 ended 460 78").Tap("ShopEnterButton");
			// The shop's money is the run score: 3000 seeded + 220 earned = 3220.
			Assert.Contains("text AvailableMoneyText_1P: $3220", game.Text);
			game.Tap("WeaponIconSlots7_1P", "WeaponBubbleBuy_1P").Wait(1);
			Assert.Equal(new[] { 1, 4 }, new[] { "PPWS_Weapon4", "PPS_WeaponB" }.Select(Game.Int));
			game.Tap("weaponsBackButton_1P").Wait(3);
			Assert.Equal(4, Main.PlayerOneController.WeaponB);
			// The rocket launcher's 2200 comes off the score (3220 − 2200 = 1020), and the game
			// moves on to wave 2.
			Assert.Equal(new[] { 2, 1020 }, new[] { "PPS_CurrentWave", "PPS_Score" }.Select(Game.Int));
			Assert.Contains("text ScoreText: $1020", game.Text);
			Assert.Contains("text WaveText: Wave 2", game.Text);
		}
	}

	[Fact]
	public void LiveCapRisesToItsTotalThenDifficultyRamps()
	{
		using (var game = Run(0).Start("GamePlay"))
		{
			// With timers shortened, the live enemy cap is expected at 7–9 after 10 s with
			// difficulty still 0. After 25 s it should reach spawnEnemiesMaxTotal, with difficulty
			// at 0.1–0.3.
			LevelStatus status = Status;
			status.timeToIncreasingEnemiesMaxNumber = 5f;
			status.timeToMaxEnemies = 10f;
			status.timeIncreaseDifficultyLevel = 2f;
			game.Wait(10);
			Assert.InRange(AManager.enemiesMaxSpawnCurrent, 7, 9);
			Assert.Equal(0f, AManager.difficultyLevel);
			game.Wait(15);
			Assert.Equal(status.spawnEnemiesMaxTotal, AManager.enemiesMaxSpawnCurrent);
			Assert.InRange(AManager.difficultyLevel, 0.1f, 0.3f);
		}
	}

	[Fact]
	public void SurvivalCardResumesFromTheSavedKeys()
	{
		// Start with no scene opens the main menu, and the survival autosave card must restore
		// every seeded key. For example, 130 s of play shows as "02:" once 5000 damage ends the
		// run.
		using (var game = Run(0, ("PPS_Score", 700), ("PPS_TimeLevel", 130f), ("PPS_SpawnEnemiesCurrent", 9), ("PPS_CurrentDifficulty", 0.1f)).Start())
		{
			game.Wait(1).Tap("buttonSinglePlayer", "buttonLoadGame", "autosaveSlotSurvivalRectangle").Wait(8);
			Assert.Equal("GamePlay", Application.loadedLevelName);
			Assert.Contains("text ScoreText: 000700", game.Text);
			Assert.Equal(9, AManager.enemiesMaxSpawnCurrent);
			Assert.Equal(0.1f, AManager.difficultyLevel);
			// Past 60 s of play kamikazes join at once.
			Assert.Contains(Enemies(), e => e.StartsWith("PoolKamikaze"));
			Main.PlayerOneController.ApplyDamage(new AttackerInfo(Main.PlayerOneController.transform, 5000f));
			game.Wait(5);
			Assert.Contains("Survived for: 02:", Main.statsSurvivalEndText.text);
		}
	}

	[Theory]
	[InlineData(0, 1, "PP_HighScore_Survival", new[] { 5, 4, 3, 2, 1 }, "5. 1")]
	[InlineData(0, 4, "PP_HighScore_Survival", new[] { 5, 4, 4, 3, 2 }, "<. 4")]
	[InlineData(1, 4, "PP_HighScore_WaveAttack", new[] { 5, 4, 4, 3, 2 }, "<. $4")]
	public void EndTableInsertsOnlyAScoreThatBeatsAnEntry(int wave, int score, string table, int[] expected, string line)
	{
		// Seeds the table 5, 4, 3, 2, 1. A score of 1 only ties the last entry and is not
		// inserted. A score of 4 goes below the equal 4, shifts 3 and 2 down, drops 1 and is
		// marked with "<.". Wave mode keeps its own table with a $ prefix.
		var saved = Enumerable.Range(0, 5).Select(i => (table + i, (object)(5 - i))).ToArray();
		using (var game = Run(wave, saved.Append(("PPS_Score", score)).ToArray()).Start("GamePlay"))
		{
			game.Wait(2);
			Main.PlayerOneController.ApplyDamage(new AttackerInfo(Main.PlayerOneController.transform, 5000f));
			game.Wait(5);
			Assert.Equal(expected, Enumerable.Range(0, 5).Select(i => Game.Int(table + i)));
			Assert.Contains(line, Main.statsSurvivalEndText.text);
			// The new-high-score note appears only when the score was inserted.
			Assert.Equal(score != 1, Main.statsSurvivalEndText.text.Contains("new high score!"));
		}
	}
}
