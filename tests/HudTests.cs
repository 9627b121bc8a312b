/*
 * Drives the GamePlay scene through the Game helper and checks its HUD pieces against live
 * objects. The level clock starts from the saved level time, fades, stops and posts its seconds as
 * a challenge result. A resized texture gets its pixel inset recomputed when its object is
 * re-enabled. The debug areas' insets match the bounds MainController holds.
 */
using UnityEngine;
using Xunit;

// The HUD parts that GamePlay holds and nothing in the game names: the clock, a resized texture
// and the debug areas.
public class HudTests
{
	/// <summary>
	/// Starts level one with character 0 and weapon 1; the time argument is written to
	/// PP_TimeLevel, the value the clock opens at.
	/// </summary>
	static Game Level(float time) => new Game(("PP_CurrentLevel", 1), ("PP_Character", 0), ("PP_WeaponA", 1),
		("PP_TimeLevel", time)).Start("GamePlay");

	[Fact]
	public void ClockStartsAtTheSavedTimeFadesAndPostsWhenStopped()
	{
		using (var game = Level(65f).Wait(0.1f))
		{
			// 65 saved seconds show as 01:05.
			Assert.Contains("text Timer: 01:05", game.Text);
			game.Wait(2.1f);
			GUIText clock = Game.Find("Timer").guiText;
			// After 2.1 more seconds of game time the clock reads 01:07 and its material is still
			// fully opaque.
			Assert.Equal("01:07", clock.text);
			Assert.Equal(1f, clock.material.color.a);

			Timer timer = Game.Find("Timer").GetComponent<Timer>();
			// Fade takes the clock's alpha from 1 to 0 within about a second of game time.
			timer.Fade();
			game.Wait(1.1f);
			Assert.Equal(0f, clock.material.color.a);
			timer.StopTimer();
			game.Wait(1.1f);
			// Stopped at about 68 seconds in total, the clock shows 01:08 and posts 68, which is
			// read from the end of the results list with ^1.
			Assert.Equal("01:08", clock.text);
			Assert.Equal(68, (int)CrystalUnityBasic.singleton.postedChallengeResults[^1]);
		}
	}

	// The clock counts the level's own time, not the menus', from the saved time of its mode.
	[Theory]
	[InlineData(0, "PP_TimeLevel")]
	[InlineData(1, "PPS_TimeLevel")]
	public void ClockOpensAtTheSavedTimeOfItsModeAfterTheMenus(int survival, string key)
	{
		// The menus run for five seconds before GamePlay loads, yet the clock shows exactly the
		// 200 saved seconds (03:20), under PP_TimeLevel in story mode and PPS_TimeLevel in
		// survival.
		using (var game = new Game(("PP_CurrentLevel", 1), ("PPS_Survival_Mode", survival), (key, 200f)).Start().Wait(5).Do("load GamePlay").Wait(0.1f))
			Assert.Contains("text Timer: 03:20", game.Text);
	}

	[Fact]
	public void ClockWithoutAGUITextSwitchesItselfOff()
	{
		using (var game = Level(0f))
		{
			// The timer is added after the level has started, on an object with no GUIText, so it
			// disables itself and logs the requirement.
			Timer timer = Scenes.Add<Timer>(new GameObject("BareTimer"));
			game.Wait(0.1f);
			Assert.False(timer.enabled);
			Assert.Contains("This timer requires a GUIText component", game.Text);
		}
	}

	[Theory]
	[InlineData(true, 10f)]
	[InlineData(false, 200f)]
	public void TextureIsResizedForTheScreen(bool ignoreHorizontalAspectRatio, float left)
	{
		using (var game = Level(0f))
		{
			GameObject go = Game.Find("GUITextureAutoResize");
			go.GetComponent<GUITextureAutoResize>().ignoreHorizontalAspectRatio = ignoreHorizontalAspectRatio;
			// The object is switched off and on after the flag is set, so that the resize is
			// applied with the new flag; only the x offset differs between the two cases.
			go.active = false;
			go.active = true;
			Assert.Equal(new Rect(left, 20f, 100f, 50f), go.guiTexture.pixelInset);
		}
	}

	[Fact]
	public void DebugAreasFollowTheControllersBounds()
	{
		using (var game = Level(0f).Wait(0.2f))
		{
			MainController main = (MainController)Object.FindObjectOfType(typeof(MainController));
			Assert.Equal(main.DebugReviveButtonBounds, Game.Find("DebugButtonAreaReviveButton").guiTexture.pixelInset);
			Assert.Equal(main.DebugAttackStickBounds, Game.Find("DebugButtonAreaAttackStick").guiTexture.pixelInset);
			Assert.Equal(main.DebugPauseButtonBounds, Game.Find("DebugButtonAreaPauseMenu").guiTexture.pixelInset);
			// Two of the bounds must differ, so the equalities above cannot hold merely because
			// all the bounds are the same value.
			Assert.NotEqual(main.DebugPauseButtonBounds, main.DebugAttackStickBounds);
		}
	}
}
