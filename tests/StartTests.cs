/*
 * Checks the boot path: Splash detects the device and loads MainMenu, and EmptySceneLoader hands
 * off to MainMenu too.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void SplashChecksTheDeviceAndLoadsMainMenu()
	{
		using (var game = new Game())
		{
			// Cleared in finally so later tests never see a Nexus One, even if Start throws. Utils
			// then reports a Nexus One with multi-touch off.
			System.Environment.SetEnvironmentVariable("DEVICE_MODEL", "Nexus One");
			try { game.Start().Wait(1); }
			finally { System.Environment.SetEnvironmentVariable("DEVICE_MODEL", null); }
			Assert.Contains("scene Splash", game.Text);
			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.True(Utils.isNexusOne);
			Assert.False(Utils.multiTouchEnabled);
			Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
			game.Tap("buttonSinglePlayer");
			Assert.Null(Game.Find("MainMenuParent"));
			Assert.NotNull(Game.Find("ArcadeMercenarySelectGroup"));
		}
	}

	[Fact]
	public void EmptySceneLoaderLoadsTheSceneItNames()
	{
		using (var game = new Game().Start("EmptySceneLoader").Wait(0.2f))
			Assert.Equal("MainMenu", Application.loadedLevelName);
	}
}
