/*
 * Builds the GamePlay scene and the four character scenes in code. Each Scene_ method creates
 * objects with Obj, adds components, and stores the new transforms, colliders and text meshes in
 * the public fields of MainController, AManager, SimpleFollowCamera, PlayerUI, LevelStatus and
 * PlayerController. Screen parts go through Hud or Menu, which both call Placed and differ only in
 * the scale that moves menus from the HUD depth out to a distance of one. Objects meant to start
 * invisible pass through Hidden, which returns its argument so it can wrap a creation call.
 * Scene_GamePlay builds the whole camera hierarchy, calling PauseMenu, PlayerHud and
 * LevelStatusObject along the way, and tilts the camera only at the end.
 */
using System;
using UnityEngine;

// GamePlay (the manager, the camera with its HUD and pause menu, the level state machine) and the
// four character scenes it loads additively.
public static partial class Scenes
{
	// HUD and menu parts hang under the main camera at the depth the game uses for its sticks.
	const float HudDepth = 0.304062f;
	/// <summary>
	/// Layer number that PlayerCharacter gives to the character's root object.
	/// </summary>
	const int LayerPlayer = 12;

	/// <summary>
	/// Places a part at the HUD depth with no extra scale, so its local position is (x, y,
	/// 0.304062) and its uniform local scale is size.
	/// </summary>
	static GameObject Hud(string name, Transform parent, float x, float y, float size, params Type[] components)
	{
		return Placed(name, parent, x, y, size, 1f, components);
	}

	// Menus sit further off (scaled to look the same), well past the near clip plane their taps start from.
	static GameObject Menu(string name, Transform parent, float x, float y, float size, params Type[] components)
	{
		// The factor 1/HudDepth, about 3.2888, scales position and size alike, so a menu lands at
		// local z = 1 and looks the same as a Hud call with the same arguments. For example, y =
		// 0.09 becomes about 0.296 and size 0.03 about 0.0987.
		return Placed(name, parent, x, y, size, 1f / HudDepth, components);
	}

	/// <summary>
	/// Scaling the whole (x, y, HudDepth) vector keeps the point on the same ray from the parent
	/// camera's origin. The position and scale set here are local to parent.
	/// </summary>
	static GameObject Placed(string name, Transform parent, float x, float y, float size, float scale, Type[] components)
	{
		GameObject go = Obj(name, parent, components);
		go.transform.localPosition = new Vector3(x, y, HudDepth) * scale;
		go.transform.localScale = Vector3.one * size * scale;
		return go;
	}

	/// <summary>
	/// Buttons are boxes of size 0.03 at menu distance. The returned Collider is the BoxCollider
	/// added here; without that component GetComponent would give null.
	/// </summary>
	static Collider HudButton(string name, Transform parent, float x, float y)
	{
		return Menu(name, parent, x, y, 0.03f, typeof(BoxCollider), typeof(MeshRenderer)).GetComponent<Collider>();
	}

	/// <summary>
	/// Text stays at HUD depth with size 0.01. The TextMesh is returned so callers can set its text
	/// or pass its gameObject to Hidden.
	/// </summary>
	static TextMesh HudText(string name, Transform parent, float x, float y)
	{
		return Hud(name, parent, x, y, 0.01f, typeof(MeshRenderer), typeof(TextMesh)).GetComponent<TextMesh>();
	}

	/// <summary>
	/// Deactivates the object and all its children and returns the same object, so it can wrap a
	/// creation call inline.
	/// </summary>
	static GameObject Hidden(GameObject go)
	{
		go.SetActiveRecursively(false);
		return go;
	}

