using System;
using UnityEngine;

// The menu scenes: main menu, level map (with its two weapon shops) and the network test scene.
// Tap targets the code indexes get their own cells below the rows the Filler fills from the top.
public static partial class Scenes
{
	static int menuCell;

	// The next cell of a 16 x 7 grid at z = 10, in front of a camera at the origin looking along +z.
	static void MenuPlace(Transform t)
	{
		t.position = new Vector3(-7.5f + menuCell % 16, 0.6f - 0.9f * (menuCell / 16), 10f);
		t.localScale = Vector3.one * 0.6f;
		menuCell++;
	}

	static Collider MenuTarget(string name, Transform parent, params Type[] parts)
	{
		GameObject go = Obj(name, parent, parts);
		Add<BoxCollider>(go);
		MenuPlace(go.transform);
		return go.collider;
	}

	// A button whose child 0 is its picture: the menus play "appear" and "clicked" on it.
	static Collider MenuButton(string name, params Type[] pictureParts)
	{
		Collider c = MenuTarget(name, null);
		GameObject picture = Obj(name + "Picture", c.transform, typeof(MeshRenderer), typeof(Animation));
		foreach (Type t in pictureParts)
			picture.AddComponent(t);
		return c;
	}

	static TextMesh MenuText(string name, Transform parent)
	{
		return Add<TextMesh>(Obj(name, parent, typeof(MeshRenderer)));
	}

	static void MenuSet(object target, string field, object value)
	{
		target.GetType().GetField(field).SetValue(target, value);
	}

	// The loading screen, its text and the five tips (a TextMesh on the fifth), on layer 25: the
	// only layer the menu camera shows while loading.
	static void MenuLoadingScreen(MonoBehaviour menu)
	{
		GameObject screen = Obj("loadingScreen", typeof(MeshRenderer));
		screen.transform.position = new Vector3(0f, 0f, 20f);
		TextMesh text = MenuText("LoadingText", null);
		Transform[] tips = new Transform[5];
		for (int i = 0; i < 5; i++)
			tips[i] = Obj("tips" + i, typeof(MeshRenderer)).transform;
		Add<TextMesh>(tips[4].gameObject);
		screen.layer = text.gameObject.layer = 25;
		foreach (Transform t in tips)
			t.gameObject.layer = 25;
		MenuSet(menu, "loadingScreen", screen);
		MenuSet(menu, "LoadingText", text);
		MenuSet(menu, "tips", tips);
	}

	// The save/load menu that Utils.ShowSavedGames fills, all under the group it activates: slot
	// arrays indexed 1..4 (5 entries), each header under its own card, Yes/No in each overwrite group.
	static void MenuSaveMenu(MonoBehaviour menu, string blackField, string emptyStoryField)
	{
		Transform group = Obj("saveGameMenuGroup").transform;
		MenuSet(menu, "saveGameMenuGroup", group);
		MenuSet(menu, blackField, Obj(blackField, group).transform);
		MenuSet(menu, emptyStoryField, Obj(emptyStoryField, group));
		MenuSet(menu, "emptySlotSurvival", Obj("emptySlotSurvival", group));
		MenuSet(menu, "saveBackButton", MenuTarget("saveBackButton", group));
		foreach (string kind in new string[] { "Story", "Survival" })
		{
			string name = "autosaveSlot" + kind;
			MenuSet(menu, name + "HeaderText", MenuText(name + "HeaderText", Obj(name + "Card", group).transform));
			MenuSet(menu, name + "Text", MenuText(name + "Text", group));
			MenuSet(menu, name + "Thumb", Obj(name + "Thumb", group, typeof(MeshRenderer)));
			MenuSet(menu, name + "Rectangle", MenuTarget(name + "Rectangle", group));
		}
		Collider[] rects = new Collider[5], yes = new Collider[5], no = new Collider[5];
		TextMesh[] headers = new TextMesh[5], texts = new TextMesh[5];
		GameObject[] thumbs = new GameObject[5], empties = new GameObject[5];
		Transform[] overwrite = new Transform[5];
		for (int i = 0; i < 5; i++)
		{
			rects[i] = MenuTarget("saveSlotRectangle" + i, group);
			headers[i] = MenuText("saveSlotHeaderText" + i, Obj("saveSlotCard" + i, group).transform);
			texts[i] = MenuText("saveSlotText" + i, group);
			thumbs[i] = Obj("saveSlotThumb" + i, group, typeof(MeshRenderer));
			empties[i] = Obj("emptySlots" + i, group);
			overwrite[i] = Obj("saveGameOverwriteGroupSlot" + i, group).transform;
			yes[i] = MenuTarget("saveGameOverwriteYesSlot" + i, overwrite[i]);
			no[i] = MenuTarget("saveGameOverwriteNoSlot" + i, overwrite[i]);
		}
		MenuSet(menu, "saveSlotRectangle", rects);
		MenuSet(menu, "saveGameOverwriteYesSlot", yes);
		MenuSet(menu, "saveGameOverwriteNoSlot", no);
		MenuSet(menu, "saveSlotHeaderText", headers);
		MenuSet(menu, "saveSlotText", texts);
		MenuSet(menu, "saveSlotThumb", thumbs);
		MenuSet(menu, "emptySlots", empties);
		MenuSet(menu, "saveGameOverwriteGroupSlot", overwrite);
	}

