/*
 * Builds menu scenes from plain GameObjects and wires them into the menu component's public
 * fields, mostly by name through reflection in MenuSet. Every tap target gets a box collider and
 * the next cell of a grid in front of the main camera, counted by the shared menuCell, which each
 * scene resets before placing anything. Groups the menu shows later are built active, stored in
 * their fields, then deactivated at the end of the scene.
 */
using System;
using UnityEngine;

// The main menu scene, and the menu parts the level map shares with it.
// Tap targets the code indexes get their own cells below the rows the Filler fills from the top.
public static partial class Scenes
{
	/// <summary>
	/// The next free grid cell; Scene_MainMenu and Scene_LevelSelectMenu reset it to 0, and
	/// WeaponsShopObject moves it to 48, the start of the fourth row.
	/// </summary>
	static int menuCell;

	// The next cell of a 16 x 7 grid at z = 10, in front of a camera at the origin looking along +z.
	static void MenuPlace(Transform t)
	{
		// Sixteen cells per row, 1 apart in x and 0.9 apart in y: cell 0 is (-7.5, 0.6, 10) and
		// cell 17 is (-6.5, -0.3, 10). The world position is set directly, so where the parent
		// sits doesn't move it.
		t.position = new Vector3(-7.5f + menuCell % 16, 0.6f - 0.9f * (menuCell / 16), 10f);
		t.localScale = Vector3.one * 0.6f;
		menuCell++;
	}

	static Collider MenuTarget(string name, Transform parent, params Type[] parts)
	{
		GameObject go = Obj(name, parent, parts);
		// The collider is added after the other parts, and its grid cell is what lets a tap reach
		// it.
		Add<BoxCollider>(go);
		MenuPlace(go.transform);
		return go.collider;
	}

	// Buttons whose child 0 is their picture: the menus play "appear" and "clicked" on it.
	static void MenuButtons(MonoBehaviour menu, Transform parent, params string[] names)
	{
		foreach (string name in names)
		{
			Collider c = MenuTarget(name, parent);
			// Made right after the collider, so it is the target's first child.
			Obj(name + "Picture", c.transform, typeof(MeshRenderer), typeof(Animation));
			MenuSet(menu, name, c);
		}
	}

	static void MenuTargets(MonoBehaviour menu, Transform parent, params string[] names)
	{
		foreach (string name in names)
			MenuSet(menu, name, MenuTarget(name, parent));
	}

	static Transform MenuGroup(MonoBehaviour menu, string name, Transform parent)
	{
		GameObject go = Obj(name, parent);
		MenuSet(menu, name, go);
		return go.transform;
	}

	static TextMesh MenuText(string name, Transform parent)
	{
		return Add<TextMesh>(Obj(name, parent, typeof(MeshRenderer)));
	}

	static void MenuSet(object target, string field, object value)
	{
		// The field must be public and carry exactly this name, or GetField returns null and the
		// call throws; the value must also fit the field's type.
		target.GetType().GetField(field).SetValue(target, value);
	}

