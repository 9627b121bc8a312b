/*
 * Drives the map's weapon shop through the Game harness: each test seeds player prefs, opens the
 * shop, taps or drags icons, and then checks the saved prefs and the rendered text. ShopGame seeds
 * a mercenary run where PP_TotalScore is the money and only weapon 1 is owned and equipped in slot
 * A. It waits for the map to settle and then taps shopButton. Shop and Full read the live
 * WeaponsShop component.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The weapon shop of the Mercenary level map.
public class ShopTests
{
	/// <summary>
	/// Extra pairs come after the defaults. UpgradeChargesNextLevelAndSwapsEquippedId relies on a
	/// later PP_WeaponB pair taking effect over the default 0.
	/// </summary>
	static Game ShopGame(int money, params (string, object)[] more) => new Game(new (string, object)[] {
		("PP_Arcade", 1), ("PP_RankLevel1", 4), ("PP_GameInProgress", 1), ("PP_TotalScore", money), ("PP_WeaponA", 1), ("PP_WeaponB", 0), ("PP_WeaponC", 0), ("PPW_Weapon1", 1) }
		.Concat(more).ToArray()).Start("LevelSelectMenu").Wait(1.6f).Tap("shopButton");

	static WeaponsShop Shop => (WeaponsShop)Object.FindObjectOfType(typeof(WeaponsShop));
	/// <summary>
	/// Counts the stat pips whose first child renders, meaning the filled ones.
	/// </summary>
	static int Full(GameObject[] circles) => circles.Count(c => c.transform.GetChild(0).renderer.enabled);

	[Fact]
	public void BuyDeductsMoneyAndAutoEquipsIntoBThenC()
	{
		using (var game = ShopGame(5000))
		{
			Assert.Contains("text AvailableMoneyText_1P: $5000", game.Text);
			game.Tap("WeaponIconSlots7_1P");
			Assert.Contains("text WeaponNameText_1P: Rocket Launcher L1", game.Text);
			Assert.Contains("text WeaponCostText_1P: $2200", game.Text);
			Assert.Contains("text UpgradeText_1P: Buy", game.Text);
			var shop = Shop;
			// Rocket Launcher L1 shows 1 speed, 2 power and 5 range pips.
			Assert.Equal(new[] { 1, 2, 5 }, new[] { Full(shop.SpeedCircleEmpty), Full(shop.PowerCircleEmpty), Full(shop.RangeCircleEmpty) });
			game.Tap("WeaponBubbleBuy_1P").Wait(1);
			// Slot 7 holds weapon id 4. Buying it costs 2200 (5000 − 2200 = 2800), marks
			// PPW_Weapon4 owned and fills the empty slot B, while C stays 0.
			Assert.Equal(new[] { 2800, 1, 4, 0 }, new[] { "PP_TotalScore", "PPW_Weapon4", "PP_WeaponB", "PP_WeaponC" }.Select(Game.Int));
			Assert.Contains("text AvailableMoneyText_1P: $2800", game.Text);
			// The flown icon is coloured equipped on its own grid slot.
			Assert.Equal(0.5882353f, shop.WeaponIconSlots[7].renderer.material.color.g, 4);
			game.Tap("WeaponIconSlots2_1P", "WeaponBubbleBuy_1P").Wait(1);
			// With B taken, the second buy goes into C. 2800 − 900 shows that slot 2's weapon 12
			// cost 1900.
			Assert.Equal(new[] { 900, 1, 4, 12 }, new[] { "PP_TotalScore", "PPW_Weapon12", "PP_WeaponB", "PP_WeaponC" }.Select(Game.Int));
		}
	}

	[Fact]
	public void BuyWithoutMoneyPlaysErrorAndChangesNothing()
	{
		using (var game = ShopGame(2000))
		{
			game.Tap("WeaponIconSlots7_1P", "WeaponBubbleBuy_1P");
			Assert.True(LevelMapTests.Played("soundClickError"));
			// 2000 is below the 2200 price. -999 is the value these tests read for a key never
			// saved.
			Assert.Equal(new[] { 2000, -999, 0 }, new[] { "PP_TotalScore", "PPW_Weapon4", "PP_WeaponB" }.Select(Game.Int));
		}
	}

	[Fact]
	public void UpgradeChargesNextLevelAndSwapsEquippedId()
	{
		// Weapon 4 is already owned and in B, so the slot offers an upgrade at 3300. That leaves
		// 5000 − 3300 = 1700, and B moves from id 4 to 5.
		using (var game = ShopGame(5000, ("PPW_Weapon4", 1), ("PP_WeaponB", 4)))
		{
			game.Tap("WeaponIconSlots7_1P");
			Assert.Contains("text UpgradeText_1P: Upgrade", game.Text);
			Assert.Contains("text WeaponCostText_1P: $3300", game.Text);
			game.Tap("WeaponBubbleBuy_1P").Wait(1);
			Assert.Equal(new[] { 1700, 1, 5, 0 }, new[] { "PP_TotalScore", "PPW_Weapon5", "PP_WeaponB", "PP_WeaponC" }.Select(Game.Int));
		}
	}

	[Fact]
	public void DragOntoSlotAEquipsAndBackReturnsToMap()
	{
		using (var game = ShopGame(5000, ("PPW_Weapon17", 1)))
		{
			// The drag is sent as raw touch events in screen pixels, projected from the icons'
			// world positions through the main camera.
			Vector3 from = Camera.main.WorldToScreenPoint(Game.Find("WeaponIconSlots4_1P").transform.position);
			Vector3 to = Camera.main.WorldToScreenPoint(Game.Find("WeaponSlotA_1P").transform.position);
			game.Do($"touch 0 began {(int)from.x} {(int)from.y}", $"touch 0 moved {(int)to.x} {(int)to.y}", $"touch 0 ended {(int)to.x} {(int)to.y}").Wait(1);
			Assert.Equal(17, Game.Int("PP_WeaponA"));
			game.Tap("weaponsBackButton_1P").Wait(1);
			var menu = (LevelSelectMenu)Object.FindObjectOfType(typeof(LevelSelectMenu));
			Assert.False(Shop);
			// Back destroys the shop and reactivates the map's badge group and back button. Money
			// stays 5000 because the drag bought nothing.
			Assert.True(menu.levelBadges[0].transform.parent.parent.gameObject.active && menu.backButton.gameObject.active);
			Assert.Equal(5000, Game.Int("PP_TotalScore"));
		}
	}
}