	public static void Scene_GamePlay()
	{
		// AManager and MainController are components of the same GameObject, so main and manager
		// below share one object.
		GameObject mc = Obj("MainController", typeof(AManager), typeof(MainController), typeof(AudioSource), typeof(VoiceManager));
		mc.tag = "MainController";
		MainController main = mc.GetComponent<MainController>();
		AManager manager = mc.GetComponent<AManager>();

		// Built unrotated so that the children's local rotations stay identity; tilted at the end.
		GameObject cam = Obj("MainCamera", typeof(Camera), typeof(AudioListener), typeof(AudioSource), typeof(SimpleFollowCamera));
		cam.tag = "MainCamera";
		Transform view = cam.transform;
		SimpleFollowCamera follow = cam.GetComponent<SimpleFollowCamera>();
		// PauseMenu later adds a second, disabled Camera as a child of this camera's transform.
		main.mainCamera = cam.GetComponent<Camera>();
		// Both radar points start at (-0.2, 0.1) at HUD depth. Only the alive one gets a
		// BoxCollider.
		follow.radarPointAlive = Hud("RadarPointAlive", view, -0.2f, 0.1f, 0.02f, typeof(MeshRenderer), typeof(BoxCollider)).transform;
		follow.radarPointDead = Hud("RadarPointDead", view, -0.2f, 0.1f, 0.02f, typeof(MeshRenderer)).transform;
		follow.screenEdgeColliders = new Collider[4];
		// All four edge boxes start at world z = -200, not under the camera. For i = 0 and 1 the
		// scale is (1, 4, 60), a wall long along z; for i = 2 and 3 it is (60, 4, 1), long along
		// x.
		for (int i = 0; i < 4; i++)
		{
			GameObject edge = Obj("ScreenEdge" + i, typeof(BoxCollider));
			edge.transform.position = new Vector3(0f, 0f, -200f);
			edge.transform.localScale = new Vector3(i < 2 ? 1f : 60f, 4f, i < 2 ? 60f : 1f);
			follow.screenEdgeColliders[i] = edge.GetComponent<Collider>();
		}

		// Single-player HUD: pads low left and right, weapon slots along the top, pause top right.
		GameObject single = Obj("SinglePlayer_UI", view);
		// Every single-player HUD part below is a child of this object, so the set can be toggled
		// together. The revive button is the exception and hangs straight from the camera.
		main.SinglePlayer_UI_Parent = single;
		// Pads and sticks share centres: the left stick sits on its 0.14 pad at (-0.19, -0.09),
		// and the right stick and the 0.08 attack stick sit on the right pad at (0.19, -0.09).
		// Only the left pad gets a BoxCollider.
		main.LeftControlPad = Hud("LeftControlPad", single.transform, -0.19f, -0.09f, 0.14f, typeof(BoxCollider), typeof(MeshRenderer)).transform;
		main.LeftStick = Hud("LeftStick", single.transform, -0.19f, -0.09f, 0.05f, typeof(MeshRenderer)).transform;
		main.RightControlPad = Hud("RightControlPad", single.transform, 0.19f, -0.09f, 0.14f, typeof(MeshRenderer)).transform;
		main.RightStick = Hud("RightStick", single.transform, 0.19f, -0.09f, 0.05f, typeof(MeshRenderer)).transform;
		main.AttackStick = Hud("AttackStick", single.transform, 0.19f, -0.09f, 0.08f, typeof(MeshRenderer)).transform;
		main.PauseButton = Hud("PauseButton", single.transform, 0.23f, 0.15f, 0.03f, typeof(MeshRenderer)).transform;
		main.ReviveButton = Hud("ReviveButton", view, 0f, -0.05f, 0.05f, typeof(MeshRenderer)).transform;
		// The shop is entered through the pause button's area, so its button shows over that one.
		main.ShopEnterButton = Hud("ShopEnterButton", single.transform, 0.23f, 0.15f, 0.03f, typeof(MeshRenderer));
		// The slots run from x = -0.1 in steps of 0.12, giving -0.1, 0.02 and 0.14, all at y =
		// 0.143.
		main.PlayerOneUI = PlayerHud("PlayerOneUI", single.transform, -0.1f, 0.12f, 0.143f);

		// Split-screen HUD: each player's pads and slots on their half.
		GameObject coop = Obj("COOP_UI", view);
		main.COOP_UI_Parent = coop;
		// Uses the same pad layout as the single-player set, but the pause and shop buttons move
		// to the top centre at x = 0.
		main.CO_LeftControlPad = Hud("CO_LeftControlPad", coop.transform, -0.19f, -0.09f, 0.14f, typeof(BoxCollider), typeof(MeshRenderer)).transform;
		main.CO_LeftStick = Hud("CO_LeftStick", coop.transform, -0.19f, -0.09f, 0.05f, typeof(MeshRenderer)).transform;
		main.CO_RightControlPad = Hud("CO_RightControlPad", coop.transform, 0.19f, -0.09f, 0.14f, typeof(MeshRenderer)).transform;
		main.CO_RightStick = Hud("CO_RightStick", coop.transform, 0.19f, -0.09f, 0.05f, typeof(MeshRenderer)).transform;
		main.CO_PauseButton = Hud("CO_PauseButton", coop.transform, 0f, 0.15f, 0.03f, typeof(MeshRenderer)).transform;
		main.CO_ShopEnterButton = Hud("CO_ShopEnterButton", coop.transform, 0f, 0.15f, 0.03f, typeof(MeshRenderer));
		// Player one's slots sit at -0.25, -0.185 and -0.12, and player two's at 0.12, 0.185 and
		// 0.25, a step of 0.065 on each half of the screen.
		main.CoOpPlayer1UI = PlayerHud("CoOpPlayer1UI", coop.transform, -0.25f, 0.065f, 0.143f);
		main.PlayerTwoUI = PlayerHud("PlayerTwoUI", coop.transform, 0.12f, 0.065f, 0.143f);
		// The revive banner is a root object, not under the camera, and it starts inactive.
		main.ReviveBanner = Hidden(Obj("ReviveBanner", typeof(MeshRenderer), typeof(TriangleTarget))).GetComponent<TriangleTarget>();

		// Score and multiplier, shown by MainController (not on the football field).
		manager.scoreParent = Obj("ScoreParent", view).transform;
		// HudText returns a TextMesh, so its gameObject goes through Hidden and the component is
		// fetched again for the field.
		manager.scoreText = Hidden(HudText("ScoreText", manager.scoreParent, -0.24f, 0.16f).gameObject).GetComponent<TextMesh>();
		// The five badges overlap at (-0.17, 0.16). AManager.ShowScoreMultiplier activates only
		// the one whose index matches the multiplier step, and none at step 0, so at most one
		// shows.
		manager.scoreMultiplier2X = Hidden(Hud("ScoreMultiplier2X", manager.scoreParent, -0.17f, 0.16f, 0.02f, typeof(MeshRenderer)));
		manager.scoreMultiplier4X = Hidden(Hud("ScoreMultiplier4X", manager.scoreParent, -0.17f, 0.16f, 0.02f, typeof(MeshRenderer)));
		manager.scoreMultiplier6X = Hidden(Hud("ScoreMultiplier6X", manager.scoreParent, -0.17f, 0.16f, 0.02f, typeof(MeshRenderer)));
		manager.scoreMultiplier8X = Hidden(Hud("ScoreMultiplier8X", manager.scoreParent, -0.17f, 0.16f, 0.02f, typeof(MeshRenderer)));
		manager.scoreMultiplier10X = Hidden(Hud("ScoreMultiplier10X", manager.scoreParent, -0.17f, 0.16f, 0.02f, typeof(MeshRenderer)));
		// The split-screen set mirrors the single-player one nearer the centre, with text at x =
		// -0.04 and badges at x = 0.03.
		manager.SplitScreenScoreParent = Obj("SplitScreenScoreParent", view).transform;
		manager.SplitScreenScoreText = Hidden(HudText("SplitScreenScoreText", manager.SplitScreenScoreParent, -0.04f, 0.16f).gameObject).GetComponent<TextMesh>();
		manager.SplitScreenScoreMultiplier2X = Hidden(Hud("SplitScreenScoreMultiplier2X", manager.SplitScreenScoreParent, 0.03f, 0.16f, 0.02f, typeof(MeshRenderer)));
		manager.SplitScreenScoreMultiplier4X = Hidden(Hud("SplitScreenScoreMultiplier4X", manager.SplitScreenScoreParent, 0.03f, 0.16f, 0.02f, typeof(MeshRenderer)));
		manager.SplitScreenScoreMultiplier6X = Hidden(Hud("SplitScreenScoreMultiplier6X", manager.SplitScreenScoreParent, 0.03f, 0.16f, 0.02f, typeof(MeshRenderer)));
		manager.SplitScreenScoreMultiplier8X = Hidden(Hud("SplitScreenScoreMultiplier8X", manager.SplitScreenScoreParent, 0.03f, 0.16f, 0.02f, typeof(MeshRenderer)));
		manager.SplitScreenScoreMultiplier10X = Hidden(Hud("SplitScreenScoreMultiplier10X", manager.SplitScreenScoreParent, 0.03f, 0.16f, 0.02f, typeof(MeshRenderer)));

		// Effect pools, one parent per AManager.PoolObjectType.
		GameObject pools = Obj("EffectPools");
		// GetNames lists names in value order, and PoolObjectType runs 0, 1, 2 with no gaps, so
		// index i equals the value that AManager.GetPoolObject casts to an array index.
		string[] poolNames = Enum.GetNames(typeof(AManager.PoolObjectType));
		manager.poolParents = new Transform[poolNames.Length];
		for (int i = 0; i < poolNames.Length; i++)
		{
			// Every pool except PowerUpBoost gets the objects Children builds with a count of 4,
			// all switched off; GetPoolObject switches one on when it hands it out.
			manager.poolParents[i] = Obj("Pool" + poolNames[i], pools.transform).transform;
			if (i != (int)AManager.PoolObjectType.PowerUpBoost)
				foreach (GameObject effect in Children(manager.poolParents[i], poolNames[i], 4))
					effect.active = false;
		}
		// The power-ups in the order they drop, the damage boost first.
		int[] powerUpOrder = {3, 4, 5, 0, 1, 2};
		// GetPoolObject walks a pool's children in sibling order and wraps, so after the sixth
		// boost comes the first again. Each boost's name ends with the PowerUpType name for its
		// number.
		foreach (int type in powerUpOrder)
		{
			GameObject boost = Obj("PowerUpBoost" + (PlayerUI.PowerUpType)type, manager.poolParents[(int)AManager.PoolObjectType.PowerUpBoost], typeof(MeshRenderer), typeof(PowerUp));
			boost.GetComponent<PowerUp>().powerUpType = (PlayerUI.PowerUpType)type;
			boost.active = false;
		}

		// The 3D aim cursor, whose clips the aim lock and the chain gun play.
		main.mouseCursor3D = Obj("MouseCursor3D", typeof(MeshRenderer), typeof(Animation)).transform;

		// The pause camera and menus go under view, inside the hierarchy that is rotated at the
		// end.
		PauseMenu(main, view);

		// LevelStatusObject builds a root object with its enemy pools, and its cameraMain is
		// pointed at this scene's follow camera.
		LevelStatus levelStatus = LevelStatusObject().GetComponent<LevelStatus>();
		levelStatus.cameraMain = follow;

		// HUD GUI parts: the level clock, the clovers, a resized texture, and the three debug areas.
		Obj("Timer", typeof(GUIText), typeof(Timer));
		Obj("UIClovers", typeof(UIClovers));
		// Only the GUITexture's pixel inset is set: x 10, y 20, width 100, height 50.
		Obj("GUITextureAutoResize", typeof(GUITexture), typeof(GUITextureAutoResize)).GetComponent<GUITexture>().pixelInset = new Rect(10f, 20f, 100f, 50f);
		// Makes one object per GUIDebugType value, each given its own type, so a new enum value
		// gets an area without more code here.
		foreach (DebugButtonArea.GUIDebugType type in Enum.GetValues(typeof(DebugButtonArea.GUIDebugType)))
			Add<DebugButtonArea>(Obj("DebugButtonArea" + type, typeof(GUITexture))).guiDebugType = type;

		// With a 55° pitch, view.forward is (0, -0.819, 0.574). For a distance of 10, the camera
		// lands at (0, 8.19, -5.74) looking at the world origin. The position has to come after
		// the rotation because it reads the rotated forward.
		view.rotation = Quaternion.Euler(55f, 0f, 0f);
		view.position = -view.forward * follow.distance;
	}