	public static void Scene_MainMenu()
	{
		menuCell = 0;
		GameObject cam = MainCamera();
		GameObject go = Obj("MainMenu", typeof(AudioSource), typeof(NetworkView), typeof(MainMenu), typeof(LanBroadcastService));
		MainMenu menu = go.GetComponent<MainMenu>();
		menu.mainMenuCamera = cam.camera;
		menu.lanBroadcastService = go.GetComponent<LanBroadcastService>();
		foreach (string name in new string[] { "buttonSinglePlayer", "buttonMultiPlayer", "buttonOptions", "buttonCrystal",
			"buttonLeaderboards", "buttonNewGame", "buttonLoadGame", "buttonJoinGame", "buttonOnline", "buttonManualConnect",
			"buttonConnectToIpAddress", "buttonSameDevice", "buttonLocalWiFi", "boundsDiffBack", "boundsMusic", "boundsSfx",
			"boundsShowPads", "boundsTellFriend", "boundsCredits", "boundsOptionsBack" })
			MenuSet(menu, name, MenuButton(name));
		// Hidden until a saved game shows it: without one, Join takes its place.
		menu.buttonLoadGame.gameObject.SetActiveRecursively(false);
		menu.buttonShowServerInfo = MenuButton("buttonShowServerInfo", typeof(TextMesh));
		menu.JohnGoreLockedImage = MenuTarget("JohnGoreLockedImage", null).gameObject;
		menu.textMeshAboutWifi = MenuText("textMeshAboutWifi", Obj("AboutWifiPanel").transform);
		menu.serverFullGroup = Obj("serverFullGroup");
		MenuText("Text Server Full", menu.serverFullGroup.transform);
		Transform hosts = Obj("HostsList").transform;
		menu.hostsListButtonColliders = new Collider[3];
		for (int i = 0; i < 3; i++)
		{
			Collider slot = menu.hostsListButtonColliders[i] = MenuTarget("hostsListButtonColliders" + i, hosts);
			MenuText("TextHeader", slot.transform);
			MenuText("TextStats", slot.transform);
			Obj("Slot_Short_Thumb", slot.transform, typeof(MeshRenderer));
		}
		MenuLoadingScreen(menu);
		MenuSaveMenu(menu, "saveGameOverwriteGroupBlack", "emptySlotStory");
	}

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
			menu.levelBadges[i] = Obj("levelBadges" + i, badge, typeof(MeshRenderer), typeof(Animation));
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
		MenuSaveMenu(menu, "saveGameOverwriteBlack", "emptySlotCampaign");
		menu.weaponsShop_1P = MenuShop("1P", cam);
		menu.weaponsShop_2P = MenuShop("2P", cam);
	}

	// A weapon shop of the level map: spends PP_TotalScore (survivalMode false), inactive until
	// EnterShop activates it (and so runs its Awake).
	static WeaponsShop MenuShop(string player, Camera cam)
	{
		GameObject go = Obj("WeaponsShop_" + player, typeof(AudioSource), typeof(WeaponsShop));
		Transform t = go.transform;
		WeaponsShop shop = go.GetComponent<WeaponsShop>();
		shop.survivalMode = false;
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

	public static void Scene_NetworkTest()
	{
		MainCamera();
		Obj("CreateServerScene", typeof(CreateServerScene));
	}
}
