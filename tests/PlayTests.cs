/*
 * Starts GamePlay for story level 1 with three lives and drives it by touches on the two stick
 * pads, taps on named buttons and direct calls on the controllers. It checks player state, HUD
 * values, the scene loaded and which voice clips play. Main and Player are looked up on each use,
 * so they follow a reloaded scene. Voices lists the playing clips whose names start with vfx_.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// GamePlay with the prefs of a story level 1 in progress: play, pause menu, voice lines.
public class PlayTests
{
	static Game Level(params (string, object)[] more)
	{
		var prefs = new (string, object)[] { ("PP_CurrentLevel", 1), ("PP_Character", 0), ("PP_WeaponA", 1),
			("PP_CurrentWeapon", 1), ("PP_Lives", 3) };
		// Extra prefs follow the defaults, and several tests pass PP_WeaponA or PP_Character
		// again, relying on the later value being used.
		return new Game(prefs.Concat(more).ToArray()).Start("GamePlay").Wait(2);
	}

	static MainController Main => (MainController)Object.FindObjectOfType(typeof(MainController));
	static PlayerController Player => Main.PlayerOneController;

	internal static string[] Voices() => Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>()
		.Where(a => a.isPlaying && a.clip != null && a.clip.name.StartsWith("vfx_")).Select(a => a.clip.name).ToArray();

	[Fact]
	public void CharacterLoadsAndTheSticksMoveAndShoot()
	{
		using (var game = Level(("PP_WeaponA", 2), ("PP_WeaponB", 4)))
		{
			Assert.NotNull(Game.Find("Player_Bob"));
			Assert.Contains("text LivesText: x3", game.Text);
			float z = Player.transform.position.z;
			// Touch 0 begins on the left pad at (67,78) and drags up by 52 pixels, which moves the
			// player more than 2 units forward along z within a second.
			game.Do("touch 0 began 67 78", "touch 0 moved 67 130").Wait(1).Do("touch 0 ended 67 130");
			Assert.True(Player.transform.position.z > z + 2);

			// Touch 1 on the right pad, dragged right, keeps the weapon firing and fills slot A's
			// overheat bar; lifting it stops the shooting.
			game.Do("touch 1 began 413 78", "touch 1 moved 460 78").Wait(1);
			Assert.True(Player.Shooting);
			Assert.True(Main.PlayerOneUI.OverheatSlotA.localScale.x > 0.05f);
			game.Do("touch 1 ended 460 78").Wait(0.2f);
			Assert.False(Player.Shooting);

			// Tapping slot B makes CurrentWeapon 2.
			game.Tap("WeaponSlotB");
			Assert.Equal(2, Player.CurrentWeapon);
		}
	}

	// Santa's chain gun spins up the 3D cursor for a second, then fires and heats slot A.
	[Fact]
	public void ChainGunSpinsUpThenFiresAndHeats()
	{
		using (var game = Level(("PP_Character", 6), ("PP_WeaponA", 3)))
		{
			game.Do("touch 1 began 413 78", "touch 1 moved 460 78").Wait(2);
			Assert.DoesNotContain("error", game.Text);
			Assert.True(Main.PlayerOneUI.OverheatSlotA.localScale.x > 0.05f);
		}
	}

	// A target that keeps the first damage it takes, and counts the hits.
	public class Target : MonoBehaviour
	{
		public float damage;
		public int hits;
		/// <summary>
		/// hits++ == 0 holds only on the first call, so later hits are counted but leave damage as
		/// it was.
		/// </summary>
		void ApplyDamage(AttackerInfo ai) { if (hits++ == 0) damage = ai.Damage; }
	}

	/// <summary>
	/// Layer 11 unless given; the target sits at an offset from the player, with a collider that
	/// attacks can hit.
	/// </summary>
	static Target PlaceTarget(Vector3 offset, int layer = 11)
	{
		GameObject target = new GameObject("Target", typeof(BoxCollider), typeof(Target));
		target.layer = layer;
		target.transform.position = Player.transform.position + offset;
		return target.GetComponent<Target>();
	}

	// Melee hits deal the weapon level's damage times the target layer's multiplier.
	[Theory]
	[InlineData(11, 11, 70f * 3f)]
	[InlineData(15, 13, 10f * 1f)]
	public void MeleeWeaponsHitWithTheirLevelsDamage(int weapon, int layer, float damage)
	{
		using (var game = Level(("PP_WeaponA", weapon)))
		{
			Target target = PlaceTarget(Player.transform.forward + Vector3.up, layer);
			Vector3 pad = Camera.main.WorldToScreenPoint(Main.RightControlPad.position);
			Vector3 aim = Camera.main.WorldToScreenPoint(target.transform.position) - pad;
			// The drag goes from the right pad's screen point a tenth of the way toward the
			// target's screen point, so the stick aims at the target.
			game.Do($"touch 1 began {pad.x} {pad.y}", $"touch 1 moved {pad.x + aim.x / 10} {pad.y + aim.y / 10}").Wait(1.5f);
			Assert.Equal(damage, target.damage);
			// Letting go of the stick ends the attack.
			game.Do($"touch 1 ended {pad.x} {pad.y}").Wait(0.5f);
			// No hits may be counted in the second after release.
			int hits = target.hits;
			game.Wait(1);
			Assert.Equal(hits, target.hits);
		}
	}

	// Walking with the bat swinging, each swing turns the player toward the enemy ahead-left.
	[Fact]
	public void BatSwingLungesTowardTheEnemyItFound()
	{
		using (var game = Level(("PP_WeaponA", 11)))
		{
			PlaceTarget(new Vector3(-2f, 0f, 2f));
			// Both fingers stay down: the left stick walks forward while the bat stick is pushed
			// up.
			game.Do("touch 0 began 67 78", "touch 0 moved 67 130", "touch 1 began 413 78", "touch 1 moved 413 130");
			float left = 0;
			for (int i = 0; i < 20; i++)
			{
				// Frames are stepped one at a time, so the least x of the player's forward is
				// caught at any point of a swing; below -0.1 means the player turned left toward
				// the target at (-2,0,2).
				game.Player.Frame();
				left = Mathf.Min(left, Player.transform.forward.x);
			}
			Assert.True(left < -0.1f, left.ToString());
		}
	}

	// Co-op on one device: a downed player beside the partner can be revived, again after a second
	// fall; when both are down the score is paid out once.
	[Fact]
	public void CoOpReviveComesBackEachFallAndBothDownPayOnce()
	{
		using (var game = Level(("PP_Split_Screen", 1), ("PP_COOP", 1), ("PP_Arcade", 1), ("PP_Character_P2", 1)))
		{
			PlayerController one = Main.PlayerOneController, two = Main.PlayerTwoController;
			// Player two stands one unit to the right, beside the partner as a revive needs.
			two.transform.position = one.transform.position + Vector3.right;
			// 100000 damage downs player one at once, leaving them crawling and the revive open.
			one.SendMessage("ApplyDamage", new AttackerInfo(two.transform, 100000f));
			game.Wait(1);
			Assert.True(Main.RevivePossible);
			// As MainController's revive button does.
			Main.RevivePossible = false;
			one.ReviveFromCrawling();
			// Four seconds after the revive, a second fall must open the revive again.
			game.Wait(4);
			one.SendMessage("ApplyDamage", new AttackerInfo(two.transform, 100000f));
			game.Wait(1);
			Assert.True(one.Crawling && Main.RevivePossible);

			// The 100 added before both players are down must reach PP_TotalMoneyEarned exactly
			// once, giving 100 and not a multiple.
			AManager.instance.ScoreAdd(100, false);
			two.SendMessage("ApplyDamage", new AttackerInfo(one.transform, 100000f));
			game.Wait(5);
			Assert.Equal(100, Game.Int("PP_TotalMoneyEarned"));
		}
	}

	// Split screen: a finger on player one's half never steers player two, even while player one is down.
	[Fact]
	public void SplitScreenLeftHalfNeverSteersPlayerTwo()
	{
		using (var game = Level(("PP_Split_Screen", 1), ("PP_COOP", 1), ("PP_Character_P2", 1)))
		{
			// Player one is made uncontrollable, as when down, and the drag on the left half must
			// still leave player two where they stood.
			Main.PlayerOneController.IsControllable = false;
			Vector3 two = Main.PlayerTwoController.transform.position;
			game.Do("touch 0 began 67 78", "touch 0 moved 67 130").Wait(1);
			Assert.Equal(two, Main.PlayerTwoController.transform.position);
		}
	}

	[Fact]
	public void DroppedPowerUpIsPickedUpAndRaisesDamageForItsTime()
	{
		using (var game = Level())
		{
			BulletParticle bullets = Player.particleMachineGunEmitterL1.GetComponent<BulletParticle>();
			float damage = bullets.hitPoints;
			((LevelStatus)Object.FindObjectOfType(typeof(LevelStatus))).DropPowerUpAtPosition(
				(int)AManager.PoolObjectType.PowerUpBoost, Player.transform.position, Vector3.forward, 0f);
			// Half a second is enough for the player to collect the boost dropped at their own
			// position.
			game.Wait(0.5f);
			Assert.Equal(1, Player.FoundPowerUps);
			// The boost multiplies the machine gun's bullet damage; after powerUpDamageTime plus
			// four seconds it is back to the original and the indicator is gone.
			Assert.Equal(damage * Player.powerUpDamageMultiplier, bullets.hitPoints);
			Assert.True(Game.Find("PowerUpDamage").active);
			game.Wait(Player.powerUpDamageTime + 4f);
			Assert.Equal(damage, bullets.hitPoints);
			Assert.Null(Game.Find("PowerUpDamage"));
		}
	}

	[Fact]
	public void HitsLowerHealthUnlessArmourIsOn()
	{
		using (var game = Level())
		{
			Player.ApplyDamage(new AttackerInfo(Player.transform, 30f));
			Assert.Equal(Player.MaxHealth - 30f, Player.Health);
			// The health bar's x scale equals the health fraction, to three decimal places.
			Assert.Equal(Player.Health / Player.MaxHealth, Main.PlayerOneUI.HealthBar.localScale.x, 3);
			Player.DefensePowerUp();
			// After DefensePowerUp the same 30-point hit leaves health unchanged.
			Player.ApplyDamage(new AttackerInfo(Player.transform, 30f));
			Assert.Equal(Player.MaxHealth - 30f, Player.Health);
		}
	}

	[Theory]
	[InlineData(2, "GamePlay")]
	[InlineData(0, "GameOver")]
	public void DeathCostsALifeAndTheLastEndsTheGame(int lives, string scene)
	{
		using (var game = Level(("PP_Lives", lives)))
		{
			// Damage equal to the full health kills; with lives left GamePlay reloads with one
			// fewer, with none GameOver loads.
			Player.ApplyDamage(new AttackerInfo(Player.transform, Player.Health));
			game.Wait(3.5f);
			Assert.Equal(scene, Application.loadedLevelName);
			if (lives > 0)
				Assert.Contains("text LivesText: x" + (lives - 1), game.Text);
		}
	}

	[Fact]
	public void PauseOptionsAreSavedAndReadBackByANewGamePlay()
	{
		using (var game = Level())
		{
			game.Tap("PauseButton");
			// Pausing sets timeScale to 0, and resuming restores it to 1.
			Assert.Equal(0f, Time.timeScale);
			// Each option button is tapped once: music, sound and pads go off, fixed pads and
			// auto-aim go on.
			game.Tap("OptionsButton", "MusicButton", "SfxButton", "ShowPadsButton", "FixedPadsButton", "AutoAimButton", "OptionsBackButton", "ResumeButton");
			Assert.Equal(1f, Time.timeScale);
			foreach (string key in new[] { "PP_MusicOn", "PP_SfxOn", "PP_ShowPads" })
				Assert.Equal(0, Game.Int(key));
			Assert.Equal(1, Game.Int("PP_FixedPads"));
			Assert.Equal(1, Game.Int("PP_AutoAim"));

			// A fresh GamePlay reads the saved options back: both sound flags off, ShootStickMode
			// off, and the button colours red for off and green for on.
			game.Start("GamePlay").Wait(1);
			Assert.False(Utils.musicOn);
			Assert.False(Utils.sfxOn);
			Assert.False(Player.ShootStickMode);
			Assert.Equal(Color.red, Main.musicButton.renderer.material.color);
			Assert.Equal(Color.green, Main.fixedPadsButton.renderer.material.color);
		}
	}

	[Fact]
	public void RestartAndQuitAskFirst()
	{
		using (var game = Level())
		{
			game.Tap("PauseButton", "RestartButton");
			// Restart asks first, and No leaves the game paused; Yes on Quit then loads MainMenu.
			Assert.Contains("restart?", game.Text);
			game.Tap("NoConfirmButton");
			Assert.True(Main.Paused);
			game.Tap("QuitButton", "YesConfirmButton").Wait(0.5f);
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}
	}

	[Fact]
	public void WonLevelShowsTheStatsAndATapGoesOnToTheMap()
	{
		using (var game = Level())
		{
			Main.StartWinLevelCoroutine();
			// The first tap, three seconds into the win, brings up the stats but stays in
			// GamePlay; a second tap moves on to the level map.
			game.Wait(3).Do("touch 0 began 240 160", "touch 0 ended 240 160").Wait(3);
			Assert.Contains("text StatsTextLeft: damage / time / Power UPS / Health / Rank", game.Text);
			Assert.Equal("GamePlay", Application.loadedLevelName);
			game.Do("touch 0 began 240 160", "touch 0 ended 240 160").Wait(1);
			Assert.Equal("LevelSelectMenu", Application.loadedLevelName);
		}
	}

	[Fact]
	public void QuitFromASurvivalGameSavesIt()
	{
		using (var game = new Game(("PPS_Survival_Mode", 1), ("PPS_Character", 0), ("PPS_WeaponA", 1)).Start("GamePlay").Wait(3))
		{
			game.Tap("PauseButton", "QuitButton", "YesConfirmButton").Wait(0.5f);
			Assert.Equal("MainMenu", Application.loadedLevelName);
			// More than two seconds were played, so a saved survival time above 2 shows that the
			// quit stored the progress.
			Assert.True(PlayerPrefs.GetFloat("PPS_TimeLevel", 0f) > 2f);
		}
	}

	[Fact]
	public void VoiceToggleSaysATauntAndTheGateHoldsLinesBack()
	{
		using (var game = Level(("PP_VfxOn", 0)))
		{
			// Turning voices on says one line at once.
			game.Tap("PauseButton", "OptionsButton", "VfxButton");
			Assert.Single(Voices());
			game.Tap("OptionsBackButton", "ResumeButton");
			// A laugh right after that line is held back. Four seconds later only the fixed line
			// is heard, not the laugh asked for with it, and after 9.5 more seconds a laugh gets
			// through.
			VoiceManager.instance.PlayRandomLaugh();
			Assert.DoesNotContain(Voices(), v => v.Contains("laugh"));
			game.Wait(4f);
			VoiceManager.instance.PlayRandomLaugh();
			VoiceManager.instance.PlayFixedAction(VfxFixedEvents.vfx_oh_yeah);
			Assert.Equal(new[] { "vfx_oh_yeah" }, Voices());
			game.Wait(9.5f);
			VoiceManager.instance.PlayRandomLaugh();
			Assert.StartsWith("vfx_laugh_", Assert.Single(Voices()));
		}
	}

	// The level-clear line is played at a win by its 30% draw, in a later level too, whose voice
	// manager finds the bundle loaded already.
	[Fact]
	public void WonLevelSaysTheLevelClearLine()
	{
		using (var game = Level(("PP_VfxOn", 1)))
		{
			game.Do("load GamePlay").Wait(2);
			// Seed 3 makes the win's draw fall within the 30% that plays the level-clear line.
			UnityEngine.Random.seed = 3;
			Main.StartWinLevelCoroutine();
			game.Wait(2.5f);
			Assert.Equal(new[] { "vfx_did_i_just_save_the_day" }, Voices());
		}
	}

	// A shooter's kill says an enemy-died line when its own draw is under 0.2 (seed 2 gives 0.03).
	[Fact]
	public void ShooterKillSaysAnEnemyDiedLine()
	{
		using (var game = Level(("PP_VfxOn", 1)))
		{
			LevelStatus status = (LevelStatus)Object.FindObjectOfType(typeof(LevelStatus));
			ShootingEnemy shooter = status.SpawnEnemyAtPosition(new Vector3(0, 0, 10), SpawnEnemyType.EnemyShooting).GetComponent<ShootingEnemy>();
			// The enemy's own generator is seeded, not the global one, because its kill line is
			// drawn from it.
			shooter.PersonalRandomNumber.seed = 2;
			// 5000 damage kills the shooter at once, and its kill line must be one of the eight
			// listed.
			shooter.SendMessage("ApplyDamage", new AttackerInfo(Player.transform, 5000f));
			game.Wait(0.1f);
			Assert.Contains(Assert.Single(Voices()), new[] { "vfx_one_down_more_to_go", "vfx_i_love_those_moments", "vfx_im_starting_to_like_it",
				"vfx_next_time_wear_your_helmet", "vfx_problemo_solved", "vfx_thats_right_play_dead", "vfx_that_was_cool", "vfx_thats_gonna_leave_a_mark" });
		}
	}

	[Theory]
	[InlineData(0, true)]
	[InlineData(1, false)]
	public void OnlyTheFirstCharacterSpeaks(int character, bool speaks)
	{
		using (var game = Level(("PP_Character", character), ("PP_VfxOn", 1)))
		{
			// A taunt plays for character 0 only; character 1 stays silent.
			VoiceManager.instance.PlayRandomTaunt();
			Assert.Equal(speaks, Voices().Length == 1);
		}
	}
}