	/// <summary>
	/// Builds one player's weapon slots, overheat bars, health bar, lives text and power-up icons
	/// under a PlayerUI object. Slots sit at slotLeft, slotLeft + slotStep and slotLeft +
	/// 2·slotStep at height slotY; the health bar, lives text and icons hang 0.03 and 0.06 below
	/// them.
	/// </summary>
	static PlayerUI PlayerHud(string name, Transform parent, float slotLeft, float slotStep, float slotY)
	{
		GameObject go = Obj(name, parent, typeof(PlayerUI));
		PlayerUI ui = go.GetComponent<PlayerUI>();
		Transform t = go.transform;
		ui.WeaponSlotA = Hud("WeaponSlotA", t, slotLeft, slotY, 0.03f, typeof(MeshRenderer)).transform;
		ui.WeaponSlotB = Hud("WeaponSlotB", t, slotLeft + slotStep, slotY, 0.03f, typeof(MeshRenderer)).transform;
		ui.WeaponSlotC = Hud("WeaponSlotC", t, slotLeft + slotStep * 2f, slotY, 0.03f, typeof(MeshRenderer)).transform;
		// Each overheat bar is a child of its weapon slot, so it follows the slot. Its x scale
		// starts at 0, an empty bar.
		ui.OverheatSlotA = Obj("OverheatSlotA", ui.WeaponSlotA).transform;
		ui.OverheatSlotB = Obj("OverheatSlotB", ui.WeaponSlotB).transform;
		ui.OverheatSlotC = Obj("OverheatSlotC", ui.WeaponSlotC).transform;
		foreach (Transform bar in new Transform[] {ui.OverheatSlotA, ui.OverheatSlotB, ui.OverheatSlotC})
			bar.localScale = new Vector3(0f, 1f, 1f);
		// Hud's uniform 0.01 scale is replaced at once with (1, 0.01, 0.01), making the bar 100
		// times wider than it is tall.
		ui.HealthBar = Hud("HealthBar", t, slotLeft, slotY - 0.03f, 0.01f, typeof(MeshRenderer)).transform;
		ui.HealthBar.localScale = new Vector3(1f, 0.01f, 0.01f);
		ui.LivesGroup = Obj("LivesGroup", t);
		ui.LivesText = HudText("LivesText", ui.LivesGroup.transform, slotLeft - 0.03f, slotY - 0.03f);
		ui.CoOpGroup = Obj("CoOpGroup", t);
		// Adds one hidden icon per PowerUpType, all stacked at one point, with array index equal
		// to the name's position in GetNames.
		string[] powerUps = Enum.GetNames(typeof(PlayerUI.PowerUpType));
		ui.PowerUpIcons = new GameObject[powerUps.Length];
		for (int i = 0; i < powerUps.Length; i++)
			ui.PowerUpIcons[i] = Hidden(Hud("PowerUp" + powerUps[i], t, slotLeft, slotY - 0.06f, 0.02f, typeof(MeshRenderer)));
		// Creates a blank 256 × 128 texture per PlayerUI; nothing is drawn into it here.
		ui.GuiAtlas = new Texture2D(256, 128);
		return ui;
	}