	// The loading screen, its text and the five tips (a TextMesh on the fifth), on layer 25: the
	// only layer the menu camera shows while loading.
	static void MenuLoadingScreen(MonoBehaviour menu)
	{
		GameObject screen = Obj("loadingScreen", typeof(MeshRenderer));
		// At z = 20 it lies behind the z = 10 grid of tap targets.
		screen.transform.position = new Vector3(0f, 0f, 20f);
		TextMesh text = MenuText("LoadingText", null);
		Transform[] tips = new Transform[5];
		for (int i = 0; i < 5; i++)
			tips[i] = Obj("tips" + i, typeof(MeshRenderer)).transform;
		// Only the fifth tip gets a TextMesh, on top of its MeshRenderer.
		Add<TextMesh>(tips[4].gameObject);
		// Layer 25 goes on the screen, its text and all five tips.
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
		// The whole save menu sits under this group, which each menu scene deactivates at its end.
		Transform group = Obj("saveGameMenuGroup").transform;
		MenuSet(menu, "saveGameMenuGroup", group);
		// Each menu passes its own field names: blackField gets a Transform and emptyStoryField a
		// GameObject.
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
		// Five entries each, and slot i's rectangle, header, text, thumb, empty marker and
		// overwrite group share index i.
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
			// Yes and No sit inside slot i's overwrite group, so deactivating the group hides
			// both.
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
		// This scene's tap targets take cells 0 to 57, and the last 18 of them come from the save
		// menu.
		menuCell = 0;
		GameObject cam = MainCamera();
		GameObject go = Obj("MainMenu", typeof(AudioSource), typeof(NetworkView), typeof(MainMenu), typeof(LanBroadcastService));
		MainMenu menu = go.GetComponent<MainMenu>();
		menu.mainMenuCamera = cam.camera;
		menu.lanBroadcastService = go.GetComponent<LanBroadcastService>();
		Transform parent = MenuGroup(menu, "MainMenuParent", null);
		// MainMenuParent holds MainMenuGroup, which holds the buttons group; each group is also
		// stored in the field of its name.
		MenuButtons(menu, MenuGroup(menu, "MainMenuButtonsGroup", MenuGroup(menu, "MainMenuGroup", parent)),
			"buttonSinglePlayer", "buttonMultiPlayer", "buttonOptions", "buttonCrystal", "buttonLeaderboards");
		MenuButtons(menu, MenuGroup(menu, "MainMenuNewLoadGameGroup", parent), "buttonNewGame", "buttonLoadGame", "buttonJoinGame", "buttonOnline");
		MenuButtons(menu, MenuGroup(menu, "MainMenuMultiplayerModeGroup", parent), "buttonSameDevice", "buttonLocalWiFi");
		MenuGroup(menu, "MainMenuBlackBackground", parent);
		// These two buttons have no group, so they are hidden one by one at the end.
		MenuButtons(menu, null, "buttonManualConnect", "buttonConnectToIpAddress");
		MenuButtons(menu, MenuGroup(menu, "OptionsMenuGroup", null), "boundsMusic", "boundsSfx", "boundsShowPads", "boundsTellFriend", "boundsCredits", "boundsOptionsBack");
		MenuTargets(menu, MenuGroup(menu, "ArcadeMercenarySelectGroup", null), "boundsArcade", "boundsMercenary", "ArcadeMercenarySurvivalButton", "ArcadeMercenaryBackButton");
		MenuTargets(menu, MenuGroup(menu, "SurvivalModeSelectGroup", null), "SurvivalButtonClassic", "SurvivalButtonWave");
		MenuTargets(menu, MenuGroup(menu, "GameInProgressButtonsGroup", null), "GameInProgressYes", "GameInProgressNo");
		Transform characters = MenuGroup(menu, "CharacterSelectMenuGroup", MenuGroup(menu, "CharacterSelectGroup", null));
		MenuTargets(menu, characters, "characterBob", "characterMiniGore", "characterScottish", "characterSanta", "characterSelectBackButton");
		foreach (string name in new string[] { "CharacterTextBob", "CharacterTextJohn", "CharacterTextScottish", "CharacterTextSanta" })
			MenuSet(menu, name, MenuText(name, characters));
		Transform difficulty = MenuGroup(menu, "DifficultySelectMenuGroup", null);
		MenuTargets(menu, difficulty, "boundsEasy", "boundsHard");
		MenuButtons(menu, difficulty, "boundsDiffBack");
		menu.JohnGoreLockedImage = MenuTarget("JohnGoreLockedImage", null).gameObject;
		menu.CharacterTextJohnLocked = MenuText("CharacterTextJohnLocked", null);
		// Its newline prints as " / " in the text output.
		menu.CharacterTextJohnLocked.text = "Locked\nFinish the story";
		menu.SelectPlayerOneTwoText = MenuText("SelectPlayerOneTwoText", null);
		MenuButtons(menu, null, "buttonShowServerInfo");
		// The TextMesh goes on child 0, the picture MenuButtons made, which already has a
		// MeshRenderer.
		Add<TextMesh>(menu.buttonShowServerInfo.transform.GetChild(0).gameObject);
		menu.textMeshAboutWifi = MenuText("textMeshAboutWifi", Obj("AboutWifiPanel").transform);
		menu.serverFullGroup = Obj("serverFullGroup");
		MenuText("Text Server Full", menu.serverFullGroup.transform);
		Transform hosts = Obj("HostsList").transform;
		menu.hostsListButtonColliders = new Collider[3];
		for (int i = 0; i < 3; i++)
		{
			// Each host slot gets a header text, a stats text and a thumbnail under its collider.
			Collider slot = menu.hostsListButtonColliders[i] = MenuTarget("hostsListButtonColliders" + i, hosts);
			MenuText("TextHeader", slot.transform);
			MenuText("TextStats", slot.transform);
			Obj("Slot_Short_Thumb", slot.transform, typeof(MeshRenderer));
		}
		MenuLoadingScreen(menu);
		menu.LoadingText.text = "Loading...";
		MenuSaveMenu(menu, "saveGameOverwriteGroupBlack", "emptySlotStory");
		// Hidden at start: every menu but the main buttons (the menu shows each when it is wanted).
		foreach (string name in new string[] { "MainMenuBlackBackground", "MainMenuNewLoadGameGroup", "MainMenuMultiplayerModeGroup",
			"OptionsMenuGroup", "ArcadeMercenarySelectGroup", "SurvivalModeSelectGroup", "GameInProgressButtonsGroup", "CharacterSelectGroup",
			"DifficultySelectMenuGroup", "loadingScreen" })
			((GameObject)menu.GetType().GetField(name).GetValue(menu)).SetActiveRecursively(false);
		// These sit outside the hidden groups, so they are hidden one by one; textMeshAboutWifi's
		// parent is the AboutWifiPanel, so the whole panel goes.
		foreach (Component c in new Component[] { menu.buttonManualConnect, menu.buttonConnectToIpAddress, menu.JohnGoreLockedImage.transform,
			menu.CharacterTextJohnLocked, menu.SelectPlayerOneTwoText, menu.buttonShowServerInfo, menu.textMeshAboutWifi.transform.parent,
			menu.serverFullGroup.transform, hosts, menu.LoadingText, menu.saveGameMenuGroup })
			c.gameObject.SetActiveRecursively(false);
		foreach (Transform t in menu.tips)
			t.gameObject.SetActiveRecursively(false);
		foreach (string name in new string[] { "BubbleArcadeInfo", "BubbleMercenaryInfo", "BGCredits", "CreditsMenu1Group", "CreditsMenu2Group", "CreditsMenu3Group" })
			MenuGroup(menu, name, null).gameObject.active = false;
	}
}
