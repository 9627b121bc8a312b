using System;
using UnityEngine;

// The level map scene, with its two weapon shops.
public static partial class Scenes
{
	public static void Scene_LevelSelectMenu()
	{
		menuCell = 0;
		Camera cam = MainCamera().camera;
		// Named "MainController": the shop sends HideWeaponsShop to the object of that name.
		GameObject go = Obj("MainController", typeof(AudioSource), typeof(NetworkView), typeof(LevelSelectMenu), typeof(LanBroadcastService));
		LevelSelectMenu menu = go.GetComponent<LevelSelectMenu>();
		menu.mainCamera = cam;
		menu.lanBroadcastService = go.GetComponent<LanBroadcastService>();
		// Badge group i holds the badge pictures, the click collider and (two levels down) the bubble.
		Transform grid = Obj("LevelBadges").transform;
		menu.levelBadges = new GameObject[8];
		menu.levelBadgesA = new GameObject[8];
		menu.levelBadgesB = new GameObject[8];
		menu.levelBadgesC = new GameObject[8];
		menu.levelBadgesLock = new GameObject[8];
		menu.levelBadgesClickColliders = new Collider[8];
		menu.levelBubbleClickRect = new Collider[8];
		for (int i = 0; i < 8; i++)
		{
			Transform badge = Obj("levelBadgeGroup" + i, grid).transform;
			menu.levelBadges[i] = Obj("levelBadges" + i, badge, typeof(MeshRenderer), typeof(Animation), typeof(LevelBadge));
			menu.levelBadgesA[i] = Obj("levelBadgesA" + i, badge, typeof(MeshRenderer), typeof(Animation));
			menu.levelBadgesB[i] = Obj("levelBadgesB" + i, badge, typeof(MeshRenderer), typeof(Animation));
			menu.levelBadgesC[i] = Obj("levelBadgesC" + i, badge, typeof(MeshRenderer), typeof(Animation));
			menu.levelBadgesLock[i] = Obj("levelBadgesLock" + i, badge, typeof(MeshRenderer), typeof(Animation));
			menu.levelBadgesClickColliders[i] = MenuTarget("levelBadgesClickColliders" + i, badge);
			menu.levelBubbleClickRect[i] = MenuTarget("levelBubbleClickRect" + i, Obj("levelBubble" + i, badge).transform, typeof(Animation));
		}
		menu.buyBubbleGroup = MenuTarget("buyBubbleGroup", Obj("BuyBubble").transform, typeof(Animation));
		menu.shopButton = MenuTarget("shopButton", Obj("ShopButtonGroup").transform);
		menu.saveButton = MenuTarget("saveButton", null, typeof(MeshRenderer));
		MenuText("saveButtonText", menu.saveButton.transform);
		menu.buttonShowInfoAboutServer = MenuTarget("buttonShowInfoAboutServer", null);
		MenuText("buttonShowInfoAboutServerText", menu.buttonShowInfoAboutServer.transform);
		// Split screen copies two 64 x 64 heads into the atlas at (192, 0) and (192, 64).
		menu.GuiAtlas = new Texture2D(256, 256);
		MenuLoadingScreen(menu);
		menu.LoadingText.text = "Loading...";
		MenuSaveMenu(menu, "saveGameOverwriteBlack", "emptySlotCampaign");
		// Hidden until the map shows them (it never hides them at start).
		foreach (Component c in new Component[] { menu.loadingScreen.transform, menu.LoadingText, menu.saveGameMenuGroup })
			c.gameObject.SetActiveRecursively(false);
		foreach (Transform t in menu.tips)
			t.gameObject.SetActiveRecursively(false);
		menu.weaponsShop_1P = WeaponsShopObject("1P", cam, false);
		menu.weaponsShop_2P = WeaponsShopObject("2P", cam, false);
	}

	// A weapon shop, inactive until EnterShop activates it (and so runs its Awake). Its parts lie in
	// its own space on the menu grid's lower rows (local z = 10), so GamePlay can use it as a prefab.
	public static WeaponsShop WeaponsShopObject(string player, Camera cam, bool survivalMode)
	{
		menuCell = 48;
		GameObject go = Obj("WeaponsShop_" + player, typeof(AudioSource), typeof(WeaponsShop));
		Transform t = go.transform;
		WeaponsShop shop = go.GetComponent<WeaponsShop>();
		shop.survivalMode = survivalMode;
		shop.CameraRayCaster = cam;
		shop.WeaponIconSlots = new Collider[11];
		for (int i = 0; i < 11; i++)
			shop.WeaponIconSlots[i] = MenuTarget("WeaponIconSlots" + i + "_" + player, t, typeof(MeshRenderer));
		shop.WeaponIconTextures = new Texture[25];
		for (int i = 0; i < 25; i++)
		{
			shop.WeaponIconTextures[i] = new Texture2D(64, 64);
			shop.WeaponIconTextures[i].name = "WeaponIcon" + i;
		}
		foreach (string name in new string[] { "WeaponSlotA", "WeaponSlotB", "WeaponSlotC", "WeaponSlotA_P2", "WeaponSlotB_P2", "WeaponSlotC_P2" })
			MenuSet(shop, name, MenuTarget(name + "_" + player, t, typeof(MeshRenderer)));
		shop.weaponsBackButton = MenuTarget("weaponsBackButton_" + player, t);
		shop.WeaponBubbleGroup = Obj("WeaponBubbleGroup_" + player, t);
		shop.WeaponBubbleBuy = MenuTarget("WeaponBubbleBuy_" + player, shop.WeaponBubbleGroup.transform).gameObject;
		shop.AvailableMoneyText = MenuText("AvailableMoneyText_" + player, t);
		foreach (string name in new string[] { "WeaponNameText", "WeaponCostText", "UpgradeText" })
			MenuSet(shop, name, MenuText(name + "_" + player, shop.WeaponBubbleGroup.transform));
		// Drags keep the icon at its depth in front of the camera.
		shop.WeaponDragging = Obj("WeaponDragging_" + player, t, typeof(MeshRenderer));
		shop.WeaponDragging.transform.position = new Vector3(0f, 0f, 10f);
		// Each empty circle's child 0 is the filled one.
		foreach (string name in new string[] { "SpeedCircleEmpty", "PowerCircleEmpty", "RangeCircleEmpty" })
		{
			GameObject[] circles = Children(t, name + "_" + player + "_", 7, typeof(MeshRenderer));
			foreach (GameObject c in circles)
				Obj(c.name + "Full", c.transform, typeof(MeshRenderer));
			MenuSet(shop, name, circles);
		}
		go.SetActiveRecursively(false);
		return shop;
	}
}