	// The pause, options, confirm, stats and survival-end menus, seen by the pause camera, which
	// shares the main camera's view.
	static void PauseMenu(MainController main, Transform view)
	{
		// The pause camera is a child of view and starts disabled. Both backgrounds below sit at
		// menu distance and start hidden.
		GameObject pauseCam = Obj("PauseCamera", view, typeof(Camera));
		main.pauseCamera = pauseCam.GetComponent<Camera>();
		main.pauseCamera.enabled = false;
		main.pauseBackground = Hidden(Menu("PauseBackground", view, 0f, 0f, 0.3f, typeof(MeshRenderer)));
		main.loadingScreenBackground = Hidden(Menu("LoadingScreenBackground", view, 0f, 0f, 0.3f, typeof(MeshRenderer)));
		// PauseBob is the only part here that starts visible outside any group, sitting at x =
		// -0.15.
		main.pauseBob = Menu("PauseBob", view, -0.15f, 0f, 0.05f, typeof(MeshRenderer));

		// The four pause buttons form one column at x = 0, from y = 0.09 down in steps of 0.06;
		// after Menu's scaling they sit at about 0.296, 0.099, -0.099 and -0.296.
		GameObject pause = Obj("PauseMenuGroup", view);
		main.PauseMenuGroup = pause;
		main.resumeButton = HudButton("ResumeButton", pause.transform, 0f, 0.09f);
		main.restartButton = HudButton("RestartButton", pause.transform, 0f, 0.03f);
		main.optionsButton = HudButton("OptionsButton", pause.transform, 0f, -0.03f);
		main.quitButton = HudButton("QuitButton", pause.transform, 0f, -0.09f);

		// Options use two columns at x = ±0.08 with the same rows. The group is hidden only after
		// its buttons exist, so the buttons start inactive too.
		GameObject options = Obj("OptionsMenuGroup", view);
		main.OptionsMenuGroup = options;
		main.musicButton = HudButton("MusicButton", options.transform, -0.08f, 0.09f);
		main.sfxButton = HudButton("SfxButton", options.transform, -0.08f, 0.03f);
		main.vfxButton = HudButton("VfxButton", options.transform, -0.08f, -0.03f);
		main.autoAimButton = HudButton("AutoAimButton", options.transform, -0.08f, -0.09f);
		main.showPadsButton = HudButton("ShowPadsButton", options.transform, 0.08f, 0.09f);
		main.movingPadsButton = HudButton("MovingPadsButton", options.transform, 0.08f, 0.03f);
		main.fixedPadsButton = HudButton("FixedPadsButton", options.transform, 0.08f, -0.03f);
		main.optionsBackButton = HudButton("OptionsBackButton", options.transform, 0.08f, -0.09f);
		Hidden(options);

		// The confirm, stats and survival-end groups are left active here. Their Yes/No and
		// Retry/Quit buttons mirror each other at x = ±0.06.
		GameObject confirm = Obj("ConfirmGroup", view);
		main.textMeshConfirmMessage = HudText("ConfirmMessage", confirm.transform, 0f, 0.06f);
		main.buttonYesConfirm = HudButton("YesConfirmButton", confirm.transform, -0.06f, -0.04f);
		main.buttonNoConfirm = HudButton("NoConfirmButton", confirm.transform, 0.06f, -0.04f);

		GameObject stats = Obj("StatsGroup", view);
		main.statsTextLeft = HudText("StatsTextLeft", stats.transform, -0.12f, 0.06f);
		main.statsTextMiddle = HudText("StatsTextMiddle", stats.transform, 0f, 0.06f);
		main.statsTextRight = HudText("StatsTextRight", stats.transform, 0.12f, 0.06f);
		// The stats images use menu distance, while the three stats texts stay at HUD depth.
		main.statsLevelClearTexture = Menu("StatsLevelClear", stats.transform, 0f, 0.12f, 0.05f, typeof(MeshRenderer));
		main.statsExtraLife1Texture = Menu("StatsExtraLife1", stats.transform, -0.03f, -0.1f, 0.02f, typeof(MeshRenderer));
		main.statsExtraLife2Texture = Menu("StatsExtraLife2", stats.transform, 0.03f, -0.1f, 0.02f, typeof(MeshRenderer));

		GameObject survivalEnd = Obj("SurvivalEndGroup", view);
		main.statsSurvivalEndText = HudText("StatsSurvivalEndText", survivalEnd.transform, 0f, 0.08f);
		main.buttonSurvivalRetry = HudButton("SurvivalRetryButton", survivalEnd.transform, -0.06f, -0.1f);
		main.buttonSurvivalQuit = HudButton("SurvivalQuitButton", survivalEnd.transform, 0.06f, -0.1f);

		// The server-closed button and disconnection message hang straight from view and start
		// hidden. The collider is fetched again because Hidden takes and returns a GameObject.
		main.buttonOkUnderstoodServerClosed = Hidden(HudButton("OkUnderstoodButton", view, 0f, -0.1f).gameObject).GetComponent<Collider>();
		main.textDisconnectionMessage = Hidden(HudText("DisconnectionMessage", view, 0f, 0.05f).gameObject).GetComponent<TextMesh>();

		// Survival shop prefabs (inactive); the clone is placed on the camera, so its parts lie in
		// front of the pause camera as they do in front of the map's camera.
		main.weaponsShopPrefab_1P = WeaponsShopObject("1P", main.pauseCamera, true);
		main.weaponsShopPrefab_2P = WeaponsShopObject("2P", main.pauseCamera, true);
		main.weaponsShopPosition_1P = Obj("WeaponsShopPosition_1P", view).transform;
		main.weaponsShopPosition_2P = Obj("WeaponsShopPosition_2P", view).transform;
	}

