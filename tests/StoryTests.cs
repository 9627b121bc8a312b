using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class StoryTests
{
	readonly ITestOutputHelper log;
	public StoryTests(ITestOutputHelper log) { this.log = log; }

	static (string, object)[] Level(int n) => new (string, object)[] {
		("PP_CurrentLevel", n), ("PP_Lives", 9), ("PP_GameInProgress", 1), ("PP_RankLevel1", 4), ("PP_WeaponA", 1), ("PP_CurrentWeapon", 1), ("PPW_Weapon1", 1), ("PP_Health", 600f), ("PP_MaxHealth", 600f) };

	[Fact]
	public void Explore()
	{
		using (var game = new Game(Level(1)).Start("GamePlay"))
		{
			game.Wait(3);
			var pad = Camera.main.WorldToScreenPoint(((MainController)Object.FindObjectOfType(typeof(MainController))).RightControlPad.position);
			log.WriteLine("pad " + pad);
			game.Do($"touch 1 began {pad.x} {pad.y}", $"touch 1 moved {pad.x} {pad.y + 30}");
			for (int t = 0; t < 30; t++)
			{
				game.Do($"touch 1 stationary {pad.x} {pad.y + 30}");
				game.Wait(0.5f);
				var ls = Object.FindObjectOfType(typeof(LevelStatus)) as LevelStatus;
				var enemies = Object.FindObjectsOfType(typeof(BaseEnemy)).Cast<BaseEnemy>().Select(e => e.name + "@" + e.transform.position + ":" + e.CurrentState);
				var p = Object.FindObjectOfType(typeof(PlayerController)) as PlayerController;
				log.WriteLine(t + " player " + (p ? p.transform.position + " hp " + p.health + " score " + AManager.instance.Score : "none") + " enemies " + string.Join(", ", enemies) + " houses " + Object.FindObjectsOfType(typeof(SpawnHouse)).Length);
			}
			log.WriteLine(game.Text);
		}
	}
}