	/// <summary>
	/// The character scenes differ only in the name, which prefixes the player, triangle target and
	/// projectile-root names.
	/// </summary>
	public static void Scene_Player_Bob() { PlayerCharacter("Bob"); }
	public static void Scene_Player_John() { PlayerCharacter("John"); }
	public static void Scene_Player_Scotish() { PlayerCharacter("Scotish"); }
	public static void Scene_Player_Santa() { PlayerCharacter("Santa"); }

	// The character with its weapon models and emitters; its projectile pools live in a root of
	// their own, so that a projectile in flight does not move with the player.
	static void PlayerCharacter(string name)
	{
		// The root carries the controller and animation. The mesh, audio sources, muzzle flashes,
		// glow and weapon models are its children, while the triangle target is a separate root
		// object.
		GameObject player = Obj("Player_" + name, typeof(CharacterController), typeof(Animation), typeof(PlayerController));
		player.layer = LayerPlayer;
		PlayerController pc = player.GetComponent<PlayerController>();
		Transform t = player.transform;

		pc.playerMesh = Obj("BS_Spine", t, typeof(MeshRenderer));
		pc.audioSourceOne = Obj("AudioSourceOne", t, typeof(AudioSource)).GetComponent<AudioSource>();
		pc.audioSourceLoop = Obj("AudioSourceLoop", t, typeof(AudioSource)).GetComponent<AudioSource>();
		pc.triangleTarget = Obj("TriangleTarget_" + name, typeof(MeshRenderer), typeof(Animation), typeof(TriangleTarget)).GetComponent<TriangleTarget>();
		pc.muzzleFlash = Obj("MuzzleFlash", t, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
		pc.muzzleFlashL = Obj("MuzzleFlashL", t, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
		pc.glowCircle = Obj("GlowCircle", t, typeof(MeshRenderer)).GetComponent<MeshRenderer>();

		// Adds twelve empty weapon children; the flame thrower and the Uzi each come in two parts.
		pc.W_BaseballBat = Obj("W_BaseballBat", t);
		pc.W_Bow = Obj("W_Bow", t);
		pc.W_ChainGun = Obj("W_ChainGun", t);
		pc.W_ChainSaw = Obj("W_ChainSaw", t);
		pc.W_FlameThrower = Obj("W_FlameThrower", t);
		pc.W_FlameThrowerBack = Obj("W_FlameThrowerBack", t);
		pc.W_GrenadeLauncher = Obj("W_GrenadeLauncher", t);
		pc.W_MachineGun = Obj("W_MachineGun", t);
		pc.W_RocketLauncher = Obj("W_RocketLauncher", t);
		pc.W_Shotgun = Obj("W_Shotgun", t);
		pc.W_UziR = Obj("W_UziR", t);
		pc.W_UziL = Obj("W_UziL", t);

		// Gun takes damage, shots per second and spread. The chain gun, for example, does 15 per
		// bullet at 20 shots per second with spread 0.05, while both machine-gun levels have no
		// spread.
		pc.particleMachineGunEmitterL1 = Gun("MachineGunL1", t, 10f, 15f, 0f);
		pc.particleMachineGunEmitterL2 = Gun("MachineGunL2", t, 12f, 40f, 0f);
		pc.particleChainGunEmitter = Gun("ChainGun", t, 15f, 20f, 0.05f);
		pc.particleUziEmitter = Gun("Uzi", t, 10f, 15f, 0.05f);
		pc.particleShotGunEmitterL1 = Gun("ShotGunL1", t, 12f, 15f, 0.2f);
		pc.particleShotGunEmitterL2 = Gun("ShotGunL2", t, 15f, 15f, 0.2f);
		// The flame thrower levels differ only in damage: 4, 6 and 8.
		pc.particleFlameThrowerEmitterL1 = Flamer("FlameThrowerL1", t, 4f);
		pc.particleFlameThrowerEmitterL2 = Flamer("FlameThrowerL2", t, 6f);
		pc.particleFlameThrowerEmitterL3 = Flamer("FlameThrowerL3", t, 8f);
		pc.particleFallingBullet = Obj("FallingBullet", t, typeof(ParticleEmitter)).GetComponent<ParticleEmitter>();
		pc.particleFallingBullet.emit = false;

		// This root is not a child of the character and is named per character, so each loaded
		// character scene gets its own.
		Transform projectiles = Obj("Projectiles_" + name).transform;
		// Damage per pool: rockets 150, 175 and 200 by level; arrows 175 and 200; grenades and
		// both bomb levels 175; molotovs 15.
		pc.rocketPoolParentL1 = ProjectilePool("RocketsL1", projectiles, typeof(BulletReact), 150f);
		pc.rocketPoolParentL2 = ProjectilePool("RocketsL2", projectiles, typeof(BulletReact), 175f);
		pc.rocketPoolParentL3 = ProjectilePool("RocketsL3", projectiles, typeof(BulletReact), 200f);
		pc.arrowsPoolParentL1 = ProjectilePool("ArrowsL1", projectiles, typeof(ArrowReact), 175f);
		pc.arrowsPoolParentL2 = ProjectilePool("ArrowsL2", projectiles, typeof(ArrowReact), 200f);
		pc.grenadePoolParent = ProjectilePool("Grenades", projectiles, typeof(GrenadeReact), 175f);
		pc.bombPoolParentL1 = ProjectilePool("BombsL1", projectiles, typeof(GrenadeReact), 175f);
		pc.bombPoolParentL2 = ProjectilePool("BombsL2", projectiles, typeof(GrenadeReact), 175f);
		pc.molotovPoolParent = ProjectilePool("Molotovs", projectiles, typeof(GrenadeReact), 15f);
		// Runs after ProjectilePool, so every molotov child already has its GrenadeReact. A
		// burnTime of 3 is set only for this pool, not for the other GrenadeReact pools.
		for (int i = 0; i < pc.molotovPoolParent.childCount; i++)
			pc.molotovPoolParent.GetChild(i).GetComponent<GrenadeReact>().burnTime = 3f;
	}

	// Emitters sit ahead of the character's collider, facing where it faces, and start off.
	static ParticleEmitter Gun(string name, Transform player, float damage, float rate, float spread)
	{
		// Both Gun and Flamer place the emitter at local (0.3, 0.45, 1): right of, above and ahead
		// of the character's origin.
		GameObject go = Obj(name, player, typeof(ParticleEmitter), typeof(BulletParticle));
		go.transform.localPosition = new Vector3(0.3f, 0.45f, 1f);
		ParticleEmitter emitter = go.GetComponent<ParticleEmitter>();
		emitter.emit = false;
		// Equal minimum and maximum fix the emission at 8, with emit off until turned on.
		emitter.minEmission = emitter.maxEmission = 8f;
		BulletParticle bullets = go.GetComponent<BulletParticle>();
		bullets.hitPoints = damage;
		bullets.shotsPerSecond = rate;
		bullets.spread = spread;
		return emitter;
	}

	static ParticleEmitter Flamer(string name, Transform player, float damage)
	{
		GameObject go = Obj(name, player, typeof(ParticleEmitter), typeof(FireParticle));
		go.transform.localPosition = new Vector3(0.3f, 0.45f, 1f);
		go.GetComponent<FireParticle>().hitPoints = damage;
		go.GetComponent<ParticleEmitter>().emit = false;
		return go.GetComponent<ParticleEmitter>();
	}

	/// <summary>
	/// Each child gets a Rigidbody, a SphereCollider and the react component, sits at world (0,
	/// -50, 0) and is scaled to 0.3. Gravity is on only for GrenadeReact pools, so grenades, bombs
	/// and molotovs fall while rockets and arrows do not.
	/// </summary>
	static Transform ProjectilePool(string name, Transform parent, Type react, float damage)
	{
		Transform pool = Obj(name, parent).transform;
		foreach (GameObject p in Children(pool, name, 4, typeof(Rigidbody), typeof(SphereCollider), react))
		{
			p.transform.position = new Vector3(0f, -50f, 0f);
			p.transform.localScale = Vector3.one * 0.3f;
			p.GetComponent<Rigidbody>().useGravity = react == typeof(GrenadeReact);
			// Every react type passed in needs a public field named explosionDamage of type float.
			// If the field is missing, GetField returns null and SetValue throws a
			// NullReferenceException; if the field has another type, SetValue throws an
			// ArgumentException.
			react.GetField("explosionDamage").SetValue(p.GetComponent(react), damage);
		}
		return pool;
	}
}
