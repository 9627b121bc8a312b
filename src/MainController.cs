/*
 * Runs the gameplay scene's controls, menus and level-end flow. Awake reads saved settings through
 * EPP (split screen, survival, level, pad and sound options), builds the on-screen hit rectangles
 * and picks which UI layout to keep. Start then loads or network-spawns the characters, and
 * InitPlayer wires each arriving PlayerController to its UI, the camera and the spawn coroutine.
 * Once players are loaded, Update sends each frame to one input handler chosen by device and mode;
 * that handler turns touches, keys or joystick axes into movement, aiming, firing, weapon
 * switching and revives. While paused, every handler defers to UpdatePauseMenu, a state machine
 * over PauseMenuState that also drives the level-end stats screens filled in by the win
 * coroutines.
 */
#region Using Statements
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

#endregion

public class MainController : MonoBehaviour
{
	#region Constants
	/// <summary>
	/// Used only by UpdateSinglePlayerIPad, always squared (5 * 5 = 25) and compared with the
	/// squared pixel distance between a touch and the stick centre.
	/// </summary>
	private const float stickCenterToleranceInPixels = 5f;
	#endregion
	
	#region Type Definitions
	/// <summary>
	/// Picks the input handler per player. Outside the editor Awake forces both players to iPhone,
	/// and Update reads the Keys and XBox values only in split screen.
	/// </summary>
	public enum InputDevice
	{
		iPhone = 0,
		XBox = 1,
		Keys = 2
	}
	
	/// <summary>
	/// State read by the switch in UpdatePauseMenu, which decides what a hit on each pause-screen
	/// collider does. The win coroutines set the two stats states, ShowNetworkDisconnectionMenu
	/// sets OtherPlayerDisconnected, and the restart and quit buttons or ClientRequestsLevelRestart
	/// set the confirm states. In WaitingForServerConfirmationToRestart every hit is ignored until
	/// a network call changes the state.
	/// </summary>
	public enum PauseMenuState
	{
		PauseMenu = 0,
		OptionsMenu = 1,
		StoryStatsMenu = 2,
		OtherPlayerDisconnected = 3,
		SurvivalStatsMenu = 4,
		ConfirmRestartLevel = 5,
		ConfirmQuit = 6,
		ConfirmClientRequestToRestartLevel = 7,
		WaitingForServerConfirmationToRestart = 8,
	}
	#endregion
	
	#region Members

	#region Options controlled
	/// <summary>
	/// Passed to levelStatus.LoadEnvironmentLevel from InitPlayer; currentLevel, read from prefs,
	/// is not what gets passed there.
	/// </summary>
	public int DebugLevelToLoad = 1;
	public int DebugCharacterToLoad = 0; // 0 - Bob, 1 - John, 2 - Scotish
	/// <summary>
	/// These three values are only fallbacks: LoadPlayerPrefs uses them when the saved weapon keys
	/// are missing.
	/// </summary>
	public int DebugWeaponA = 1;  //0 - none, (1 - 9) Tier 1 weapons  pistol
	public int DebugWeaponB = 4;  //0 - none, (10 - 18) Tier 2 weapons Lazer
	public int DebugWeaponC = 7;  //0 - none, (19 - 27) Tier 3 weapons
	/// <summary>
	/// Default for the PPS_Survival_Mode key in Awake; only the value 1 turns survival on.
	/// </summary>
	public int DebugSurvivalMode = 0; // 0 - Story, 1 - Survival
	/// <summary>
	/// Default for the PP_Split_Screen key in Awake; only the value 1 turns split screen on.
	/// </summary>
	public int DebugSplitScreenMode = 0; // 0 - normal, 1 - Split screen
	/// <summary>
	/// Added to the score at the start of the WinLevel bonus step, before the level score is read
	/// for display.
	/// </summary>
	public int levelEndScorePoints = 300;
	/// <summary>
	/// Each of these four values is both the cap of one bonus in WinLevel and part of the divisor
	/// in percentStats. With the default of 100 each, the divisor is 400.
	/// </summary>
	public float statsPowerUpsBonusPoints = 100;
	public float statsFullHealthBonusPoints = 100;
	public float statsTimeBonusPoints = 100;
	public float statsDamageBonusPoints = 100;
	public float statsRankBonusPoints = 100;
	/// <summary>
	/// Rank thresholds on percentStats: above 0.9 gives rank A and two extra lives, above 0.7 gives
	/// rank B and one extra life, anything else gives C.
	/// </summary>
	public float statsRankAPercent = 0.9f;
	public float statsRankBPercent = 0.7f;
	/// <summary>
	/// Number of local survival high-score slots that WinLevelSurvival reads, writes and prints.
	/// </summary>
	public int maxLeaderBoardEntryCount = 5;
	public float reviveButtonMinScale = 0.08f;
	#endregion
	
	#region Private So controls
	/// <summary>
	/// SmoothDamp velocity state kept between frames. The moving-pad follow and the controller
	/// stick smoothing share it, so both write the same two fields.
	/// </summary>
	private Vector3 velocityLeft = Vector3.zero;
	private Vector3 velocityRight = Vector3.zero;
	
	// touch pads
	private int padRadiusInPixels = 64;
	/// <summary>
	/// Radius of the rear touch circles. InitControlPadRadius replaces it with half the secondary
	/// touch surface height.
	/// </summary>
	private int secondaryPadRadiusInPixels = 180;
	/// <summary>
	/// World-space distance matching padRadiusInPixels, measured in InitUIControlsBounds. A pixel
	/// offset maps to a knob offset as offset / padRadiusInPixels * this value.
	/// </summary>
	private float padRadiusInWorldSpace = 0.0701407f;
	
	// shoot stick mode
	private bool shootStickMode = true;
	/// <summary>
	/// Finger ids that started firing without owning a stick. -1 means no such finger; releasing
	/// the matching finger stops that player's fire.
	/// </summary>
	private int attackButton_P1_TouchId = -1;
	private int attackButton_P2_TouchId = -1;
	/// <summary>
	/// Current pause-screen state; only UpdatePauseMenu reads it.
	/// </summary>
	private MainController.PauseMenuState currentPMenuState;
	
	// gui stuff
	private bool GUIPauseButtonActive = true;
	#endregion
	
	#region About level loading
	/// <summary>
	/// Loaded from PP_CurrentLevel in Awake. Level 8 turns footballField on; level 7 gets the
	/// end-of-story achievements and loads StoryEnd; level 1 posts the Bootcamp achievement.
	/// </summary>
	private int currentLevel = 1;
	#endregion
	
	#region Touch and Mouse Variables

	//Touch handling
	private int leftStickTouchId = -1;
	/// <summary>
	/// Finger id that currently owns each stick, or -1 when none. A new touch can claim a stick
	/// only while its id is -1.
	/// </summary>
	private int rightStickTouchId = -1;
	/// <summary>
	/// Scratch vectors shared by every input handler: the offset from a stick centre, or raw axis
	/// input. The handlers normalise them only when longer than 1, so small offsets keep their
	/// size.
	/// </summary>
	private Vector2 lDiff = Vector2.zero;
	private Vector2 rDiff = Vector2.zero;
	
	/// <summary>
	/// Movement set from the rear touch surface. While it is zero, the directional keys read into
	/// directionalKeysVector drive movement instead.
	/// </summary>
	private Vector2 leftStickVector = Vector2.zero;
	private Vector2 directionalKeysVector = Vector2.zero;
	
	//Mouse variables
	public InputDevice inputDeviceP1 = InputDevice.iPhone;
	/// <summary>
	/// Device for player two; it matters only in split screen, where XBox routes to
	/// UpdateSplitScreenXboxPlayerTwo.
	/// </summary>
	public InputDevice inputDeviceP2 = InputDevice.iPhone;
	public GUITexture mouseCursor;
	/// <summary>
	/// Target of the locked and open animations that UpdateSinglePlayerKeys plays when firing
	/// starts and stops.
	/// </summary>
	public Transform mouseCursor3D;
	public Transform mouseCursor3DBase;
	public Transform mouseCursor3DCross;
	#endregion
	
	#region iPhone variables
	
	//Left and right stick center in screen coordinates
	public Transform LeftStick;       //Object transform
	/// <summary>
	/// In each pair the Stick is the movable knob and the ControlPad is its base. The knob stays
	/// within padRadiusInWorldSpace of its rest position, and in split screen InitUIControlsBounds
	/// swaps in the CO_ versions.
	/// </summary>
	public Transform RightStick;      //Object transform
	public Transform LeftControlPad;  //Object transform
	public Transform RightControlPad; //Object transform
	public Transform AttackStick;     //Object transform
	
	/// <summary>
	/// Its authored x scale becomes reviveButtonMaxScale. Each revive press shrinks it and it grows
	/// back afterwards.
	/// </summary>
	public Transform ReviveButton; //object transform
	public Transform PauseButton; //object transform
	
	/// <summary>
	/// Shown only after ShopSetAvailable. InitUIControlsBounds and HideWeaponsShop hide it.
	/// </summary>
	public GameObject ShopEnterButton;
	#endregion
	
	#region Co-Op Mode
	
	//Co-op mode
	public GameObject COOP_UI_Parent;
	/// <summary>
	/// InitUIControlsBounds destroys one of these two parents: the co-op one in single player, the
	/// single-player one in split screen.
	/// </summary>
	public GameObject SinglePlayer_UI_Parent;
	/// <summary>
	/// Set by QuitLevelFromPauseMenu before disconnecting, so OnDisconnectedFromServer does not
	/// show the server-shut-down menu on a quit the player chose.
	/// </summary>
	private bool clientRequestedDisconnection = false;
	/// <summary>
	/// InstantiateNetworkPlayers picks one of these by character index; any index it does not list
	/// falls back to the index 0 prefab.
	/// </summary>
	public Transform NetPlayerPrefabBob;
	public Transform NetPlayerPrefabJohn;
	public Transform NetPlayerPrefabScottish;
	public Transform NetPlayerPrefabSanta;
	
	/// <summary>
	/// Pointed at the crawling player by playerControllerStartedCrawling and hidden again when a
	/// revive succeeds.
	/// </summary>
	public TriangleTarget ReviveBanner;
	/// <summary>
	/// Text of the yes/no dialog and of the waiting and denied messages.
	/// </summary>
	public TextMesh textMeshConfirmMessage;

	// REGION - Player one network
	public PlayerUI PlayerOneUI;
	
	// Controllers
	public PlayerUI CoOpPlayer1UI;
	/// <summary>
	/// In split screen CoOpPlayer1UI replaces PlayerOneUI, and PlayerTwoUI drives player two.
	/// Weapon-slot rects are computed from both.
	/// </summary>
	public PlayerUI PlayerTwoUI;
	
	//Left and right stick center in screen coordinates
	public Transform CO_LeftStick;       //Object transform
	/// <summary>
	/// Split-screen stick and pause transforms that InitUIControlsBounds copies over the
	/// single-player fields.
	/// </summary>
	public Transform CO_RightStick;      //Object transform
	public Transform CO_LeftControlPad;  //Object transform
	public Transform CO_RightControlPad; //Object transform
	
	public Transform CO_PauseButton; //object transform
	public GameObject CO_ShopEnterButton;
	#endregion
	
	#region Pause Menu
	//Pause menu
	public GameObject PauseMenuGroup;
	/// <summary>
	/// Shown when Options is chosen from the pause menu and hidden again by the Back button or
	/// resume.
	/// </summary>
	public GameObject OptionsMenuGroup;
	
	/// <summary>
	/// Renders the pause, stats, loading and achievement overlays. It is also the camera InputGUI
	/// casts menu rays through.
	/// </summary>
	public Camera pauseCamera;
	/// <summary>
	/// Falls back to Camera.main in Awake. Every stick placement and hit rect converts between
	/// screen and world through it.
	/// </summary>
	public Camera mainCamera;
	public GameObject pauseBackground;
	public Collider buttonSensitivitySlider;
	public Collider resumeButton;
	public Collider restartButton;
	public Collider optionsButton;
	public Collider quitButton;
	public Collider musicButton;
	public Collider sfxButton;
	public Collider showPadsButton;
	public Collider movingPadsButton;
	public Collider fixedPadsButton;
	public Collider autoAimButton;
	public Collider vfxButton;
	public Collider optionsBackButton;
	public Collider buttonOkUnderstoodServerClosed;
	public Collider buttonSurvivalRetry;
	public Collider buttonSurvivalQuit;
	public Collider buttonYesConfirm;
	
	/// <summary>
	/// Focused button for directional navigation, used when Utils.PlaystationPhone is set.
	/// escapeColliderNode is the button that the back action triggers.
	/// </summary>
	ColliderNode currentColliderNode;
	/// <summary>
	/// Each menu that opens reassigns this, so back always maps to that menu's cancel button.
	/// </summary>
	ColliderNode escapeColliderNode;
	
	/// <summary>
	/// Navigation nodes built and linked in InitColliderNodes.
	/// </summary>
	ColliderNode resumeButtonNode;
	ColliderNode restartButtonNode;
	ColliderNode optionsButtonNode;
	ColliderNode quitButtonNode;
	ColliderNode musicButtonNode;
	ColliderNode sfxButtonNode;
	ColliderNode showPadsButtonNode;
	ColliderNode autoAimButtonNode;
	ColliderNode vfxButtonNode;
	ColliderNode optionsBackButtonNode;
	ColliderNode buttonOkUnderstoodServerClosedNode;
	ColliderNode buttonSurvivalRetryNode;
	ColliderNode buttonSurvivalQuitNode;
	ColliderNode buttonYesConfirmNode;
	ColliderNode buttonNoConfirmNode;
	
	/// <summary>
	/// The No button; its parent object holds the whole confirm dialog, which ActivateConfirmMenu
	/// shows and hides.
	/// </summary>
	public Collider buttonNoConfirm;
	/// <summary>
	/// Hidden while a confirm dialog or message is open and shown again when it closes.
	/// </summary>
	public GameObject pauseBob;
	/// <summary>
	/// Shown by ShowNetworkDisconnectionMenu with the reason text.
	/// </summary>
	public TextMesh textDisconnectionMessage;
	
	//Audio
	public AudioSource cameraAudioSource = null;
	public AudioClip soundReviveTry;
	public AudioClip soundReviveSuccess;
	public AudioClip soundPop;
	public AudioClip soundMenuSwitchButton;
	
	//Statistics
	public AudioClip menuClick;
	/// <summary>
	/// Plays on resume and on the options Back button; menuClick plays on the other menu actions.
	/// </summary>
	public AudioClip menuClickBack;
	/// <summary>
	/// Shown one after another in WinLevel when the rank grants one or two extra lives.
	/// </summary>
	public GameObject statsExtraLife1Texture;
	public GameObject statsExtraLife2Texture;
	public GameObject statsLevelClearTexture;
	/// <summary>
	/// The three stats columns in WinLevel: labels on the left, measured values in the middle,
	/// bonus points on the right.
	/// </summary>
	public TextMesh statsTextLeft;
	public TextMesh statsTextMiddle;
	public TextMesh statsTextRight;
	public TextMesh statsTextPlusSign;
	/// <summary>
	/// The one text block that WinLevelSurvival builds line by line.
	/// </summary>
	public TextMesh statsSurvivalEndText;
	#endregion
	
	#region Various private members
	/// <summary>
	/// True only when currentLevel is 8. It skips turning on the score text and the respawn-point
	/// spawn.
	/// </summary>
	private bool footballField = false;
	/// <summary>
	/// Read from PP_Split_Screen in Awake before the UI is set up. It chooses the layout, the input
	/// handler and how InitPlayer assigns players.
	/// </summary>
	private bool splitScreen = false;
	/// <summary>
	/// Set by InitPlayer. The second controller stays null in single-player games, so most uses of
	/// it are guarded.
	/// </summary>
	private PlayerController playerControllerOne;
	private PlayerController playerControllerTwo;
	/// <summary>
	/// Stored by OnPlayerDisconnected so the OK handler can remove that player's RPCs and objects.
	/// </summary>
	private NetworkPlayer playerThatJustGotDisconnected;
	/// <summary>
	/// Gate for all per-frame input in Update. InitPlayer sets it once the expected controllers
	/// exist.
	/// </summary>
	private bool playersLoadedInLevel = false;
	/// <summary>
	/// Read from PPS_Survival_Mode in Awake. It chooses between PPS_ and PP_ preference keys
	/// everywhere.
	/// </summary>
	private bool survivalMode;
	/// <summary>
	/// Read from PP_Difficulty; on level 7 it picks which completion achievement is posted.
	/// </summary>
	private bool hard;
	public GameObject loadingScreenBackground;
	/// <summary>
	/// Prefabs for the lazy shop creation in EnterPauseMenu, one per layout.
	/// </summary>
	public WeaponsShop weaponsShopPrefab_1P;
	public WeaponsShop weaponsShopPrefab_2P;
	public Transform weaponsShopPosition_1P;
	public Transform weaponsShopPosition_2P;
	/// <summary>
	/// Backing field of RevivePossible. Every input handler checks it before starting
	/// RevivePressedTimer.
	/// </summary>
	private bool revivePossible = false;
	/// <summary>
	/// Local position of each knob at rest. Touch code moves it whenever a floating pad is placed
	/// or a moving pad drifts.
	/// </summary>
	private Vector3 LeftStickCenterLocalPosition;
	private Vector3 RightStickCenterLocalPosition;
	/// <summary>
	/// Read from PP_KeepScore. In arcade mode WinLevel commits the level's results only when it is
	/// set, and otherwise restores the PPT_ snapshot keys.
	/// </summary>
	private bool keepScore = false;
	/// <summary>
	/// Set by a tap on a stats screen while stats are still being shown; every later wait in the
	/// stats coroutines is then skipped.
	/// </summary>
	private bool skipStats = false;
	/// <summary>
	/// Set false at the start of stats display and true at the end. Stats-screen taps advance the
	/// menu only when it is true.
	/// </summary>
	private bool finishedShowingStats = false;
	/// <summary>
	/// Elapsed time saved by an earlier session, read in Awake. Level time everywhere is
	/// Time.timeSinceLevelLoad plus this value.
	/// </summary>
	private float levelTimeOnLoad = -1f;
	/// <summary>
	/// Found with FindObjectOfType in Awake. Network calls go through its networkView.
	/// </summary>
	private LevelStatus levelStatus = null;
	public GameObject achievementPopup;
	public BloomAndFlares effectBloom;
	public GlowEffect effectGlow;
	public GrayscaleEffect effectGrayscale;
	private int currentPlayerOneCharacter;
	/// <summary>
	/// Defaults to index 2, the same default used for the player-two character keys.
	/// </summary>
	private int currentPlayerTwoCharacter = 2;
	/// <summary>
	/// Makes sure a network client appends the waiting-for-server text only once.
	/// </summary>
	private bool displayedWaitingForServer;
	/// <summary>
	/// Network level-load handshake flags. The server sends CS_LoadLevel only after both are true.
	/// </summary>
	private bool playersAreHiddenOnClient;
	private bool playersAreHiddenOnServer;
	/// <summary>
	/// One-shot guard in NetworkLoadLevelFromGameplay; nothing here clears it, so each scene starts
	/// at most one network load.
	/// </summary>
	private bool startedLevelLoad;
	/// <summary>
	/// Pad radius in pixels measured from the left pad collider; InitControlPadRadius copies it
	/// into padRadiusInPixels.
	/// </summary>
	private int initialPadRadiusInPixels;
	/// <summary>
	/// Public flag that keeps the pads from being hidden at the end of an iPad frame with no touch.
	/// </summary>
	public bool tutorialBubbleShowingUp;
	/// <summary>
	/// Android Configuration object obtained once; CheckForPhoneSlidedStatus polls it.
	/// </summary>
	private AndroidJavaObject currentConfig;
	/// <summary>
	/// Persisted sound and pad options loaded in Awake and toggled in the options menu.
	/// </summary>
	private bool vfxOn = true;
	private bool showPads = true;
	/// <summary>
	/// When true, a pad base slides toward a finger that drags past its radius. Turning fixedPads
	/// on forces it false.
	/// </summary>
	private bool movingPads = true;
	/// <summary>
	/// The vfx toggle reacts only while this is true, which the code keeps equal to the sfx
	/// setting.
	/// </summary>
	private bool vfxButActive = true;
	/// <summary>
	/// Revive press counter, starting at 1. A revive happens when it passes
	/// reviveButtonPressedTimesMax; reviveButtonDelayTimer is the idle time after which it resets.
	/// </summary>
	private int reviveButtonPressedTimes = 1;
	private int reviveButtonPressedTimesMax = 8;
	private float reviveButtonDelayTimer = 0.2f;
	#endregion
	
	#region ShopMenu
	/// <summary>
	/// Created on the first EnterPauseMenu call made while the shop is available, then reused.
	/// </summary>
	private WeaponsShop weaponsShop;
	/// <summary>
	/// While true, UpdatePauseMenu passes all input to weaponsShop.UpdateTouch.
	/// </summary>
	private bool weaponsShopMenu;
	/// <summary>
	/// True between ShopSetAvailable and HideWeaponsShop. While it is true, pausing opens the shop
	/// instead of the pause menu.
	/// </summary>
	private bool shopButtonActive;
	#endregion
	
	#region private control
	// hi-res control
	private int totalPowerUps = 0;
	/// <summary>
	/// Edge trackers for trigger and stick firing, so StartShooting and StopShooting run only when
	/// the state changes.
	/// </summary>
	private bool shooting_P1 = false;
	private bool shooting_P2 = false;
	
	/// <summary>
	/// Whether the last touch fell inside the inner pad radius. That decides between proportional
	/// and pinned knob placement.
	/// </summary>
	private bool leftStickDown = false;
	private bool rightStickDown = false;
	
	// touchpad control
	private Rect attackStickBounds;
	/// <summary>
	/// Screen-space hit rectangles built in InitUIControlsBounds from projected UI positions.
	/// </summary>
	private Rect reviveButtonBounds;
	private Rect leftStickBounds;
	private Rect rightStickBounds;
	
	// weapons switching
	private Rect weaponABounds;
	/// <summary>
	/// Player one's weapon-slot rects. The _P2 versions are built only in split screen.
	/// </summary>
	private Rect weaponBBounds;
	private Rect weaponCBounds;
	private Rect weaponABounds_P2;
	private Rect weaponBBounds_P2;
	private Rect weaponCBounds_P2;
	/// <summary>
	/// Rect that pauses the game. The two half-screen rects split touches between sticks and
	/// between players.
	/// </summary>
	private Rect pauseMenuBounds;
	private Rect leftHalfScreenBounds;
	private Rect rightHalfScreenBounds;
	
	// iPhone analog sticks
	private Vector2 leftStickCenter;
	/// <summary>
	/// Current stick centres in screen pixels. They move with floating and moving pads.
	/// </summary>
	private Vector2 rightStickCenter;
	
	/// <summary>
	/// Rest centres captured in InitControlPadRadius. fixedPads snaps the pads back to them.
	/// </summary>
	private Vector2 initialLeftStickCenter;
	private Vector2 initialRightStickCenter;
	
	/// <summary>
	/// Centres of the two rear touch circles, set in InitControlPadRadius.
	/// </summary>
	private Vector2 secondaryLeftStickCenter;
	private Vector2 secondaryRightStickCenter;
	
	/// <summary>
	/// Current touch, kept in a field so MoveLeftStickOnScreen and MoveRightStickOnScreen can read
	/// it. touchPosition stays set between frames.
	/// </summary>
	private Touch touch;
	/// <summary>
	/// Backing field for PSPhoneSlided, updated every 2 seconds by CheckForPhoneSlidedStatus.
	/// </summary>
	private bool psPhoneSlided = false;
	private Vector2 touchPosition;

	/// <summary>
	/// Follow camera component on mainCamera. It takes player targets, teleports and music
	/// commands.
	/// </summary>
	private SimpleFollowCamera mainCameraController;
	#endregion
	
	/// <summary>
	/// True selects twin-stick firing, where the right pad aims and fires. False selects auto-aim,
	/// where a right-side touch only fires.
	/// </summary>
	private bool ShootStickMode {
		get { return shootStickMode; }
		set { shootStickMode = value; }
	}
	
	/// <summary>
	/// Read-only access to the LevelStatus found in Awake.
	/// </summary>
	public LevelStatus LevelStateMachine {
		get { return levelStatus; }
	}
	
	/// <summary>
	/// In the editor this always returns true, so the slider-open code paths run there.
	/// </summary>
	public bool PSPhoneSlided {
		get {
			if (Application.isEditor) {
				return true;
			}
			return psPhoneSlided;
		}
		set { psPhoneSlided = value; }
	}
	
	private bool paused;	
	/// <summary>
	/// Checked by every input handler to divert to UpdatePauseMenu. Setting it does not change
	/// Time.timeScale; callers do that themselves.
	/// </summary>
	public bool Paused {
		get { return paused; }
		set { paused = value; }
	}
	
	private bool fixedPads;
	private bool loadedOnePlayer = false;
	
	/// <summary>
	/// Write-only; the network handshake sets these flags, and
	/// WaitUntilBothDevicesHaveThePlayersHidden reads the backing fields.
	/// </summary>
	public bool PlayersAreHiddenOnClient
	{
		set { playersAreHiddenOnClient = value; }
	}
	
	public bool PlayersAreHiddenOnServer
	{
		set { playersAreHiddenOnServer = value; }
	}
	
	/// <summary>
	/// True for split screen and for network games; co-op UI and some bonuses depend on it.
	/// </summary>
	public bool CoOpMode {
		get { return splitScreen || Utils.IsNetworkGame; }
	}
	
	/// <summary>
	/// The setter turns the revive button on or off and resets it to full scale. When reviving
	/// becomes possible, it also shows a hint whose wording depends on whether the slider is open.
	/// </summary>
	public bool RevivePossible {
		get {
			return revivePossible;
		}
		set {
			revivePossible = value;
			ReviveButton.gameObject.SetActiveRecursively(value);
			ReviveButton.localScale = Vector3.one * reviveButtonMaxScale;
			if (revivePossible == true)
			{
				if (Utils.PlaystationPhone && PSPhoneSlided)
				{
					levelStatus.ShowText("Tap 'Triangle' to Revive");
				}
				else
				{
					levelStatus.ShowText("Tap to Revive");
				}
			}
		}
	}
	
	/// <summary>
	/// Only player one's slot is refreshed; player two's icon is restored in RevivePressedTimer.
	/// </summary>
	public void ShowAliveCigarIcon(PlayerController revivedPlayer)
	{
		if (playerControllerOne ==  revivedPlayer)
		{
			InitCharacterIcon(currentPlayerOneCharacter, 1);
		}
	}
	
	/// <summary>
	/// Returns whether the crawling player keeps crawling. If the partner already crawls, the
	/// partner dies with DieCoOp and the call returns false. Otherwise the crawler's icon becomes
	/// its downed version and the revive banner points at it.
	/// </summary>
	public bool playerControllerStartedCrawling(PlayerController crawlingPlayer)
	{
		
		if (playerControllerOne == crawlingPlayer)
		{
			if (playerControllerTwo)
			{
				if (playerControllerTwo.Crawling)
				{
					
					playerControllerTwo.DieCoOp();
					return false; // player stops crawling
				}
				// Downed icons sit at character index + 3 (0→3, 1→4, 2→5) and 6→7. Any other index
				// leaves the icon as it is.
				switch (currentPlayerOneCharacter) {
					
				case 0:
					InitCharacterIcon(3, 1);
					break;
				case 1:
					InitCharacterIcon(4, 1);
					break;
				case 2:
					InitCharacterIcon(5, 1);
					break;
				case 6:
					InitCharacterIcon(7, 1);
					break;
				}
				
				// For player one the banner is shown only in split screen; for player two it is
				// always shown.
				if (AManager.instance.SplitScreen)
				{
					ReviveBanner.targetXForm = PlayerOneTransform;
					ReviveBanner.gameObject.SetActiveRecursively(true);	
				}
				
				
			}
			
		}
		else if (playerControllerTwo && playerControllerTwo == crawlingPlayer)
		{
			// Player one must exist here, because player two's crawl checks player one without a
			// null test.
			if (playerControllerOne.Crawling)
			{
				playerControllerOne.DieCoOp();
				return false; // player stops crawling
			}
			
			// The icon swap for player two applies only in split screen. Online, slot 3 already
			// holds the partner's downed icon from InstantiateNetworkPlayers.
			if (splitScreen)
				switch (currentPlayerTwoCharacter) {
			case 0:
				InitCharacterIcon(3, 2);
				break;
			case 1:
				InitCharacterIcon(4, 2);
				break;
			case 2:
				InitCharacterIcon(5, 2);
				break;
			case 6:
				InitCharacterIcon(7, 2);
				break;
				}
			
			ReviveBanner.targetXForm = PlayerTwoTransform;
			ReviveBanner.gameObject.SetActiveRecursively(true);
		}		
		return true; // player continues crawling
	}
		
	/// <summary>
	/// Lets other code disable the on-screen pause button. Every pause path checks the flag before
	/// pausing.
	/// </summary>
	public void SwitchGUIPauseButtonActive(bool value)
	{
		GUIPauseButtonActive = value;
	}
	
	/// <summary>
	/// playerControllerOne must already be set; player two is optional.
	/// </summary>
	public void StopControllingPlayers()
	{
		playerControllerOne.StopControllingPlayer();
		if (playerControllerTwo)
		{
			playerControllerTwo.StopControllingPlayer();
		}
	}

	public void ResumeControllingPlayers()
	{
		playerControllerOne.ResumeControllingPlayer();
		if (playerControllerTwo)
		{
			playerControllerTwo.ResumeControllingPlayer();
		}
	}
	
	/// <summary>
	/// Called once per power-up in the level; the total feeds the bonus in WinLevel.
	/// </summary>
	public void AddTotalPowerUpStats()
	{
		totalPowerUps++;
	}
	
	/// <summary>
	/// Shows only the shop button that matches the current layout.
	/// </summary>
	public void ShopSetAvailable()
	{
		shopButtonActive = true;
		if (splitScreen)
		{
			CO_ShopEnterButton.active = true;
		}
		else
		{
			ShopEnterButton.active = true;
		}
	}
	public bool ShopAvailable
	{
		get { return shopButtonActive;}
	}
	
	/// <summary>
	/// Toggles between twin-stick and auto-aim and saves the choice as PP_AutoAim (1 means
	/// auto-aim). The button turns green for auto-aim and red for twin-stick. It does nothing when
	/// Utils.PlaystationPhone is set. ShowPads then refreshes which right-side control is visible.
	/// </summary>
	public void SwitchAutoAimMode()
	{
		if (Utils.PlaystationPhone == false)
		{
			if (ShootStickMode)
			{
				playerControllerOne.SetAutoAimMode(true);
				if (splitScreen)
				{
					playerControllerTwo.SetAutoAimMode(true);
				}
				ShootStickMode = false;
				autoAimButton.renderer.material.color = Color.green;
				EPP.SetInt("PP_AutoAim", 1);
			}
			else // AutoAimMode
			{
				playerControllerOne.SetAutoAimMode(false);
				if (splitScreen)
				{
					playerControllerTwo.SetAutoAimMode(false);
				}
				ShootStickMode = true;
				autoAimButton.renderer.material.color = Color.red;
				EPP.SetInt("PP_AutoAim", 0);
			}
			ShowPads();
		}
	}
	
	#region Debug Functions
	public Rect DebugAttackStickBounds
	{
		get { return attackStickBounds; }	
	}
	
	public Rect DebugPauseButtonBounds
	{
		get { return pauseMenuBounds; }	
	}
	
	public Rect DebugReviveButtonBounds
	{
		get { return reviveButtonBounds; }	
	}
	#endregion
	
	/// <summary>
	/// Reports the controller's current movement rather than raw input, so it also covers keys and
	/// controllers.
	/// </summary>
	public bool LeftStickMoved()
	{
		return (playerControllerOne.MovementDirection != Vector2.zero);
	}
	
	public bool RightStickMoved()
	{
		return playerControllerOne.Shooting;
	}
	
	/// <summary>
	/// Thin wrapper around Rect.Contains, with the screen position in pixels.
	/// </summary>
	bool IsThumbInsideBounds(Vector2 touchPosition, Rect analogBounds)
	{
		return analogBounds.Contains(touchPosition);
	}
	#endregion
	
	#region Player Preferences
	/// <summary>
	/// Writes progress to PPS_ keys in survival and PP_ keys in story. A current weapon of 0 is
	/// never saved, so the last saved weapon stays. Time is stored as time in this scene plus
	/// levelTimeOnLoad: loaded with 90 s and played 30 s gives 120 s.
	/// </summary>
	public void SavePPStats() {
		
		if (survivalMode)
		{
			EPP.SetFloat("PPS_Health", playerControllerOne.Health);
			if (playerControllerOne.CurrentWeapon != 0)
			{
				EPP.SetInt("PPS_CurrentWeapon", playerControllerOne.CurrentWeapon);
			}			
			EPP.SetInt("PPS_Score", AManager.instance.Score);
			EPP.SetInt("PPS_WeaponA", playerControllerOne.WeaponA);
			EPP.SetInt("PPS_WeaponB", playerControllerOne.WeaponB);
			EPP.SetInt("PPS_WeaponC", playerControllerOne.WeaponC);

			// Player two's loadout is saved only in split screen with a second controller.
			if ((splitScreen && playerControllerTwo != null)) {
				EPP.SetInt("PPS_WeaponA_P2", playerControllerTwo.WeaponA);
				EPP.SetInt("PPS_WeaponB_P2", playerControllerTwo.WeaponB);
				EPP.SetInt("PPS_WeaponC_P2", playerControllerTwo.WeaponC);
				if (playerControllerTwo.CurrentWeapon != 0)
				{
					EPP.SetInt("PPS_CurrentWeapon_P2", playerControllerTwo.CurrentWeapon);
				}
			}
			
			// Wave state is saved together with time and score, so a later load has everything
			// needed to rebuild the wave.
			EPP.SetFloat("PPS_TimeLevel", Time.timeSinceLevelLoad + levelTimeOnLoad);
			EPP.SetInt("PPS_SpawnEnemiesCurrent", AManager.enemiesMaxSpawnCurrent);
			EPP.SetFloat("PPS_CurrentDifficulty", AManager.difficultyLevel);
			EPP.SetInt("PPS_CurrentWave", AManager.CurrentWave);
		}
		else //story mode
		{
			
			EPP.SetInt("PP_Lives", playerControllerOne.Lives);
			if (playerControllerOne.CurrentWeapon != 0)
			{
				EPP.SetInt("PP_CurrentWeapon", playerControllerOne.CurrentWeapon);
			}
			
			if ((splitScreen && playerControllerTwo != null)) {
				if (playerControllerTwo.CurrentWeapon != 0)
				{
					EPP.SetInt("PP_CurrentWeapon_P2", playerControllerTwo.CurrentWeapon);
				}
				EPP.SetInt("PP_WeaponA_P2", playerControllerTwo.WeaponA);
				EPP.SetInt("PP_WeaponB_P2", playerControllerTwo.WeaponB);
				EPP.SetInt("PP_WeaponC_P2", playerControllerTwo.WeaponC);
				
			}
			
			// Arcade saves the level score under PP_Score. The other mode saves the running total,
			// and a network client also passes it to the server.
			if (AManager.ArcadeMode) {
				EPP.SetInt("PP_Score", AManager.instance.Score);
			}
			else //WeaponsMode
			{
				EPP.SetInt("PP_TotalScore", AManager.instance.Score);
				if (Utils.IsNetworkGame && Network.isClient) {
					LevelStateMachine.SavePPStatsFromClientToServer(AManager.instance.Score);
				}
			}
			
			EPP.SetInt("PP_WeaponA", playerControllerOne.WeaponA);
			EPP.SetInt("PP_WeaponB", playerControllerOne.WeaponB);
			EPP.SetInt("PP_WeaponC", playerControllerOne.WeaponC);
			EPP.SetFloat("PP_TimeLevel", Time.timeSinceLevelLoad + levelTimeOnLoad);
			EPP.SetInt("PP_PowerUpsNumberPicked", playerControllerOne.FoundPowerUps);
			EPP.SetInt("PP_DamageDone", AManager.instance.KilledDamageReceivers);
			EPP.SetInt("PP_ExtraSpawnedEnemies", AManager.instance.ExtraSpawnedDamageReceivers);
			EPP.SetInt("PP_LivesLost", playerControllerOne.TimesDied);
			// save player states
			playerControllerOne.SavePPStats();
		}
		
		// The multiplier and total kills are saved in both modes.
		EPP.SetInt("PP_ScoreMultiplierNew", AManager.instance.ScoreMultiplier);
		EPP.SetInt("PPA_TotalEnemiesKilled", AManager.TotalKilledEnemies);
	}
	#endregion
	
	/// <summary>
	/// Starts the popup coroutine so callers do not have to be coroutines.
	/// </summary>
	public void ShowAchievement(string achievementName)
	{
		StartCoroutine(ShowAchievementCR(achievementName));
	}
	
	/// <summary>
	/// Enables the pause camera, shows the popup with the name for 2 s, then hides it. The camera
	/// is turned off again only if the game is not paused, so an open menu keeps rendering.
	/// WaitForSeconds uses scaled time, so while timeScale is 0 the popup stays up until the game
	/// resumes.
	/// </summary>
	IEnumerator ShowAchievementCR(string achievementName)
	{
		if (achievementPopup)
		{
			pauseCamera.gameObject.active = true;
			pauseCamera.enabled = true;

			achievementPopup.SetActiveRecursively(true);
			achievementPopup.transform.GetChild(0).GetComponent<TextMesh>().text = achievementName;
			if (soundPop)
			{
				Utils.PlaySoundClip(cameraAudioSource, soundPop);
			}
			
			yield return new WaitForSeconds(2f);
			achievementPopup.SetActiveRecursively(false);
			if (!paused)
			{
				pauseCamera.enabled = false;
			}			
		}
		yield return null;
	}
	
	/// <summary>
	/// Each device spawns only its own character with Network.Instantiate: the client one unit to
	/// the left, the server one unit to the right. The character index comes from the mode's prefs
	/// key; unknown indices fall back to the index 0 prefab. Icons: own head in slot 1, partner's
	/// in slot 2, partner's downed head in slot 3.
	/// </summary>
	public void InstantiateNetworkPlayers()
	{
		
		if (survivalMode)
		{
			currentPlayerOneCharacter = EPP.GetInt("PPS_Character", 0); 
			currentPlayerTwoCharacter = EPP.GetInt("PPS_Character_P2", 2); 			
		}
		else
		{
			currentPlayerOneCharacter = EPP.GetInt("PP_Character", 0); 
			currentPlayerTwoCharacter = EPP.GetInt("PP_Character_P2", 2); 	
		}
		
		// Instantiate yourself
		Vector3 startingPos = transform.position;
		// Outside survival the spawn is moved to z = -200; on non-football levels
		// InitialPlayerSpawn later teleports players to the respawn point.
		if (!survivalMode)
		{
		//without this refresh the level doesn't want to load
		startingPos.z = -200;
		}

		switch (currentPlayerOneCharacter) {

		case 0:
			Network.Instantiate(NetPlayerPrefabBob, ((Network.isClient) ? (startingPos + Vector3.left) : (startingPos + Vector3.right)), Quaternion.identity, 0);
			break;
		case 1:
			Network.Instantiate(NetPlayerPrefabJohn,((Network.isClient) ? (startingPos + Vector3.left) : (startingPos + Vector3.right)), Quaternion.identity, 0);
			break;			
		case 2:
			Network.Instantiate(NetPlayerPrefabScottish, ((Network.isClient) ? (startingPos + Vector3.left) : (startingPos + Vector3.right)), Quaternion.identity, 0);
			break;
		case 6:
			Network.Instantiate(NetPlayerPrefabSanta, ((Network.isClient) ? (startingPos + Vector3.left) : (startingPos + Vector3.right)), Quaternion.identity, 0);
			break;
		default:
			Network.Instantiate(NetPlayerPrefabBob, ((Network.isClient) ? (startingPos + Vector3.left) : (startingPos + Vector3.right)), Quaternion.identity, 0);
			break;
		}

		
		InitCharacterIcon(currentPlayerOneCharacter, 1);
		InitCharacterIcon(currentPlayerTwoCharacter, 2);
		
		// Fills slot 3 with the partner's downed icon ahead of time, using the same index + 3 and
		// 6→7 mapping.
		switch (currentPlayerTwoCharacter) {
			
		case 0:
			InitCharacterIcon(3, 3);
			break;
		case 1:
			InitCharacterIcon(4, 3);
			break;
		case 2:
			InitCharacterIcon(5, 3);
			break;
		case 6:
			InitCharacterIcon(7, 3);
			break;
		}
		
	}
	
	/// <summary>
	/// Runs after Awake, so the mode flags, UI layout and prefs it depends on are already set.
	/// </summary>
	void Start()
	{
		LoadCharacterInLevel();
	}
	#region Level Completion
	/// <summary>
	/// One-shot guard: a second win trigger in the same scene is ignored, and nothing resets the
	/// flag here.
	/// </summary>
	private bool performedWinLevelCampaignCoroutine = false;
	public void WinNonSurvivalLevel()
	{
		if (performedWinLevelCampaignCoroutine == true)
			return;
		
		performedWinLevelCampaignCoroutine = true;
		StartCoroutine(WinLevel());
	}
	
	/// <summary>
	/// Survival restarts its coroutine by name so StopCoroutine can cancel a run already in
	/// progress. Network story games send an RPC to all peers including this one. Local story games
	/// go straight to WinNonSurvivalLevel.
	/// </summary>
	public void StartWinLevelCoroutine()
	{
		//this function is called by network clients and server
		if (survivalMode)
		{
			StopCoroutine("WinLevelSurvival");
			StartCoroutine("WinLevelSurvival");
		}
		else if (Utils.IsNetworkGame) {
			levelStatus.networkView.RPC("StartWinLevelCoroutineRPC", RPCMode.All);
		} else {
			WinNonSurvivalLevel();

		}
		
	}
	/// <summary>
	/// Level-end sequence for story mode: stops combat, plays win animations, computes four bonuses
	/// and a rank, adds them to the score, fills in the stats columns row by row, then saves the
	/// next level's starting state. paused is set directly, so Time.timeScale stays as it was and
	/// the waits below still run.
	/// </summary>
	private IEnumerator WinLevel()
	{
		paused = true;
		levelStatus.AutoKillEnemies();
		playerControllerOne.StopShooting();
		if (playerControllerTwo)
		{
			playerControllerTwo.StopShooting();
		}
		pauseCamera.enabled = true;
		
		playerControllerOne.WinLevel();
		if (playerControllerTwo)
		{
			playerControllerTwo.WinLevel();
		}
		
		// Gives the win animations 2 seconds before the stats appear.
		yield return new WaitForSeconds(2f);			
		
		statsTextLeft.gameObject.active = true;
		statsTextMiddle.gameObject.active = true;
		statsTextRight.gameObject.active = true;
		
		// Level 7 is the last story level here. Flawless needs PPA_LostALife at 0 outside co-op,
		// and the difficulty picks one of the two completion achievements.
		if (currentLevel == 7) {
			if (EPP.GetInt("PPA_LostALife", 0) == 0 && AManager.instance.COOP== false)
			{
				Utils.PostAchievement(Utils.Achievement.Flawless);
				yield return new WaitForSeconds(0.5f);
			}
			if (hard) {
				Utils.PostAchievement(Utils.Achievement.HardcoreGuerrilla);
			}
			else
			{
				Utils.PostAchievement(Utils.Achievement.TourOfDuty);
			}
		}
		else if (currentLevel == 1)
		{
			Utils.PostAchievement(Utils.Achievement.Bootcamp);
		}
		

		
		// Level-clear voice line plays with a 30% chance; ClearClips runs every time.
		if (UnityEngine.Random.value < 0.3f)
		{
		VoiceManager.instance.PlayLevelClear();	
		}
		VoiceManager.instance.ClearClips();
		
		// The flat end-of-level points go in before levelScore is read, so the displayed level
		// score includes them.
		AManager.instance.ScoreAdd(levelEndScorePoints, false);
		
		float totalLevelTime = Time.timeSinceLevelLoad + levelTimeOnLoad;
		
		if (totalLevelTime < 120f)
		{
			Utils.PostAchievement(Utils.Achievement.Speedy);
		}
		
		// Time bonus scales with how fast the level was compared with BestLevelCompleteTime,
		// capped at twice the base. With base 100 and a best time of 300 s: 600 s gives 50, 150 s
		// gives 200 (the cap), 100 s also gives 200.
		int bonusTime = Mathf.Clamp((int) (statsTimeBonusPoints * levelStatus.BestLevelCompleteTime / totalLevelTime), 0, (int)(statsTimeBonusPoints * 2));
		
		// Share of damage receivers destroyed, clamped to 0..1. A level with no receivers counts
		// as 100%.
		float damagePercent;
		if (AManager.instance.TotalDamageReceivers != 0)
		{
			damagePercent = (float)AManager.instance.KilledDamageReceivers / (float)AManager.instance.TotalDamageReceivers;
			damagePercent = Mathf.Clamp01(damagePercent);
		}
		else
		{
			damagePercent = 1f;
		}
		int bonusDamage = Mathf.Clamp((int) (statsDamageBonusPoints * damagePercent), 0, (int)statsDamageBonusPoints);
		
		// Power-up bonus is the found/total share of its base: 3 of 4 found gives 75 with the
		// default 100.
		int bonusPowerUps = Mathf.Clamp((int) (((float)playerControllerOne.FoundPowerUps / (float)totalPowerUps) * statsPowerUpsBonusPoints), 0, (int)statsPowerUpsBonusPoints);
		
		
		// More than two deaths gives zero. Otherwise each death and the missing health fraction
		// each remove a third: one death and ending at half health gives (3 - 1.5) / 3 = 0.5,
		// which is 50 points.
		float healthPercent;
		if (playerControllerOne.TimesDied > 2)
		{
			healthPercent = 0;
		}
		else
		{
			healthPercent = (3f - (playerControllerOne.TimesDied + (1 - playerControllerOne.Health / playerControllerOne.MaxHealth)))/3f;
		}
		int bonusHealth = (int)(healthPercent * statsFullHealthBonusPoints);
		string stringRank = "C";
		int currentRank = 3;  //index number
		int extraLives = 0;
		// Overall score share used for the rank. Example with defaults: damage 100, time 100,
		// power-ups 75, health 50 gives 325 / 400 = 0.8125, which is rank B with one extra life
		// and a rank bonus of 81. The time bonus can reach 200, so the share can exceed 1.
		float percentStats = (float)(bonusDamage + bonusTime + bonusPowerUps + bonusHealth) / (statsDamageBonusPoints + statsFullHealthBonusPoints + statsPowerUpsBonusPoints + statsTimeBonusPoints);
		if (percentStats > statsRankAPercent)
		{
			stringRank = "A";
			currentRank = 1;
			extraLives = 2;
		}
		else if (percentStats > statsRankBPercent)
		{
			stringRank = "B";
			currentRank = 2;
			extraLives = 1;
		}
		
		
		// Rank bonus is the overall share times its base, truncated to int.
		int bonusRank = (int)(percentStats * statsRankBonusPoints);
		
		
		
		// levelScore is the score before the bonuses; totalScorePoints adds them. The same sum
		// goes into AManager so both agree.
		int totalScorePoints = AManager.instance.Score;
		int levelScore = totalScorePoints;
		totalScorePoints += (bonusDamage + bonusTime + bonusPowerUps + bonusHealth + bonusRank);
		AManager.instance.ScoreAdd(bonusDamage + bonusTime + bonusPowerUps + bonusHealth + bonusRank , false);
		
		// Switching the pause state to StoryStatsMenu lets taps on the stats screen skip or
		// advance it.
		pauseBackground.gameObject.active = true;
		currentPMenuState = PauseMenuState.StoryStatsMenu;
		statsLevelClearTexture.gameObject.active = true;
		
		
		finishedShowingStats = false;
		if (damagePercent >= 1f)
		{
			Utils.PostAchievement(Utils.Achievement.KillingSpree);
		}
		
		// Each row is appended to all three columns together, with a 0.4 s pause before each row
		// unless skipStats is set.
		statsTextRight.text = string.Empty;
		statsTextMiddle.text = string.Empty;
		statsTextLeft.text = string.Empty;
		if (!skipStats)
		{
			yield return new WaitForSeconds(0.4f);
		}
		statsTextRight.text += bonusDamage + "\n";
		statsTextMiddle.text += (int)(damagePercent * 100f) + "%" + "\n";
		statsTextLeft.text += "damage" + "\n";
		if (!skipStats)
		{
			yield return new WaitForSeconds(0.4f);
		}
		statsTextRight.text += bonusTime + "\n";
		// Shown as minutes:seconds from whole seconds: 125.7 s shows as 02:05.
		statsTextMiddle.text += string.Format("{0:00}:{1:00}", (int)totalLevelTime / 60, (int)totalLevelTime % 60) + "\n";
		statsTextLeft.text += "time" + "\n";
		if (!skipStats)
		{
			yield return new WaitForSeconds(0.4f);
		}
		statsTextRight.text += bonusPowerUps + "\n";
		// Only the displayed count is clamped to the total; the bonus above used the raw count.
		int clampedPowerUps = Mathf.Clamp(playerControllerOne.FoundPowerUps, 0, totalPowerUps);
		statsTextMiddle.text += string.Format("{0}", clampedPowerUps + "/" + totalPowerUps) + "\n";
		statsTextLeft.text += "Power UPS" + "\n";
		if (!skipStats)
		{
			yield return new WaitForSeconds(0.4f);
		}
		statsTextRight.text += bonusHealth + "\n";
		statsTextMiddle.text += (int)(healthPercent * 100f) + "%" + "\n";
		statsTextLeft.text += "Health" + "\n";
		
		if (!skipStats)
		{
			yield return new WaitForSeconds(0.4f);
		}
		statsTextRight.text += bonusRank + "\n";
		statsTextMiddle.text += string.Format("{0}", stringRank) + "\n";
		statsTextLeft.text += "Rank" + "\n";
		
		// Arcade shows level and total score. The money mode adds this level's earnings to
		// PP_TotalMoneyEarned and posts it to the matching leaderboard.
		if (AManager.ArcadeMode)
		{
			statsTextRight.text += string.Format("{0}", levelScore) + "\n";
			statsTextRight.text += string.Format("{0}", totalScorePoints) + "\n";
			statsTextLeft.text += "Level score" + "\n";
			statsTextLeft.text += "total score" + "\n";
		}
		else
		{
			int totalMoneyEarned = EPP.GetInt("PP_TotalMoneyEarned", 0);
			// Earnings for this level are the final score minus the saved PPT_TotalScore.
			totalMoneyEarned +=   totalScorePoints - EPP.GetInt("PPT_TotalScore", 0);
			EPP.SetInt("PP_TotalMoneyEarned", totalMoneyEarned);
			
			if (AManager.instance.COOP)
			{
				
				if (AManager.HardDifficulty)
				{
					Utils.PostLeaderboardResult(Utils.Leaderboard.CoOpMercenaryHard, totalMoneyEarned);
				}
				else
				{
					Utils.PostLeaderboardResult(Utils.Leaderboard.CoOpMercenaryEasy, totalMoneyEarned);
				}
			}
			else {
				
				if (AManager.HardDifficulty)
				{
					Utils.PostLeaderboardResult(Utils.Leaderboard.MercenaryHard, totalMoneyEarned);
				}
				else
				{
					Utils.PostLeaderboardResult(Utils.Leaderboard.MercenaryEasy, totalMoneyEarned);
				}
			}
			
			
			statsTextRight.text += string.Format("{0}", totalScorePoints) + "\n";
			statsTextRight.text += string.Format("{0}", totalMoneyEarned) + "\n";
			statsTextLeft.text += "Available Money:" + "\n";
			statsTextLeft.text += "Total Money Earned:" + "\n";
		}
		
		// Missing any power-up clears PPA_AllPowerUpsFound. Collector is posted on level 7 only if
		// the flag still reads 1.
		if (playerControllerOne.FoundPowerUps != totalPowerUps)
		{
			EPP.SetInt("PPA_AllPowerUpsFound", 0);
		}
		
		if (currentLevel == 7 && EPP.GetInt("PPA_AllPowerUpsFound", 0) == 1)
		{
			
			Utils.PostAchievement(Utils.Achievement.Collector);
		}
		
		// Extra lives from rank are granted only outside co-op, each with a short pause and its
		// icon.
		if (!CoOpMode)
		{
			if (extraLives == 1)
			{
				if (!skipStats)
				{
					yield return new WaitForSeconds(0.3f);
				}
				playerControllerOne.AddLife(1);
				statsExtraLife1Texture.gameObject.active = true;
			}
			
			if (extraLives == 2)
			{
				if (!skipStats)
				{
					yield return new WaitForSeconds(0.3f);
				}
				playerControllerOne.AddLife(1);
				statsExtraLife1Texture.gameObject.active = true;
				if (!skipStats)
				{
					yield return new WaitForSeconds(0.3f);
				}
				playerControllerOne.AddLife(1);
				statsExtraLife2Texture.gameObject.active = true;
			}			
		}
		
		
		// The next level starts at full health whatever health this one ended with.
		EPP.SetFloat("PP_Health", playerControllerOne.MaxHealth);
		// Arcade with keepScore commits lives, weapons and the running total and posts it. Arcade
		// without keepScore copies the PPT_ snapshot keys back, so the next level starts as this
		// one did.
		if (AManager.ArcadeMode) {
			if (keepScore) {
				EPP.SetInt("PP_Lives", playerControllerOne.Lives);
				// A crawling player's weapon is not saved, so the earlier saved weapon stays.
				if (!playerControllerOne.Crawling)
				{
					EPP.SetInt("PP_CurrentWeapon", playerControllerOne.CurrentWeapon);
				}

				if (splitScreen || Utils.IsNetworkGame)
				{
					if (playerControllerTwo != null && !playerControllerTwo.Crawling)
					{
						EPP.SetInt("PP_CurrentWeapon_P2", playerControllerTwo.CurrentWeapon);
					}
				}
				

				EPP.SetInt("PP_WeaponA", playerControllerOne.WeaponA);
				EPP.SetInt("PP_WeaponB", playerControllerOne.WeaponB);
				EPP.SetInt("PP_WeaponC", playerControllerOne.WeaponC);
				

				// PP_TotalScore is added to, not replaced, so it sums every completed level.
				totalScorePoints = totalScorePoints + EPP.GetInt("PP_TotalScore", 0);
				EPP.SetInt("PP_TotalScore", totalScorePoints);
				
				if (AManager.instance.COOP)
				{
					if (AManager.HardDifficulty)
					{
						Utils.PostLeaderboardResult(Utils.Leaderboard.CoOpArcadeHard, totalScorePoints);
					}
					else
					{
						Utils.PostLeaderboardResult(Utils.Leaderboard.CoOpArcadeEasy, totalScorePoints);
					}
					
					
				}
				else
				{
					
					if (AManager.HardDifficulty)
					{
						Utils.PostLeaderboardResult(Utils.Leaderboard.ArcadeHard, totalScorePoints);
					}
					else
					{
						Utils.PostLeaderboardResult(Utils.Leaderboard.ArcadeEasy, totalScorePoints);
					}
				}

				if (Utils.IsNetworkGame && Network.isClient) {
					LevelStateMachine.SaveClientScoreRPC(totalScorePoints);
				}
				
				EPP.SetInt("PPA_TotalEnemiesKilled", AManager.TotalKilledEnemies);
				
				
				
			}
			else {
				// Reads the stored total only for local use; the loadout keys are reset from their
				// PPT_ copies.
				totalScorePoints = EPP.GetInt("PP_TotalScore", 0);
				EPP.SetInt("PP_WeaponA", EPP.GetInt("PPT_WeaponA", 0));                              
				EPP.SetInt("PP_WeaponB", EPP.GetInt("PPT_WeaponB", 0));                              
				EPP.SetInt("PP_WeaponC", EPP.GetInt("PPT_WeaponC", 0));                              
				EPP.SetInt("PP_Lives", EPP.GetInt("PPT_Lives", 0));
				EPP.SetInt("PP_CurrentWeapon", EPP.GetInt("PPT_CurrentWeapon", 1));

				if (CoOpMode) {
					EPP.SetInt("PP_WeaponA_P2", EPP.GetInt("PPT_WeaponA_P2", 0));                              
					EPP.SetInt("PP_WeaponB_P2", EPP.GetInt("PPT_WeaponB_P2", 0));                              
					EPP.SetInt("PP_WeaponC_P2", EPP.GetInt("PPT_WeaponC_P2", 0));                        
					EPP.SetInt("PP_CurrentWeapon_P2", EPP.GetInt("PPT_CurrentWeapon_P2", 1));
					
				}
			}
		}
		else //WeaponsMode
		{
			
			EPP.SetInt("PP_Lives", playerControllerOne.Lives);
			if (!playerControllerOne.Crawling)
			{
				
			EPP.SetInt("PP_CurrentWeapon", playerControllerOne.CurrentWeapon);
			}
			
			if (splitScreen || Utils.IsNetworkGame)
			{
				if (playerControllerTwo != null && !playerControllerTwo.Crawling)
				{
					EPP.SetInt("PP_CurrentWeapon_P2", playerControllerTwo.CurrentWeapon);
				}
			}
			
			
			EPP.SetInt("PP_WeaponA", playerControllerOne.WeaponA);
			EPP.SetInt("PP_WeaponB", playerControllerOne.WeaponB);
			EPP.SetInt("PP_WeaponC", playerControllerOne.WeaponC);
			
			EPP.SetInt("PP_TotalScore", totalScorePoints);
			if (Utils.IsNetworkGame && Network.isClient) {
				LevelStateMachine.SaveClientScoreRPC(totalScorePoints);
			}
			EPP.SetInt("PPA_TotalEnemiesKilled", AManager.TotalKilledEnemies);
		}
		
		// Clears carried-over time so the next level's timer starts at zero.
		EPP.SetFloat("PP_TimeLevel", 0f);
		
		// Rank codes: 1 = A, 2 = B, 3 = C, and 4 as the default for a missing key. Lower is
		// better, and a level's saved rank only improves.
		int oldRank = EPP.GetInt("PP_RankLevel" + currentLevel, 4);
		if (currentRank < oldRank)
		{
			EPP.SetInt("PP_RankLevel" + currentLevel, currentRank);
		}
		
		// If the next level's rank key is missing (default 5) or 5, it is set to 4, the same value
		// used as the default for the current level.
		if (EPP.GetInt("PP_RankLevel" + (currentLevel + 1), 5) ==  5)
		{
			EPP.SetInt("PP_RankLevel" + (currentLevel + 1), 4);
		}
				
		finishedShowingStats = true;

	}
	
	
	/// <summary>
	/// Survival end: freezes input through the pause flag, merges this run's score into the local
	/// top list, posts the online score, and builds the end text step by step. The Retry and Quit
	/// buttons appear last.
	/// </summary>
	private IEnumerator WinLevelSurvival()
	{
		yield return null;
		
		bool arcadeMode = AManager.ArcadeMode;
		pauseCamera.enabled = true;
		pauseBackground.gameObject.active = true;
		currentPMenuState = PauseMenuState.SurvivalStatsMenu;
		Paused = true;
		// Boxed ints; every read is cast back to int.
		System.Collections.ArrayList LeaderBoardScore = new System.Collections.ArrayList();
		int newHighScoreIndex = -1;
		int newHighScore = 0;
		
		playerControllerOne.StopShooting();
		if (playerControllerTwo)
		{
			playerControllerTwo.StopShooting();
		}
		
		float totalLevelTime = Time.timeSinceLevelLoad + levelTimeOnLoad;
		
		// Marks the survival run as finished and clears its saved time.
		EPP.SetInt("PPS_SurvivalInProgress", 0);
		EPP.SetFloat("PPS_TimeLevel", 0f);
		
		// Classic (arcade) and wave modes keep separate lists under their own key prefixes.
		for (int i = 0; i < maxLeaderBoardEntryCount; i++) {
			int score;
			if (arcadeMode)
			{
				score = EPP.GetInt("PP_HighScore_Survival" + i, 0);
			}
			else
			{
				score = EPP.GetInt("PP_HighScore_WaveAttack" + i, 0);
			}
			
			LeaderBoardScore.Add(score);
		}
		// In wave mode the score also counts money spent in the shop, so buying weapons does not
		// lower the result.
		if (arcadeMode)
		{
			newHighScore = AManager.instance.Score;
		}
		else
		{
			if (weaponsShop) {
				newHighScore = AManager.instance.Score + weaponsShop.TotalMoneySpentOnBoughtWeapons();
			}
			else
			{
				//fall back if for some reason weapons shop didn't spawn
				newHighScore = AManager.instance.Score;
			}
		}		
		
		// Inserts before the first strictly lower entry. With [500, 300, 200, 100, 0] a score of
		// 250 goes in at index 2, giving [500, 300, 250, 200, 100, 0]. A score equal to an entry
		// goes below it; a score equal to or lower than every entry is not inserted.
		for (int i = 0; i < LeaderBoardScore.Count; i++) {
			if (newHighScore > (int)LeaderBoardScore[i])
			{
				LeaderBoardScore.Insert(i, newHighScore);
				newHighScoreIndex = i;
				break;
			}
		}
		
		// Trims the list back to maxLeaderBoardEntryCount after an insertion, dropping the lowest
		// score.
		if (LeaderBoardScore.Count > maxLeaderBoardEntryCount)
		{
			LeaderBoardScore.RemoveRange(maxLeaderBoardEntryCount, LeaderBoardScore.Count - maxLeaderBoardEntryCount);
		}
		
		// Prefs are rewritten only when the new score made the list.
		if (newHighScoreIndex != -1) {
			// save results
			if (arcadeMode)
			{
				for (int i = 0; i < LeaderBoardScore.Count; i++) {
					EPP.SetInt("PP_HighScore_Survival" + i, (int)LeaderBoardScore[i]);
				}
			}
			else
			{
				for (int i = 0; i < LeaderBoardScore.Count; i++) {
					EPP.SetInt("PP_HighScore_WaveAttack" + i, (int)LeaderBoardScore[i]);
				}
			}
		}
		
		statsSurvivalEndText.text = string.Empty;
		string dollarText;
		if (arcadeMode)
		{
			dollarText = string.Empty;
		}
		else
		{
			dollarText = "$";
		}
		finishedShowingStats = false;
		if (!skipStats)
		{
			yield return new WaitForSeconds(0.2f);
		}
		statsSurvivalEndText.gameObject.active = true;
		statsSurvivalEndText.text += "Survived for: ";
		
		VoiceManager.instance.ClearClips();
		if (!skipStats)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		statsSurvivalEndText.text += string.Format("{0:00}:{1:00}", (int) totalLevelTime/60, (int) totalLevelTime%60);
		// Online leaderboard results are sent only when Utils.isAppGenuine() returns true; the
		// local list is saved either way.
		if (Utils.isAppGenuine())
		{
			if (AManager.instance.COOP)
			{
				if (arcadeMode)
				{
					Utils.PostLeaderboardResult(Utils.Leaderboard.CoOpSurvivalClassic, newHighScore);
				}
				else
				{
					Utils.PostLeaderboardResult(Utils.Leaderboard.CoOpSurvivalWave, newHighScore);
				}
			}
			else {
				
				if (arcadeMode)
				{
					Utils.PostLeaderboardResult(Utils.Leaderboard.SurvivalClassic, newHighScore);
				}
				else
				{
					Utils.PostLeaderboardResult(Utils.Leaderboard.SurvivalWave, newHighScore);
				}
			}			
		}
		if (!arcadeMode)
		{
			if (!skipStats)
			{
				yield return new WaitForSeconds(0.2f);
			}
			if (weaponsShop) {
				// Falls back to showing one weapon when no shop was ever created.
				statsSurvivalEndText.text += "\n" + "weapons collected: " + weaponsShop.TotalWeaponsBought() + "/19";
			}
			else
			{
				statsSurvivalEndText.text += "\n" + "weapons collected: " + "1/19";
			}

		}
		if (newHighScoreIndex != -1)
		{
			if (!skipStats)
			{
				yield return new WaitForSeconds(0.2f);
			}
			statsSurvivalEndText.text += "\n" +"new high score!";
		}
		if (!skipStats)
		{
			yield return new WaitForSeconds(0.1f);
		}
		statsSurvivalEndText.text += "\n" + "\n";
		// The new entry is marked with "<." instead of its rank number.
		for (int i = 0; i < maxLeaderBoardEntryCount; i++) {
			if (i == newHighScoreIndex) {
				statsSurvivalEndText.text += "<. " + dollarText + (int)LeaderBoardScore[i] + "\n";
			}
			else {
				statsSurvivalEndText.text += (i+1) + ". " + dollarText + (int) LeaderBoardScore[i] + "\n";
			}
		}
		if (!skipStats)
		{
			yield return new WaitForSeconds(0.1f);
		}

		// Retry gets focus for button navigation, and back maps to Quit.
		if (Utils.PlaystationPhone)
		{
			ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, buttonSurvivalRetryNode);
		}
		escapeColliderNode = buttonSurvivalQuitNode;
		buttonSurvivalRetry.gameObject.SetActiveRecursively(true);
		if (!skipStats)
		{
			yield return new WaitForSeconds(0.1f);
		}
		buttonSurvivalQuit.gameObject.SetActiveRecursively(true);

		finishedShowingStats = true;
	}
	#endregion
	
	#region Initialization
	/// <summary>
	/// Sets up screen-space touch geometry. In split screen it swaps in the co-op UI transforms and
	/// score objects. It projects each UI element through mainCamera to make square hit rects
	/// scaled by Screen.height / 320, then measures the pad radius and keeps one of the two UI
	/// parents. It needs splitScreen, survivalMode and footballField already set.
	/// </summary>
	void InitUIControlsBounds()
	{
		// Stores the authored revive button scale before the button is hidden, as the target for
		// grow and shrink.
		reviveButtonMaxScale = ReviveButton.localScale.x;
		
		if (splitScreen)
		{
			
			PlayerOneUI = CoOpPlayer1UI;
			LeftStick = CO_LeftStick;
			RightStick = CO_RightStick;
			LeftControlPad = CO_LeftControlPad;
			RightControlPad = CO_RightControlPad;
			PauseButton = CO_PauseButton;
			
			// Split screen uses its own score-multiplier objects and score text in AManager.
			AManager.instance.scoreMultiplier2X = AManager.instance.SplitScreenScoreMultiplier2X;
			AManager.instance.scoreMultiplier4X = AManager.instance.SplitScreenScoreMultiplier4X;
			AManager.instance.scoreMultiplier6X = AManager.instance.SplitScreenScoreMultiplier6X;
			AManager.instance.scoreMultiplier8X = AManager.instance.SplitScreenScoreMultiplier8X;
			AManager.instance.scoreMultiplier10X = AManager.instance.SplitScreenScoreMultiplier10X;
			
			AManager.instance.scoreParent = AManager.instance.SplitScreenScoreParent;
			AManager.instance.scoreText = AManager.instance.SplitScreenScoreText;
		}
		
		if (!footballField)
		{
			AManager.instance.scoreText.gameObject.active = true;
		}
		
		if (survivalMode)
		{
			shopButtonActive = false;
		}
		
		ReviveButton.gameObject.SetActiveRecursively(false);
		PauseButton.gameObject.active = true;

		ShopEnterButton.active = false;
		CO_ShopEnterButton.active = false;

		// WorldToScreenPoint returns a Vector3; assigning it to Vector2 drops the depth.
		Vector2 weaponASlotScreenPosition = mainCamera.WorldToScreenPoint(PlayerOneUI.WeaponSlotA.position);
		Vector2 weaponBSlotScreenPosition = mainCamera.WorldToScreenPoint(PlayerOneUI.WeaponSlotB.position);
		Vector2 weaponCSlotScreenPosition = mainCamera.WorldToScreenPoint(PlayerOneUI.WeaponSlotC.position);
		
		Vector2 weaponASlotPosition_P2 = mainCamera.WorldToScreenPoint(PlayerTwoUI.WeaponSlotA.position);
		Vector2 weaponBSlotPosition_P2 = mainCamera.WorldToScreenPoint(PlayerTwoUI.WeaponSlotB.position);
		Vector2 weaponCSlotPosition_P2 = mainCamera.WorldToScreenPoint(PlayerTwoUI.WeaponSlotC.position);
		
		Vector2 pauseButtonScreenPosition = mainCamera.WorldToScreenPoint(PauseButton.position);
		
		Vector2 attackStickScreenPosition = mainCamera.WorldToScreenPoint(AttackStick.transform.position);
		Vector2 reviveButtonScreenPosition = mainCamera.WorldToScreenPoint(ReviveButton.position);

		// On a 640-pixel-tall screen the factor is 2: weapon slots get a 210 px square, the attack
		// stick 220, pause 160 and revive 180, each centred on the element.
		float screenScaledConst = (float) Screen.height / 320f;
		
		float weaponSlotSideWithBuffer = 105f * screenScaledConst;
		float attackStickSideWithBuffer = 110f * screenScaledConst;
		float pauseButtonSideWithBuffer = 80f * screenScaledConst;
		float reviveButtonSideWithBuffer = 90f * screenScaledConst;	
		
		// Each half spans the full height, so a touch's x position alone decides its half.
		leftHalfScreenBounds = new Rect(0f, 0f, Screen.width / 2f, Screen.height);
		rightHalfScreenBounds = new Rect(Screen.width / 2f, 0f, Screen.width / 2f, Screen.height);
		
		reviveButtonBounds = new Rect(reviveButtonScreenPosition.x - reviveButtonSideWithBuffer / 2,
									  reviveButtonScreenPosition.y - reviveButtonSideWithBuffer / 2,
									  reviveButtonSideWithBuffer,
									  reviveButtonSideWithBuffer);
		
		weaponABounds = new Rect(weaponASlotScreenPosition.x - weaponSlotSideWithBuffer / 2,
							     weaponASlotScreenPosition.y - weaponSlotSideWithBuffer / 2,
							     weaponSlotSideWithBuffer, 
						         weaponSlotSideWithBuffer);
		
		weaponBBounds = new Rect(weaponBSlotScreenPosition.x - weaponSlotSideWithBuffer / 2,
							     weaponBSlotScreenPosition.y - weaponSlotSideWithBuffer / 2,
							     weaponSlotSideWithBuffer, 
						         weaponSlotSideWithBuffer);
		weaponCBounds = new Rect(weaponCSlotScreenPosition.x - weaponSlotSideWithBuffer / 2,
							     weaponCSlotScreenPosition.y - weaponSlotSideWithBuffer / 2,
							     weaponSlotSideWithBuffer, 
						         weaponSlotSideWithBuffer);
		
		pauseMenuBounds = new Rect(pauseButtonScreenPosition.x - pauseButtonSideWithBuffer / 2,
							       pauseButtonScreenPosition.y - pauseButtonSideWithBuffer / 2,
							       pauseButtonSideWithBuffer, 
						           pauseButtonSideWithBuffer);
		
		attackStickBounds = new Rect(attackStickScreenPosition.x - attackStickSideWithBuffer / 2,
									 attackStickScreenPosition.y - attackStickSideWithBuffer / 2,
									 attackStickSideWithBuffer, 
						             attackStickSideWithBuffer);
		
		if (splitScreen) {
			weaponABounds_P2 = new Rect(weaponASlotPosition_P2.x - weaponSlotSideWithBuffer / 2,
										weaponASlotPosition_P2.y - weaponSlotSideWithBuffer / 2,
										weaponSlotSideWithBuffer,
										weaponSlotSideWithBuffer);
			
			weaponBBounds_P2 = new Rect(weaponBSlotPosition_P2.x - weaponSlotSideWithBuffer / 2,
										weaponBSlotPosition_P2.y - weaponSlotSideWithBuffer / 2,
										weaponSlotSideWithBuffer,
										weaponSlotSideWithBuffer);
			weaponCBounds_P2 = new Rect(weaponCSlotPosition_P2.x - weaponSlotSideWithBuffer / 2,
										weaponCSlotPosition_P2.y - weaponSlotSideWithBuffer / 2,
					             		weaponSlotSideWithBuffer, 
						               	weaponSlotSideWithBuffer);
		}

		
		// Measures the pad: the knob is moved to the pad's right edge (half the collider width),
		// the screen distance from the centre becomes the pixel radius, and the local x change
		// becomes the world radius. The knob is then put back at the centre, and the collider is
		// destroyed after measuring.
		if (LeftControlPad.collider) {
			
			//Calculating the analog stick bounds using the pad bounds---------------------------
			SetLeftStickActive(true);
			LeftStick.position = LeftControlPad.position;
			Vector3 centerWorldSpaceOld = LeftStick.localPosition;
			LeftStick.position = LeftControlPad.position + LeftControlPad.collider.bounds.size.x / 2 * Vector3.right;
			initialPadRadiusInPixels = (int)(mainCamera.WorldToScreenPoint(LeftControlPad.position) - mainCamera.WorldToScreenPoint(LeftStick.position)).magnitude;
			padRadiusInWorldSpace = Mathf.Abs(LeftStick.localPosition.x - centerWorldSpaceOld.x);
			LeftStick.position = LeftControlPad.position;
			Destroy(LeftControlPad.collider);
		}
		else {
			Debug.LogError("Control Pad UI Limits not initialized");
		}
		#region Split screen ui
		// Keeps one UI layout. Split screen shows both players' UI in co-op form; single player
		// passes CoOpMode so network co-op still gets the co-op elements.
		if (splitScreen)
		{
			// remove 1P ui
			Destroy(SinglePlayer_UI_Parent);
			PauseButton.gameObject.active = true;
			PlayerOneUI.ShowUIElements(survivalMode, true);
			PlayerTwoUI.ShowUIElements(survivalMode, true);
		}
		else
		{
			Destroy(COOP_UI_Parent);
			PlayerOneUI.ShowUIElements(survivalMode, CoOpMode);
		}
		
		#endregion

		// Runs last because it reads the measured radius and the pad positions set above.
		InitControlPadRadius();
		
	}
	
	/// <summary>
	/// Resets prefs for a restart. Survival returns to the starting loadout (weapon slot A = 1
	/// only), score 0 and, outside arcade, only shop weapon 1 owned at wave 1. Story restores the
	/// PPT_ snapshot for weapons, lives and total, and zeroes the per-level counters. Time is set
	/// to 0.001 rather than 0.
	/// </summary>
	public void ResetPlayerPrefsRestartLevel()
	{
		if (survivalMode) {
			EPP.SetFloat("PPS_TimeLevel", 0.001f);
			EPP.SetFloat("PPS_Health", playerControllerOne.MaxHealth);
			EPP.SetInt("PPS_WeaponA", 1);
			EPP.SetInt("PPS_WeaponB", 0);
			EPP.SetInt("PPS_WeaponC", 0);
			if (splitScreen) {
				EPP.SetInt("PPS_WeaponA_P2", 1);
				EPP.SetInt("PPS_WeaponB_P2", 0);
				EPP.SetInt("PPS_WeaponC_P2", 0);
				EPP.SetInt("PPS_CurrentWeapon_P2", 1);
			}
			EPP.SetInt("PPS_CurrentWeapon", 1);
			EPP.SetInt("PPS_SpawnEnemiesCurrent", 0);
			EPP.SetFloat("PPS_CurrentDifficulty", 0f);
			EPP.SetInt("PPS_Score", 0);
			if (AManager.ArcadeMode == false) {
				EPP.SetInt("PPWS_Weapon1", 1);
				// Clears shop ownership flags PPWS_Weapon2 to PPWS_Weapon24.
				for (int i = 2; i < 25; i++) {
					EPP.SetInt("PPWS_Weapon" + i, 0);
				}
				EPP.SetInt("PPS_CurrentWave", 1);
			}
		} else {

			if (footballField) {
				EPP.SetInt("PP_FootballPlayerScore", 0);
				EPP.SetInt("PP_FootballEnemyScore", 0);
			}
                         
			EPP.SetFloat("PP_TimeLevel", 0.001f);
			EPP.SetInt("PP_CurrentRespawn", 0);             
			EPP.SetFloat("PP_Health", playerControllerOne.MaxHealth);
			EPP.SetInt("PP_WeaponA", EPP.GetInt("PPT_WeaponA", 1));                              
			EPP.SetInt("PP_WeaponB", EPP.GetInt("PPT_WeaponB", 0));                              
			EPP.SetInt("PP_WeaponC", EPP.GetInt("PPT_WeaponC", 0));

			if (CoOpMode) {
				EPP.SetInt("PP_WeaponA_P2", EPP.GetInt("PPT_WeaponA_P2", 1));                              
				EPP.SetInt("PP_WeaponB_P2", EPP.GetInt("PPT_WeaponB_P2", 0));                              
				EPP.SetInt("PP_WeaponC_P2", EPP.GetInt("PPT_WeaponC_P2", 0));                        
				EPP.SetInt("PP_CurrentWeapon_P2", EPP.GetInt("PPT_CurrentWeapon_P2", 1));

			}
			EPP.SetInt("PP_Lives", EPP.GetInt("PPT_Lives", 0));
			EPP.SetInt("PP_CurrentWeapon", EPP.GetInt("PPT_CurrentWeapon", 1));
                          
			EPP.SetInt("PP_PowerUpsNumberPicked", 0);            
			EPP.SetInt("PP_DamageDone", 0);             
			EPP.SetInt("PP_ExtraSpawnedEnemies", 0);              
			EPP.SetInt("PP_LivesLost", 0);
			
			
			if (AManager.ArcadeMode == false) {
				EPP.SetInt("PP_TotalScore", EPP.GetInt("PPT_TotalScore", 0));
			}
		}
		
		EPP.SetInt("PP_ScoreMultiplierNew", 1);
		EPP.SetInt("PPA_TotalEnemiesKilled", AManager.TotalKilledEnemies);
	}
	
	/// <summary>
	/// Gives the same upgrade to the other player in split screen or network play. The player who
	/// picked it up is not changed here, and single player does nothing.
	/// </summary>
	public void UpgradeMachineGun(PlayerController playerControllerWhoPickedPowerUp)
	{
		if (splitScreen || Utils.IsNetworkGame)
		{
			if (playerControllerWhoPickedPowerUp == playerControllerOne)
			{
				playerControllerTwo.UpgradeMachineGunLocal();
			}
			else if (playerControllerWhoPickedPowerUp == playerControllerTwo)
			{
				playerControllerOne.UpgradeMachineGunLocal();
			}
		}		
	}
	
	public void UpgradeFlameThrower(PlayerController playerControllerWhoPickedPowerUp)
	{
		if (splitScreen || Utils.IsNetworkGame)
		{
			if (playerControllerWhoPickedPowerUp == playerControllerOne)
			{
				playerControllerTwo.UpgradeFlameThrowerLocal();
			}
			else if (playerControllerWhoPickedPowerUp == playerControllerTwo)
			{
				playerControllerOne.UpgradeFlameThrowerLocal();
			}
		}
		

	}
	
	public void UpgradeRocketLauncher(PlayerController playerControllerWhoPickedPowerUp)
	{
		if (splitScreen || Utils.IsNetworkGame)
		{
			if (playerControllerWhoPickedPowerUp == playerControllerOne)
			{
				playerControllerTwo.UpgradeRocketLauncherLocal();
			}
			else if (playerControllerWhoPickedPowerUp == playerControllerTwo)
			{
				playerControllerOne.UpgradeRocketLauncherLocal();
			}
		}
		

		
	}
	
	/// <summary>
	/// Loads a head texture by index (0-2 and 6 alive, 3-5 and 7 downed, any other index uses the
	/// index 0 texture) and copies it into a 64x64 block of PlayerOneUI.GuiAtlas: slot 1 at
	/// (192,0), slot 2 at (192,64), slot 3 at (128,64). Apply uploads the change. The source must
	/// be readable and exactly 64x64 for SetPixels to accept 4096 colours.
	/// </summary>
	private void InitCharacterIcon(int currentCharacter, int playerNumber)
	{
		Texture2D headTexture;

		switch (currentCharacter) {

		case 0:
			headTexture = (Texture2D) Resources.Load("Head_Bob", typeof(Texture2D));
			break;
		case 1:
			headTexture = (Texture2D) Resources.Load("Head_JohnGore", typeof(Texture2D));
			break;
		case 2:
			headTexture = (Texture2D) Resources.Load("Head_Scotish", typeof(Texture2D));
			break;
			
		case 3:
			headTexture = (Texture2D) Resources.Load("Head_Bob_Dead", typeof(Texture2D));
			break;
		case 4:
			headTexture = (Texture2D) Resources.Load("Head_JohnGore_Dead", typeof(Texture2D));
			break;
		case 5:
			headTexture = (Texture2D) Resources.Load("Head_Scotish_Dead", typeof(Texture2D));
			break;
		case 6:
			headTexture = (Texture2D) Resources.Load("Head_Santa", typeof(Texture2D));
			break;
		case 7:
			headTexture = (Texture2D) Resources.Load("Head_Santa_Dead", typeof(Texture2D));
			break;
		default:
			headTexture = (Texture2D) Resources.Load("Head_Bob", typeof(Texture2D));
			break;
			
		}
		
		// A missing resource leaves the atlas unchanged. An unknown playerNumber skips the copy
		// but still calls Apply.
		if (headTexture) {
			Color[] headTexturePixels = headTexture.GetPixels();

			switch (playerNumber) {
			case 1:
				PlayerOneUI.GuiAtlas.SetPixels(192, 0, 64, 64, headTexturePixels);
				break;
			case 2:
				PlayerOneUI.GuiAtlas.SetPixels(192, 64, 64, 64, headTexturePixels);
				break;
			//Co-Op player two
			case 3:
				PlayerOneUI.GuiAtlas.SetPixels(128, 64, 64, 64, headTexturePixels);
				break;

			}
			
			
			PlayerOneUI.GuiAtlas.Apply();
		}
	}
	#endregion
	
	#region General Functions
	/// <summary>
	/// Shows the disconnection message with an OK button, hides the other menus and stops time
	/// completely. UpdatePauseMenu then waits for OK in OtherPlayerDisconnected.
	/// </summary>
	void ShowNetworkDisconnectionMenu(string aMessage) {
		if (Utils.PlaystationPhone)
		{
			ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, buttonOkUnderstoodServerClosedNode);
		}
		escapeColliderNode = buttonOkUnderstoodServerClosedNode;
		// Replaces the pause camera's culling mask with the mask given by this shift.
		pauseCamera.cullingMask = 2 << 26;
		PauseMenuGroup.SetActiveRecursively(false);
		statsTextRight.transform.parent.gameObject.SetActiveRecursively(false);
		buttonOkUnderstoodServerClosed.gameObject.SetActiveRecursively(true);
		textDisconnectionMessage.text = aMessage;
		textDisconnectionMessage.gameObject.SetActiveRecursively(true);
		pauseBackground.gameObject.active = true;
		
		Paused = true;
		pauseCamera.enabled = true;
		
		currentPMenuState = PauseMenuState.OtherPlayerDisconnected;
		Time.timeScale = 0f;
		Time.fixedDeltaTime = 0f;
	}
	
	/// <summary>
	/// Unity calls this on the server when a client drops. The player is kept for cleanup after OK.
	/// </summary>
	void OnPlayerDisconnected(NetworkPlayer player)
	{
		playerThatJustGotDisconnected = player;
		ShowNetworkDisconnectionMenu("Client dropped out of the game");
		
	}
	
	/// <summary>
	/// Unity callback on the client. A disconnect the player did not request shows the shut-down
	/// menu; the two log lines only record the reason.
	/// </summary>
	void OnDisconnectedFromServer(NetworkDisconnection info) {
		
		if (Network.isClient) {

			if (!clientRequestedDisconnection) {
				if (info == NetworkDisconnection.LostConnection) {
					Debug.Log("Lost connection to the server");
				}
				else {
					Debug.Log("Successfully diconnected from the server");
				}			
				ShowNetworkDisconnectionMenu("Server shut down");
			}
		}
	}
	
	/// <summary>
	/// Plays the clicked animation on the button's first child; the wait afterwards does nothing
	/// further.
	/// </summary>
	IEnumerator PlayButtonClickedAnimation(Collider button)
	{
		Animation animToPlay = button.transform.GetChild(0).animation;
		animToPlay.Play("clicked");
		yield return new WaitForSeconds(0.3f);
	}
	
	/// <summary>
	/// Network games spawn through InstantiateNetworkPlayers. Local games load each character's
	/// scene additively, with the second character only in split screen. Keys come from PPS_ in
	/// survival and PP_ otherwise.
	/// </summary>
	private void LoadCharacterInLevel() {
		if (Utils.IsNetworkGame)
		{
			InstantiateNetworkPlayers();
		}
		else if (survivalMode)
		{
			currentPlayerOneCharacter = EPP.GetInt("PPS_Character", 0); 
			LoadCharacterAdditive(currentPlayerOneCharacter, 1);
			if (splitScreen)
			{	
				currentPlayerTwoCharacter = EPP.GetInt("PPS_Character_P2", 2);
				LoadCharacterAdditive(currentPlayerTwoCharacter, 2);
			}
		}
		else
		{
			currentPlayerOneCharacter = EPP.GetInt("PP_Character", 0); 
			LoadCharacterAdditive(currentPlayerOneCharacter, 1);
				
			if (splitScreen)
			{
				currentPlayerTwoCharacter = EPP.GetInt("PP_Character_P2", 2); 
				LoadCharacterAdditive(currentPlayerTwoCharacter, 2);
			}
		}
		
			
	}
	/// <summary>
	/// Scene name per character index, with index 0's scene as the fallback, then the matching icon
	/// for that player slot.
	/// </summary>
	private void LoadCharacterAdditive(int currentCharacter, int playerNumber)
	{
		switch (currentCharacter) {
			
		case 0:
			Application.LoadLevelAdditive("Player_Bob");
			break;
		case 1:
			Application.LoadLevelAdditive("Player_John");
			break;
		case 2:
			Application.LoadLevelAdditive("Player_Scotish");
			break;
			
		case 6:
			Application.LoadLevelAdditive("Player_Santa");
			break;
		
		default:
			Application.LoadLevelAdditive("Player_Bob");
			break;
	
		}
		InitCharacterIcon(currentCharacter, playerNumber);
	}
	#endregion
	
	/// <summary>
	/// Shows the loading screen and reloads GamePlay. On a network client CustomLoadLevel loads
	/// nothing, because only the server drives loading.
	/// </summary>
	public void RestartLevel() {
		ShowLoadingScreen();
		CustomLoadLevel("GamePlay");
	}
	
	#region Controller transforms
	public PlayerController PlayerOneController {
		get {
			return playerControllerOne;
		}
	}
	
		public PlayerController PlayerTwoController {
		get {
			return playerControllerTwo;
		}
	}
	
	/// <summary>
	/// Returns null until InitPlayer has assigned the controller.
	/// </summary>
	public Transform PlayerOneTransform {
		get {
			if (playerControllerOne) {
				return playerControllerOne.transform;
			}
			else {
				return null;
			}
		}
	}
	
	public Transform PlayerTwoTransform {
		get {
			if (playerControllerTwo) {
				return playerControllerTwo.transform;
			}
			else {
				return null;
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Reads a weapon loadout from prefs and pushes it into the controller with InitWeaponSlots,
	/// defaulting to the Debug weapons. In story mode player two falls back to player one's keys
	/// before the debug defaults; survival player two does not. The matching controller must
	/// already be set.
	/// </summary>
	public void LoadPlayerPrefs(bool playerOne, bool survivalMode) {
		
		//default settings for tests
		int playerWeaponA = DebugWeaponA;
		int playerWeaponB = DebugWeaponB;
		int playerWeaponC = DebugWeaponC;
		int currentWeapon = 1;
		
		if (survivalMode) {
			if (playerOne)
			{
				playerWeaponA = EPP.GetInt("PPS_WeaponA", DebugWeaponA);
				playerWeaponB = EPP.GetInt("PPS_WeaponB", DebugWeaponB);
				playerWeaponC = EPP.GetInt("PPS_WeaponC", DebugWeaponC);
				currentWeapon = EPP.GetInt("PPS_CurrentWeapon", 1);
				playerControllerOne.InitWeaponSlots(playerWeaponA, playerWeaponB, playerWeaponC, currentWeapon);
			}
			else {
				playerWeaponA = EPP.GetInt("PPS_WeaponA_P2", DebugWeaponA);
				playerWeaponB = EPP.GetInt("PPS_WeaponB_P2", DebugWeaponB);
				playerWeaponC = EPP.GetInt("PPS_WeaponC_P2", DebugWeaponC);
				currentWeapon = EPP.GetInt("PPS_CurrentWeapon_P2", 1);
				playerControllerTwo.InitWeaponSlots(playerWeaponA, playerWeaponB, playerWeaponC, currentWeapon);
			}
		}
		else {
			if (playerOne)
			{
				playerWeaponA = EPP.GetInt("PP_WeaponA", DebugWeaponA);
				playerWeaponB = EPP.GetInt("PP_WeaponB", DebugWeaponB);
				playerWeaponC = EPP.GetInt("PP_WeaponC", DebugWeaponC);
				currentWeapon = EPP.GetInt("PP_CurrentWeapon", 1);
				playerControllerOne.InitWeaponSlots(playerWeaponA, playerWeaponB, playerWeaponC, currentWeapon);
			}
			else {
				playerWeaponA = EPP.GetInt("PP_WeaponA_P2", EPP.GetInt("PP_WeaponA", DebugWeaponA));
				playerWeaponB = EPP.GetInt("PP_WeaponB_P2", EPP.GetInt("PP_WeaponB", DebugWeaponB));
				playerWeaponC = EPP.GetInt("PP_WeaponC_P2", EPP.GetInt("PP_WeaponC", DebugWeaponC));
				currentWeapon = EPP.GetInt("PP_CurrentWeapon_P2", 1);
				playerControllerTwo.InitWeaponSlots(playerWeaponA, playerWeaponB, playerWeaponC, currentWeapon);
			}
		}
	}
	
	
	/// <summary>
	/// Registers a spawned character. In split screen the first call becomes player one (green
	/// circle) and the second player two (blue circle), and the level spawn starts after the
	/// second. Otherwise the first call becomes player one and starts the spawn, and in a network
	/// game a later call becomes the partner. Every call adds the player to AManager.playerList
	/// first.
	/// </summary>
	public void InitPlayer(PlayerController aPlayerController) {
		
		AManager.instance.playerList.Add(new AttackerInfo(aPlayerController.transform, 0f));

		
		if (splitScreen) {
			if (loadedOnePlayer)
			{
				playerControllerTwo = aPlayerController;
				
				PlayerTwoUI.CurrentPlayerController = playerControllerTwo;
				PlayerTwoUI.CurrentPlayerNumber = 2;
				
				playerControllerTwo.FootBallField = footballField;
				playerControllerTwo.CharacterType = currentPlayerTwoCharacter;
				// Split-screen players always use auto-aim.
				playerControllerTwo.ShootStickMode = false;
				playerControllerTwo.FoundPowerUps = EPP.GetInt("PP_PowerUpsNumberPicked", 0);
				playerControllerTwo.TimesDied = EPP.GetInt("PP_LivesLost", 0);
				
				playerControllerTwo.PlayerUI = PlayerTwoUI;
				LoadPlayerPrefs(false, survivalMode);
				
				playerControllerTwo.StartCheckingEnemyTargets();

				// Player two moves with the right pad in split screen, so it is shown as movement
				// pads.
				SetRightStickActive(RightStickMode.Pads);
				
				if (levelStatus) {
					levelStatus.LoadEnvironmentLevel(DebugLevelToLoad);
					StartCoroutine(InitialPlayerSpawn());
				}
				else {
					Debug.LogError("Level Status not set right in Main Controller");
				}
				
				mainCameraController.TargetSecondary = playerControllerTwo.transform;
				if (playerControllerTwo.CircleBlue) {
					playerControllerTwo.CircleBlue.active = true;
				}
				if (playerControllerTwo.CircleGreen) {
					Destroy(playerControllerTwo.CircleGreen);
				}
			}
			else {
				loadedOnePlayer = true;
				playerControllerOne = aPlayerController;
				
				PlayerOneUI.CurrentPlayerController = playerControllerOne;
				PlayerOneUI.CurrentPlayerNumber = 1;
				
				playerControllerOne.FootBallField = footballField;
				playerControllerOne.CharacterType = currentPlayerOneCharacter;
				playerControllerOne.ShootStickMode = false;
				playerControllerOne.FoundPowerUps = EPP.GetInt("PP_PowerUpsNumberPicked", 0);
				playerControllerOne.TimesDied = EPP.GetInt("PP_LivesLost", 0);
				
				playerControllerOne.PlayerUI = PlayerOneUI;
				
				LoadPlayerPrefs(true, survivalMode);
				
				playerControllerOne.StartCheckingEnemyTargets();
                
				SetLeftStickActive(true);
				mainCameraController.Target = playerControllerOne.transform;
				
				if (playerControllerOne.CircleBlue) {
					Destroy(playerControllerOne.CircleBlue);
				}
				if (playerControllerOne.CircleGreen) {
					playerControllerOne.CircleGreen.active = true;
				}
			}
			// Input starts only once both split-screen controllers exist.
			if (playerControllerOne && playerControllerTwo) {
				playersLoadedInLevel = true;
			}
		}
		else {
			if (playerControllerOne == null)
			{
				playerControllerOne = aPlayerController;
				
				PlayerOneUI.CurrentPlayerController = playerControllerOne;
				PlayerOneUI.CurrentPlayerNumber = 1;
				
				playerControllerOne.FootBallField = footballField;
				playerControllerOne.CharacterType = currentPlayerOneCharacter;
                
				mainCameraController.Target = playerControllerOne.transform;
				
				playerControllerOne.ShootStickMode = shootStickMode;
				playerControllerOne.FoundPowerUps = EPP.GetInt("PP_PowerUpsNumberPicked", 0);
				playerControllerOne.TimesDied = EPP.GetInt("PP_LivesLost", 0);
				
				playerControllerOne.PlayerUI = PlayerOneUI;
				
				// Network player one's weapons are loaded when the partner arrives, in the branch
				// below.
				if (!Utils.IsNetworkGame)
				{
				LoadPlayerPrefs(true, survivalMode);
				}
				
				if (shootStickMode) {
					autoAimButton.renderer.material.color = Color.red;
					playerControllerOne.SetAutoAimModeSimple(false);
				}
				else {
					playerControllerOne.SetAutoAimModeSimple(true);
					autoAimButton.renderer.material.color = Color.green;
				}
				// Always true here, since the controller was just assigned.
				if (playerControllerOne) {
					playersLoadedInLevel = true;
				} else {
					Debug.LogError("Player Not Loaded In Level");
				}
				
				if (levelStatus) {
					levelStatus.LoadEnvironmentLevel(DebugLevelToLoad);
					StartCoroutine(InitialPlayerSpawn());
				}
				else {
					Debug.LogError("Level Status not set right in Main Controller");
				}
				
				if (playerControllerOne.CircleBlue) {
					Destroy(playerControllerOne.CircleBlue);
				}
				if (playerControllerOne.CircleGreen) {
					Destroy(playerControllerOne.CircleGreen);
				}
			}
			else if (Utils.IsNetworkGame) {
				// Second Player
				LoadPlayerPrefs(true, survivalMode);
				playerControllerOne.SetAutoAimMode(!shootStickMode);
				
				playerControllerTwo = aPlayerController;
				mainCameraController.TargetSecondary = playerControllerTwo.transform;
				
				// Called after the partner's controller is assigned; it was added to the list at
				// the top of InitPlayer.
				AManager.instance.playerList.ReArrangeList();
				
				if (playerControllerTwo.CircleBlue) {
					Destroy(playerControllerTwo.CircleBlue);
				}
				if (playerControllerTwo.CircleGreen) {
					Destroy(playerControllerTwo.CircleGreen);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Hides the loading overlay. The pause camera stays on if a pause started meanwhile.
	/// </summary>
	public void HideLoadingScreen() {
		if (loadingScreenBackground) {
			
			if (!Paused)
			{
				pauseCamera.enabled = false;
			}
			loadingScreenBackground.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Runs before Start. Sets input devices and menu nodes, reads all mode and option prefs in the
	/// order the UI setup needs, colours the option buttons to match, finds LevelStatus and shows
	/// the loading screen. On Utils.PlaystationPhone it also starts watching the slider state.
	/// </summary>
	void Awake() {
		Utils.SetScreenOrientation(false);
		InitColliderNodes();
		// Built games always use the touch handlers. In the editor a network client is switched to
		// keys.
		if (Application.isEditor == false)
		{
			inputDeviceP1 = InputDevice.iPhone;
			inputDeviceP2 = InputDevice.iPhone;
     	} else if (Utils.IsNetworkGame && Network.isClient) {
			inputDeviceP1 = InputDevice.Keys;
		}
		
		// splitScreen, survivalMode and footballField must be read before InitUIControlsBounds.
		// That method swaps in the co-op UI and picks which UI elements to show.
		splitScreen = (EPP.GetInt("PP_Split_Screen", DebugSplitScreenMode) == 1);
		
		// Falls back to the tagged main camera, which must then carry a SimpleFollowCamera.
		if (!mainCamera)
			mainCamera = Camera.main;
		mainCameraController = (SimpleFollowCamera) mainCamera.GetComponent(typeof (SimpleFollowCamera));
		if (!mainCameraController) {
			Debug.Log("error: no main camera set on iphoneAnalogSticks");
		}
		
		survivalMode = (EPP.GetInt("PPS_Survival_Mode", DebugSurvivalMode) == 1);
		if (survivalMode)
		{
			levelTimeOnLoad = EPP.GetFloat("PPS_TimeLevel", 0f);
		}
		else
		{
			levelTimeOnLoad = EPP.GetFloat("PP_TimeLevel", 0f);
		}

		// Reading the level first lets footballField be known before InitUIControlsBounds uses it.
		currentLevel = EPP.GetInt("PP_CurrentLevel", 1);
		footballField = (currentLevel == 8);
		InitUIControlsBounds();
		
		keepScore = (EPP.GetInt("PP_KeepScore", 0) == 1);
		hard = (EPP.GetInt("PP_Difficulty", 0) == 1);
		
		// Split screen always uses auto-aim, Utils.PlaystationPhone always uses twin-stick, and
		// other builds read PP_AutoAim, where 0 means twin-stick.
		if (splitScreen) {
			ShootStickMode = false;
		}
		else if (Utils.PlaystationPhone)
		{
			shootStickMode = true;
		}
		else if (!Utils.PlaystationPhone) {
			shootStickMode = (EPP.GetInt("PP_AutoAim", 0) == 0);
		}
		else
		{
			shootStickMode = false;
		}
		
		// Rest positions are read after InitUIControlsBounds, so in split screen they come from
		// the co-op sticks.
		LeftStickCenterLocalPosition = LeftStick.localPosition;
		RightStickCenterLocalPosition = RightStick.localPosition;
		
		Utils.musicOn = (EPP.GetInt("PP_MusicOn", 1) == 1);
		Utils.sfxOn = (EPP.GetInt("PP_SfxOn", 1) == 1);
		vfxOn = (EPP.GetInt("PP_VfxOn", 1) == 1);
		showPads = (EPP.GetInt("PP_ShowPads", 1) == 1);
		// Moving pads default off here; the options toggle that turns fixedPads off defaults it
		// on.
		movingPads = (EPP.GetInt("PP_MovingPads", 0) == 1);
		
		fixedPads = (EPP.GetInt("PP_FixedPads", 0) == 1);
		
		if (movingPads) {
			movingPadsButton.renderer.material.color = Color.green;
		} else {
			movingPadsButton.renderer.material.color = Color.red;
		}
		// fixedPads takes priority and forces movingPads off.
		if (fixedPads) {
			movingPads = false;
			fixedPadsButton.renderer.material.color = Color.green;
		} else {
			fixedPadsButton.renderer.material.color = Color.red;
		}
		if (Utils.musicOn) {
			mainCameraController.StartMusic();
			musicButton.renderer.material.color = Color.green;
		} else {
			mainCameraController.StopMusic();
			musicButton.renderer.material.color = Color.red;
		}
		
		if (vfxOn) {
			VoiceManager.VfxOn = true;
			vfxButton.renderer.material.color = Color.green;
		} else {
			VoiceManager.VfxOn = false;
			vfxButton.renderer.material.color = Color.red;
		}
		
		// With sfx off the vfx button is shown red and disabled, and voice effects are muted
		// whatever PP_VfxOn says.
		if (Utils.sfxOn) {
			sfxButton.renderer.material.color = Color.green;
			vfxButActive = true;
		} else {
			sfxButton.renderer.material.color = Color.red;
			vfxButton.renderer.material.color = Color.red;
			vfxButActive = false;
			VoiceManager.VfxOn = false;
		}
		
		
		
		levelStatus = (LevelStatus) FindObjectOfType(typeof(LevelStatus));
		
		if (!levelStatus) {
			Debug.Log("No link to Level Status");
		}
		
		ShowLoadingScreen();
        // The slider watch needs the Android configuration link first.
        if(Utils.PlaystationPhone)
        {
			InitAndroidConfigLink();
			StartCoroutine(CheckForPhoneSlidedStatus());
        }
	}
	
	#region Initializations
	/// <summary>
	/// Builds the directional navigation graph for the menu buttons after clearing ColliderNode's
	/// list. Links mirror each other: when A's second slot is B, B's first slot is A, and the third
	/// and fourth slots pair up the same way. The four pause buttons form a loop, while the options
	/// grid, yes/no and retry/quit pairs stop at their edges.
	/// </summary>
	private void InitColliderNodes()
	{
		ColliderNode.ClearColliderNodesList();
		resumeButtonNode = new ColliderNode(resumeButton);
		restartButtonNode = new ColliderNode(restartButton);
		optionsButtonNode = new ColliderNode(optionsButton);
		quitButtonNode = new ColliderNode(quitButton);
		musicButtonNode = new ColliderNode(musicButton);
		sfxButtonNode = new ColliderNode(sfxButton);
		showPadsButtonNode = new ColliderNode(showPadsButton);

		
		autoAimButtonNode = new ColliderNode(autoAimButton);
		vfxButtonNode = new ColliderNode(vfxButton);
		optionsBackButtonNode = new ColliderNode(optionsBackButton);
		buttonOkUnderstoodServerClosedNode = new ColliderNode(buttonOkUnderstoodServerClosed);
		buttonSurvivalRetryNode = new ColliderNode(buttonSurvivalRetry);
		buttonSurvivalQuitNode = new ColliderNode(buttonSurvivalQuit);
		buttonYesConfirmNode = new ColliderNode(buttonYesConfirm);
		buttonNoConfirmNode = new ColliderNode(buttonNoConfirm);
		
		sfxButtonNode.SetNeighbours(null, optionsBackButtonNode, null, musicButtonNode);
		musicButtonNode.SetNeighbours(null, autoAimButtonNode, sfxButtonNode, vfxButtonNode);
		vfxButtonNode.SetNeighbours(null, showPadsButtonNode, musicButtonNode, null);
		optionsBackButtonNode.SetNeighbours(sfxButtonNode, null, null, autoAimButtonNode);
		autoAimButtonNode.SetNeighbours(musicButtonNode, null, optionsBackButtonNode, showPadsButtonNode);
		showPadsButtonNode.SetNeighbours(vfxButtonNode, null, autoAimButtonNode, null);
		
		resumeButtonNode.SetNeighbours(quitButtonNode, restartButtonNode, null, null);
		restartButtonNode.SetNeighbours(resumeButtonNode, optionsButtonNode, null, null);
		optionsButtonNode.SetNeighbours(restartButtonNode, quitButtonNode, null, null);
		quitButtonNode.SetNeighbours(optionsButtonNode, resumeButtonNode, null, null);
		
		buttonYesConfirmNode.SetNeighbours(null, null, null, buttonNoConfirmNode);
		buttonNoConfirmNode.SetNeighbours(null, null, buttonYesConfirmNode, null);
		
		buttonSurvivalQuitNode.SetNeighbours(null, null, buttonSurvivalRetryNode, null);
		buttonSurvivalRetryNode.SetNeighbours(null, null, null, buttonSurvivalQuitNode);
		
		// Initial focus before any menu opens; each menu sets its own focus when shown.
		currentColliderNode = buttonYesConfirmNode;
	}
	#endregion
	
	/// <summary>
	/// Hides every menu group and shows the loading background through the pause camera.
	/// HideLoadingScreen undoes the background part.
	/// </summary>
	public void ShowLoadingScreen() {
		buttonYesConfirm.transform.parent.gameObject.SetActiveRecursively(false);
		PauseMenuGroup.SetActiveRecursively(false);
		statsTextRight.transform.parent.gameObject.SetActiveRecursively(false);
		buttonSurvivalRetry.transform.parent.gameObject.SetActiveRecursively(false);
		if (loadingScreenBackground) {
			loadingScreenBackground.gameObject.SetActiveRecursively(true);
			pauseCamera.gameObject.active = true;
			pauseCamera.enabled = true;
		}
	}
	
	/// <summary>
	/// Outside split screen, shows the left pad when showPads is on and picks the right control
	/// from the weapon mode: none, the attack stick for melee, and the pads or attack stick for
	/// ranged depending on ShootStickMode. With the slider open on Utils.PlaystationPhone all pads
	/// are hidden whatever the rest says.
	/// </summary>
	public void ShowPads() {
		if (!splitScreen) {
			if (showPads) {
				
				SetLeftStickActive(true);
				showPadsButton.renderer.material.color = Color.green;
				
				switch (playerControllerOne.currentWeaponMode()) 
				{
					
				case PlayerController.WeaponMode.None:
					SetRightStickActive(RightStickMode.None);
					break;
				case PlayerController.WeaponMode.Melee:
					SetRightStickActive(RightStickMode.AttackStick);
					break;
				case PlayerController.WeaponMode.Ranged:
				
					if (Utils.PlaystationPhone)
					{
						SetRightStickActive(RightStickMode.Pads);
					}
					else if (ShootStickMode) {
						SetRightStickActive(RightStickMode.Pads);
					}
					else {
						
						SetRightStickActive(RightStickMode.AttackStick);
					}
					break;
				}
				
				
				
				
			} else {
				SetLeftStickActive(false);
				SetRightStickActive(RightStickMode.None);
				showPadsButton.renderer.material.color = Color.red;
			}
		}
		
		if ((Utils.PlaystationPhone && PSPhoneSlided))
		{
			SetLeftStickActive(false);
			SetRightStickActive(RightStickMode.None);
		}
	}

	/// <summary>
	/// Which right-side control is visible. The stick and its base always change together, and the
	/// attack stick is the opposite of them.
	/// </summary>
	private enum RightStickMode
	{
		None = 0,
		AttackStick = 1,
		Pads = 2
	}
	/// <summary>
	/// AttackStick may be unassigned; the stick and pad must be assigned.
	/// </summary>
	private void SetRightStickActive(RightStickMode rightStickMode)
	{
		switch(rightStickMode)
		{
		case RightStickMode.None:
			RightStick.gameObject.active = false;
			RightControlPad.gameObject.active = false;
			if (AttackStick)
			{
				AttackStick.gameObject.active = false;
			}
			break;
		case RightStickMode.AttackStick:
			RightStick.gameObject.active = false;
			RightControlPad.gameObject.active = false;
			if (AttackStick)
			{
				AttackStick.gameObject.active = true;
			}
			break;
		case RightStickMode.Pads:
			RightStick.gameObject.active = true;
			RightControlPad.gameObject.active = true;
			if (AttackStick)
			{
				AttackStick.gameObject.active = false;
			}
			break;
		}
	}
	
	/// <summary>
	/// Knob and base are always shown or hidden together.
	/// </summary>
	private void SetLeftStickActive(bool active)
	{
		LeftStick.gameObject.active = active;
		LeftControlPad.gameObject.active = active;
	}
	
	/// <summary>
	/// Closes the shop. A normal exit on a network client first sends its prefs and each PPWS flag
	/// to the server. A normal exit then reloads both players' loadouts from prefs before
	/// SavePPStats writes them back. forcedExit skips the syncing, the reload and the save.
	/// </summary>
	public void HideWeaponsShop(bool forcedExit) {
		
		Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
		
		if (Utils.IsNetworkGame && !forcedExit && Network.isClient)
		{		
			Utils.SendPrefsFromClientToServer(LevelStateMachine.networkView, Utils.PrefsMode.WeaponsUpdateSurvival);
			for (int i = 2; i < 25; i++) {
				LevelStateMachine.networkView.RPC("SendPrefsToServerPurchasedWeaponsSurvivalRPC", RPCMode.Others, i, EPP.GetInt("PPWS_Weapon" + i, 0));
			}	
		}
		shopButtonActive = false;
		
		if (ShopEnterButton)
		{
			ShopEnterButton.active = false;
		}
		if (CO_ShopEnterButton)
		{
			CO_ShopEnterButton.active = false;
		}
		
		if (!forcedExit)
		{
			LoadPlayerPrefs(true, survivalMode);
			if (splitScreen)
			{
				LoadPlayerPrefs(false, survivalMode);
			}
		}
		// weaponsShop must exist when this runs.
		weaponsShop.gameObject.SetActiveRecursively(false);
		if (!forcedExit)
		{
			SavePPStats();
		}
		weaponsShopMenu = false;
		ResumeFromPause();
	}
	
	/// <summary>
	/// Places players once the level is ready. Story levels wait for the additive environment, then
	/// use the respawn point: the server one unit right and the client one unit left online, or the
	/// two split-screen players one unit either side. Survival and football use fixed positions
	/// offline. Network games then wait for the partner and, one second later, turn on its position
	/// interpolation.
	/// </summary>
	private IEnumerator InitialPlayerSpawn() {
		if (!footballField && !survivalMode) {
			while (!levelStatus.AdditiveLevelLoaded) {
				yield return null;
			}
				
			Transform respawnPoint = levelStatus.GetCurrentRespawnPoint();
			
			if (respawnPoint) {
				if (Utils.IsNetworkGame) {
					if (Network.isServer) {
						playerControllerOne.TeleportTo(respawnPoint.position + Vector3.right);
					}
					else {
						playerControllerOne.TeleportTo(respawnPoint.position + Vector3.left);
					}
				}
				else {
					if (splitScreen)
					{
						playerControllerOne.TeleportTo(respawnPoint.position + Vector3.left);
						if (playerControllerTwo) {
							playerControllerTwo.TeleportTo(respawnPoint.position + Vector3.right);
							// Turns the respawn point's forward x and z into a 2D facing
							// direction.
							playerControllerTwo.LookingDirection = (Vector2) new Vector3(respawnPoint.forward.x, respawnPoint.forward.z);
						}
					}
					else { 
						playerControllerOne.TeleportTo(respawnPoint.position);
					}
					playerControllerOne.LookingDirection = (Vector2) new Vector3(respawnPoint.forward.x, respawnPoint.forward.z);
				}
				
				if (splitScreen) {
					mainCameraController.TeleportTo((playerControllerOne.Position + playerControllerTwo.Position)/2);
				}
				else {
					mainCameraController.TeleportTo(playerControllerOne.Position);
				}
			}
			else {
				Debug.LogError("respawn point not found in iPhoneAnalogSticks");
			}
		}
		else if (!Utils.IsNetworkGame) {
			playerControllerOne.TeleportTo(new Vector3(-3.2f, 0, 0));
			if (playerControllerTwo) {
				playerControllerTwo.TeleportTo(new Vector3(-0.12f, 0, -0.85f));
			}
			if (splitScreen) {
				mainCameraController.TeleportTo((playerControllerOne.Position + playerControllerTwo.Position)/ 2);
			}
			else {
				mainCameraController.TeleportTo(playerControllerOne.Position);
			}
		}
		// Partner interpolation starts only after the partner exists and one second has passed.
		if (Utils.IsNetworkGame) {
			while (playerControllerTwo == null) {
				yield return null;
			}
			// for Co-Op online is based on interpolation
			yield return new WaitForSeconds(1f);
			NetworkPlayerStatesSync npss = (NetworkPlayerStatesSync) playerControllerTwo.GetComponent(typeof (NetworkPlayerStatesSync));
			npss.lerpTowardsPosition = true;
		}
	}
	
	/// <summary>
	/// Closes every pause group and the confirm dialog, then restores time.
	/// </summary>
	public void ResumeGameFromPauseMenu() {
		Utils.PlayClipAtPoint(menuClickBack, mainCamera.transform.position);
		
		buttonNoConfirm.transform.parent.gameObject.SetActiveRecursively(false);
		OptionsMenuGroup.SetActiveRecursively(false);
		PauseMenuGroup.SetActiveRecursively(false);
		pauseBackground.gameObject.active = false;
		ResumeFromPause();
	}
	
	/// <summary>
	/// Time is restored before the restart and prefs are reset before it. Online, the other peer is
	/// told to reset its prefs first.
	/// </summary>
	private void RestartLevelFromPauseMenu() {
		Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
		
		PauseMenuGroup.SetActiveRecursively(false);
		pauseBackground.gameObject.active = false;
		ResumeFromPause();
		ResetPlayerPrefsRestartLevel();
		if (Utils.IsNetworkGame) {
			levelStatus.networkView.RPC("ResetPrefsForLevelRestartRPC", Utils.OtherNetworkPlayer);
			RestartLevel();
		}
		else {
			RestartLevel();
		}
	}
	
	/// <summary>
	/// The request flag is set before disconnecting so the disconnect callback stays quiet.
	/// Survival progress is saved so the run can be read back later.
	/// </summary>
	private void QuitLevelFromPauseMenu() {
		clientRequestedDisconnection = true;
		Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
		
		PauseMenuGroup.SetActiveRecursively(false);
		pauseBackground.gameObject.active = false;
		ResumeFromPause();
		if (survivalMode)
		{
			SavePPStats();
		}
		LevelStatus.otherPlayerFinishedLoading = false;
		Utils.DisconnectFromServer();
		ResumeFromPause();
		Utils.LoadApplicationLevel("MainMenu");
	}
	
	/// <summary>
	/// Opens or closes the yes/no dialog through its parent object. Focus goes to Yes and back maps
	/// to No, and pauseBob is hidden while the dialog is open.
	/// </summary>
	private void ActivateConfirmMenu(bool open, string aMessage) {
		if (Utils.PlaystationPhone)
		{
			ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, buttonYesConfirmNode);
		}
		escapeColliderNode = buttonNoConfirmNode;
		
		
		buttonNoConfirm.transform.parent.gameObject.SetActiveRecursively(open);
		textMeshConfirmMessage.text = aMessage;
		pauseBob.active = !open;
	}
	
	/// <summary>
	/// Online only the server starts loading; the client just clears the loaded flag and waits for
	/// the server's RPC.
	/// </summary>
	private void CustomLoadLevel(string levelToLoad) {
		if (Utils.IsNetworkGame) {
			LevelStatus.otherPlayerFinishedLoading = false;
			if (Network.isServer) {
				NetworkLoadLevelFromGameplay(levelToLoad);
			}
		}
		else {
			Utils.LoadApplicationLevel(levelToLoad);
		}
	}
	
	/// <summary>
	/// Server-side level change: show loading screens on both peers, hide characters everywhere,
	/// then wait for both sides to report before CS_LoadLevel goes to all.
	/// </summary>
	private void NetworkLoadLevelFromGameplay(string levelToLoad) {
		if (!startedLevelLoad && Network.isServer)	{
			startedLevelLoad = true;
			playersAreHiddenOnServer = false;
			playersAreHiddenOnClient = false;
			ShowLoadingScreen();
			levelStatus.networkView.RPC("C_ShowLoadingScreen", RPCMode.Others);
			levelStatus.networkView.RPC("CS_HidePlayerCharacters", RPCMode.All);
			StartCoroutine(WaitUntilBothDevicesHaveThePlayersHidden(levelToLoad));
		}
	}
	
	/// <summary>
	/// have to wait until both players have their characters hidden
	/// </summary>
	public void CheckIfPlayerCharactersAreHidden() {
		// Starts the per-device wait for the local player object to go inactive.
		StartCoroutine(WaitUntilBothPlayerCharactersAreHidden());
	}
	
	/// <summary>
	/// Dirty fix because of the player hiding implementation :(
	/// </summary>
	/// <returns>
	/// end of frame
	/// </returns>
	private IEnumerator WaitUntilBothPlayerCharactersAreHidden() {
		Debug.Log("Started waiting until both player characters are hidden");
		//This equals: while (PlayerOneController.gameObject.active)
		//but the client might not have PlayerOneController instantiated when this
		//function is called. This is why we directly use the objects references.
		
		while (playerControllerOne.gameObject.active) {
			yield return null;
		}
		// The server marks itself as done; the client reports to the server through an RPC.
		if (Network.isServer) {
			Debug.Log("Both player characters are hidden on server");
			PlayersAreHiddenOnServer = true;
		}
		else {
			Debug.Log("Both player characters are hidden on client");
			levelStatus.networkView.RPC("S_OtherDeviceFinishedHidingPlayers", Utils.OtherNetworkPlayer);
		}
	}
	
	/// <summary>
	/// have to wait until both players have their characters hidden
	/// syncing reason
	/// </summary>
	/// <param name="levelToLoad">
	/// A <see cref="System.String"/>
	/// </param>
	/// <returns>
	/// A <see cref="IEnumerator"/>
	/// </returns>
	private IEnumerator WaitUntilBothDevicesHaveThePlayersHidden(string levelToLoad) {
		Debug.Log("Started waiting until both devices have the players hidden");
		// Only the server waits; on a client the coroutine ends at once. The check runs every
		// frame until both flags are set.
		if (Network.isServer) {
			while (!playersAreHiddenOnClient || !playersAreHiddenOnServer) {
				yield return null;
			}
			levelStatus.networkView.RPC("CS_LoadLevel", RPCMode.All, levelToLoad);
		}
	}
	
	/// <summary>
	/// Pause-time input. Movement is zeroed, the shop takes all input while open, and otherwise
	/// InputGUI finds the hit collider, which the switch on currentPMenuState turns into a menu
	/// action. On Utils.PlaystationPhone the Pause, Return and Menu keys resume at once.
	/// </summary>
	private void UpdatePauseMenu() {
		playerControllerOne.MovementDirection = Vector2.zero;
		
		if (weaponsShopMenu) {
			weaponsShop.UpdateTouch();
		} else {
			if (Utils.PlaystationPhone)
			{
				if (Input.GetKeyDown(KeyCode.Pause) ||
					Input.GetKeyDown(KeyCode.Return) ||
					Input.GetKeyDown(KeyCode.Menu))
				{
					if (Utils.IsNetworkGame) {
						levelStatus.StartResumeGameFromPauseMenuRPC();
					}
					ResumeGameFromPauseMenu();
					return;
				}
			}
			
			if (Utils.PlaystationPhone)
			{
			// Navigation-aware version: it moves currentColliderNode with directional input and
			// plays the switch sound.
			InputGUI.CheckForInputActivity(pauseCamera, ref currentColliderNode, escapeColliderNode, cameraAudioSource, soundMenuSwitchButton);
			}
			else
			{
				InputGUI.CheckForInputActivity(pauseCamera, escapeColliderNode);
			}
			
			if (InputGUI.inputActivity) {
				Collider aCollider = InputGUI.hitCollider;
				
				//Pause menu state depending actions
				switch (currentPMenuState) {
				// Main pause menu: resume, open the restart or quit confirms, or go to the options
				// grid.
				case PauseMenuState.PauseMenu:
					if (resumeButton == aCollider) {
						if (Utils.IsNetworkGame) {
							levelStatus.StartResumeGameFromPauseMenuRPC();
						}
						ResumeGameFromPauseMenu();
					}
					else if (restartButton == aCollider) {
						ActivateConfirmMenu(true, "Are you sure\nyou want to\nrestart?");
						currentPMenuState = PauseMenuState.ConfirmRestartLevel;
					}
					else if (optionsButton == aCollider) {
						if (Utils.PlaystationPhone)
						{
							ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, sfxButtonNode);
						}
						escapeColliderNode = optionsBackButtonNode;
						
						
						Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
						PauseMenuGroup.SetActiveRecursively(false);
						OptionsMenuGroup.SetActiveRecursively(true);
						currentPMenuState = PauseMenuState.OptionsMenu;
						
						if (Utils.PlaystationPhone)
						{
						autoAimButton.gameObject.SetActiveRecursively(false);
						}
						
						// With fixedPads on, the moving-pads option is hidden because it cannot
						// apply.
						if (fixedPads) {
							movingPadsButton.gameObject.SetActiveRecursively(false);
						}
					}
					else if (quitButton == aCollider) {
						ActivateConfirmMenu(true, "Are you sure\nyou want to\nquit to menu?");
						currentPMenuState = PauseMenuState.ConfirmQuit;
					}
					break;
				// Options grid. Each toggle saves its key and recolours its button: green for on,
				// red for off.
				case PauseMenuState.OptionsMenu:
					if (autoAimButton == aCollider) {
						
						if (Utils.PlaystationPhone == false)
						{
							Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
							SwitchAutoAimMode();
						}
					}
					else if (musicButton == aCollider) {
						Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
						if (Utils.musicOn) {
							EPP.SetInt("PP_MusicOn", 0);
							Utils.musicOn = false;
							mainCameraController.StopMusic();
							musicButton.renderer.material.color = Color.red;
						} else {
							EPP.SetInt("PP_MusicOn", 1);
							Utils.musicOn = true;
							mainCameraController.StartMusic();
							musicButton.renderer.material.color = Color.green;
						}
					}
					else if (sfxButton == aCollider) {
						Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
						if (Utils.sfxOn) {
							EPP.SetInt("PP_SfxOn", 0);
							Utils.sfxOn = false;
							sfxButton.renderer.material.color = Color.red;
							vfxButton.renderer.material.color = Color.red;
							vfxButActive = false;
							VoiceManager.VfxOn = false;
						} else {
							EPP.SetInt("PP_SfxOn", 1);
							Utils.sfxOn = true;
							vfxButActive = true;
							sfxButton.renderer.material.color = Color.green;
							if (vfxOn) {
								vfxButton.renderer.material.color = Color.green;
								VoiceManager.VfxOn = true;
							}
							else {
								vfxButton.renderer.material.color = Color.red;
								VoiceManager.VfxOn = false;
							}
						}
					}
					else if (showPadsButton == aCollider) {
						Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
						if (showPads) {
							EPP.SetInt("PP_ShowPads", 0);
							showPads = false;
							SetLeftStickActive(false);
							SetRightStickActive(RightStickMode.None);
							showPadsButton.renderer.material.color = Color.red;
						} else {
							EPP.SetInt("PP_ShowPads", 1);
							showPads = true;
							ShowPads();
							showPadsButton.renderer.material.color = Color.green;
						}
					}
					else if (movingPadsButton.gameObject.active && movingPadsButton == aCollider) {
						Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
						if (movingPads) {
							EPP.SetInt("PP_MovingPads", 0);
							movingPads = false;
							movingPadsButton.renderer.material.color = Color.red;
						} else {
							EPP.SetInt("PP_MovingPads", 1);
							movingPads = true;
							movingPadsButton.renderer.material.color = Color.green;
						}
					}
					else if (fixedPadsButton == aCollider) {
						// Turning fixedPads on snaps both pads to their initial centres (the right
						// pad only in twin-stick mode) and refreshes the visible controls. Turning
						// it off restores movingPads from PP_MovingPads, defaulting to 1 here.
						Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
						if (fixedPads) {
							
							EPP.SetInt("PP_FixedPads", 0);
							fixedPads = false;
							movingPads = (EPP.GetInt("PP_MovingPads", 1) == 1);
							movingPadsButton.gameObject.SetActiveRecursively(true);
							if (movingPads) {
								movingPadsButton.renderer.material.color = Color.green;
							} else {
								movingPadsButton.renderer.material.color = Color.red;
							}
							fixedPadsButton.renderer.material.color = Color.red;
						}
						else {
							EPP.SetInt("PP_FixedPads", 1);
							fixedPads = true;
							movingPads = false;
							
							// Uses the same depth constant as every other left-stick placement in
							// this class.
							LeftStick.position = mainCamera.ScreenToWorldPoint(new Vector3(initialLeftStickCenter.x, initialLeftStickCenter.y, 0.304062f));
							LeftControlPad.position = LeftStick.position;
							LeftStickCenterLocalPosition = LeftStick.localPosition;
							leftStickCenter = initialLeftStickCenter;
							
							if (ShootStickMode)
							{
								RightStick.position = mainCamera.ScreenToWorldPoint(new Vector3(initialRightStickCenter.x, initialRightStickCenter.y,  0.304081f));
								RightControlPad.position = RightStick.position;
								RightStickCenterLocalPosition = RightStick.localPosition;
								rightStickCenter = initialRightStickCenter;
							}
							
							movingPadsButton.gameObject.SetActiveRecursively(false);
							fixedPadsButton.renderer.material.color = Color.green;
							
							
							
							ShowPads();
						}
					}
					else if (vfxButton == aCollider && vfxButActive) {
						Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
						if (vfxOn) {
							EPP.SetInt("PP_VfxOn", 0);
							vfxOn = false;
							VoiceManager.VfxOn = false;
							vfxButton.renderer.material.color = Color.red;
						} else {
							EPP.SetInt("PP_VfxOn", 1);
							vfxOn = true;
							VoiceManager.VfxOn = true;
							// A taunt plays right away as a sample when voice effects are turned
							// on.
							VoiceManager.instance.PlayRandomTaunt();
							vfxButton.renderer.material.color = Color.green;
						}
					}
					else if (optionsBackButton == aCollider) {
						Utils.PlayClipAtPoint(menuClickBack, mainCamera.transform.position);
						ShowPauseMainMenu();
						OptionsMenuGroup.SetActiveRecursively(false);
					}
					break;
				// A tap while the stats are still being shown only sets skipStats. After they
				// finish, a tap moves on to StoryEnd on level 7 and to LevelSelectMenu otherwise.
				// Online only the server loads, and the client appends a waiting note once.
				case PauseMenuState.StoryStatsMenu:
					
					if (!finishedShowingStats) {
						if (!skipStats)
						{
							skipStats = true;
						}
					}
					else if (currentLevel == 7 ) {
						if (Utils.IsNetworkGame) {
							if (Network.isServer) {
								NetworkLoadLevelFromGameplay("StoryEnd");
							}
							else if (!displayedWaitingForServer)
							{
								
								statsTextLeft.gameObject.active = true;
								statsTextLeft.text += "\n\nWaiting for server";
								displayedWaitingForServer = true;
							}
						}
						else {
							Utils.LoadApplicationLevel("StoryEnd");
						}
					}
					else {
						if (Utils.IsNetworkGame) {
							if (Network.isServer) {
								NetworkLoadLevelFromGameplay("LevelSelectMenu");
							}
							else if (!displayedWaitingForServer)
							{
								
								statsTextLeft.gameObject.active = true;
								statsTextLeft.text += "\n\nWaiting for server";
								displayedWaitingForServer = true;
							}
						}
						else {
							Utils.LoadApplicationLevel("LevelSelectMenu");
						}
					}
					break;
				// Same skip rule. Retry resets survival prefs and reloads, or online asks the
				// server. Quit disconnects and returns to MainMenu.
				case PauseMenuState.SurvivalStatsMenu:
					if (!finishedShowingStats)
					{
						if (!skipStats)
						{
						skipStats = true;
						}
					}
					else if (buttonSurvivalRetry == aCollider) {
						Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
						ResumeFromPause();
						pauseBackground.gameObject.active = false;
						statsSurvivalEndText.gameObject.active = false;
						buttonSurvivalRetry.gameObject.SetActiveRecursively(false);
						buttonSurvivalQuit.gameObject.SetActiveRecursively(false);
						ResetPlayerPrefsRestartLevel();
						
						// The server restarts both peers itself; a client sends the restart
						// request to the server.
						if (Utils.IsNetworkGame) {
							if (Network.isServer) {
								levelStatus.networkView.RPC("ResetPrefsForLevelRestartRPC", Utils.OtherNetworkPlayer);
								RestartLevel();
							}
							else {
								levelStatus.networkView.RPC("ClientRequestsLevelRestartRPC", Utils.OtherNetworkPlayer);
							}
						}
						else {
							RestartLevel();
						}
					}
					else if (buttonSurvivalQuit == aCollider) {
						Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
						LevelStatus.otherPlayerFinishedLoading = false;
						Utils.DisconnectFromServer();
						Utils.LoadApplicationLevel("MainMenu");
					}
					break;
				case PauseMenuState.OtherPlayerDisconnected:
					if (aCollider == buttonOkUnderstoodServerClosed) {
						StartCoroutine(OtherPlayerDisconnectedAndOkPressed());
					}
					break;
				// Restart confirmed. A network client only asks the server and waits in
				// WaitingForServerConfirmationToRestart. The server and offline games restart at
				// once.
				case PauseMenuState.ConfirmRestartLevel:
					if (aCollider == buttonYesConfirm) {
						ActivateConfirmMenu(false, "Waiting for server\nconfirmation");
						if (Utils.IsNetworkGame) {
							if (Network.isClient) {
								textMeshConfirmMessage.gameObject.active = true;
								pauseBob.active = false;
								currentPMenuState = PauseMenuState.WaitingForServerConfirmationToRestart;
								levelStatus.networkView.RPC("ClientRequestsLevelRestartRPC", Utils.OtherNetworkPlayer);
							}
							else {
								RestartLevelFromPauseMenu();
							}
						}
						else {
							RestartLevelFromPauseMenu();
						}
					}
					else if (aCollider == buttonNoConfirm) {
						ActivateConfirmMenu(false, string.Empty);
						ShowPauseMainMenu();
					}
					break;
				case PauseMenuState.ConfirmQuit:
					if (aCollider == buttonYesConfirm) {
						ActivateConfirmMenu(false, string.Empty);
						QuitLevelFromPauseMenu();
					}
					else if (aCollider == buttonNoConfirm) {
						ActivateConfirmMenu(false, string.Empty);
						ShowPauseMainMenu();
					}
					break;
				// Server side of a client's restart request: Yes resets and restarts both peers,
				// No sends the denial back.
				case PauseMenuState.ConfirmClientRequestToRestartLevel:
					if (aCollider == buttonYesConfirm) {
						ActivateConfirmMenu(false, "Waiting for server\nconfirmation");
						ResumeFromPause();
						
						ResetPlayerPrefsRestartLevel();
						levelStatus.networkView.RPC("ResetPrefsForLevelRestartRPC", Utils.OtherNetworkPlayer);
						RestartLevel();
					}
					else if (aCollider == buttonNoConfirm) {
						levelStatus.networkView.RPC("ClientRestartRequestDeniedRPC", Utils.OtherNetworkPlayer);
						ActivateConfirmMenu(false, string.Empty);
						ShowPauseMainMenu();
					}
					break;
				case PauseMenuState.WaitingForServerConfirmationToRestart:
					break;
				}
			}
			
			// Runs every paused frame, after any click handling.
			InputGUI.HandleMouseHoveringEvents(pauseCamera, this);
		}
	}
	
	/// <summary>
	/// Undoes the time freeze. fixedDeltaTime goes to 0.033 s, not to a value saved before pausing.
	/// </summary>
	public void ResumeFromPause() {
		Time.timeScale = 1f;
		Time.fixedDeltaTime = 0.033f;
		Paused = false;
	}
	
	/// <summary>
	/// Waits 10 frames; yield null still advances while timeScale is 0. It then clears the dropped
	/// player's buffered RPCs and objects before disconnecting and returning to MainMenu.
	/// </summary>
	private IEnumerator OtherPlayerDisconnectedAndOkPressed() {
		int count = 0;
		
		while (count < 10) {
			yield return null;
			count++;
		}
		
		Network.RemoveRPCs(playerThatJustGotDisconnected);
		Network.DestroyPlayerObjects(playerThatJustGotDisconnected);
		
		LevelStatus.otherPlayerFinishedLoading = false;
		Utils.DisconnectFromServer();
		ResumeFromPause();
		Utils.LoadApplicationLevel("MainMenu");
	}
	
	#region Touch input
	/// <summary>
	/// Split-screen touch on one device. Left-half touches control player one and right-half
	/// touches player two. The first free finger on a half places a floating pad where it lands,
	/// and another finger on the same half fires. Weapon rects, pause and revive are checked before
	/// any stick claim.
	/// </summary>
	private void UpdateSplitScreen() {
		if (Paused) {
			UpdatePauseMenu();
		} else {
			
			int nbTouch = Input.touchCount;
			
			if (Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.Escape)) {
				if (Utils.IsNetworkGame) {
					if (LevelStatus.otherPlayerFinishedLoading) {
						levelStatus.StartEnterPauseMenuRPC();
						EnterPauseMenu();
					}
				}
				else {
					EnterPauseMenu();
				}
			}
			
			// With no fingers down both players stop firing and moving, which clears any state
			// left from a missed release.
			if (nbTouch == 0) {
				if (playerControllerOne.Shooting) {
					playerControllerOne.StopShooting();
					Debug.Log("stoped shooting because touch count == 0");
				}
				
				playerControllerOne.MovementDirection = Vector2.zero;
				
				if (playerControllerTwo.Shooting) {
					playerControllerTwo.StopShooting();
				}
				
				playerControllerTwo.MovementDirection = Vector2.zero;
			}
			
			for (int i = 0; i < nbTouch; ++i) {
				touch = Input.GetTouch(i);
				touchPosition = touch.position;
				
				if (touch.phase == TouchPhase.Began) {
					if (GUIPauseButtonActive && pauseMenuBounds.Contains(touchPosition)) {
						EnterPauseMenu();
					}
					else if (revivePossible && reviveButtonBounds.Contains(touchPosition)) {
						StopCoroutine("RevivePressedTimer");
						StartCoroutine("RevivePressedTimer");
					} else if (leftHalfScreenBounds.Contains(touchPosition) && playerControllerOne.IsControllable) {
						if (playerControllerOne.WeaponA > 0 && weaponABounds.Contains(touchPosition)) {
							if (playerControllerOne.CurrentWeapon != 1) {
								playerControllerOne.SwitchWeapon(1);
								PlayerOneUI.UpdateWeaponTextureAtlas();
							}
						} else if (playerControllerOne.WeaponB > 0 && weaponBBounds.Contains(touchPosition)) {
							if (playerControllerOne.CurrentWeapon != 2) {
								playerControllerOne.SwitchWeapon(2);
								PlayerOneUI.UpdateWeaponTextureAtlas();
							}
						} else if (playerControllerOne.WeaponC > 0 && weaponCBounds.Contains(touchPosition)) {
							if (playerControllerOne.CurrentWeapon != 3) {
								playerControllerOne.SwitchWeapon(3);
								PlayerOneUI.UpdateWeaponTextureAtlas();
							}
						} else {
							if (leftStickTouchId == -1) {
								leftStickDown = true;
								
								LeftStick.position = mainCamera.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, 0.304062f));
								LeftControlPad.position = LeftStick.position;
								LeftStickCenterLocalPosition = LeftStick.localPosition;
								
								leftStickCenter = touchPosition;
								
								SetLeftStickActive(true);
								playerControllerOne.MovementDirection = Vector2.zero;
								leftStickTouchId = touch.fingerId;
							}
							else {
								playerControllerOne.StartShooting();
								attackButton_P1_TouchId = touch.fingerId;
							}
						}
					} else if (rightHalfScreenBounds.Contains(touchPosition) && playerControllerTwo.IsControllable) {
						if (playerControllerTwo.WeaponA > 0 && weaponABounds_P2.Contains(touchPosition)) {
							if (playerControllerTwo.CurrentWeapon != 1) {
								playerControllerTwo.SwitchWeapon(1);
								PlayerTwoUI.UpdateWeaponTextureAtlas();
							}
						} else if (playerControllerTwo.WeaponB > 0 && weaponBBounds_P2.Contains(touchPosition)) {
							if (playerControllerTwo.CurrentWeapon != 2) {
								playerControllerTwo.SwitchWeapon(2);
								PlayerTwoUI.UpdateWeaponTextureAtlas();
							}
						} else if (playerControllerTwo.WeaponC > 0 && weaponCBounds_P2.Contains(touchPosition)) {
							if (playerControllerTwo.CurrentWeapon != 3) {
								playerControllerTwo.SwitchWeapon(3);
								PlayerTwoUI.UpdateWeaponTextureAtlas();
							}
						} else {
							if (rightStickTouchId == -1) {
								rightStickDown = true;
								
								RightStick.position = mainCamera.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, 0.304081f));
								RightControlPad.position = RightStick.position;
								RightStickCenterLocalPosition = RightStick.localPosition;
								
								rightStickCenter = touchPosition;
								SetRightStickActive(RightStickMode.Pads);
								playerControllerTwo.MovementDirection = Vector2.zero;
								rightStickTouchId = touch.fingerId;
							}
							else {
								playerControllerTwo.StartShooting();
								attackButton_P2_TouchId = touch.fingerId;
							}
						}
						
					}
				} else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
					if (leftStickTouchId == touch.fingerId && playerControllerOne.IsControllable) {
						// Inside the radius the knob follows the finger in proportion: 32 px right
						// of centre with a 64 px radius moves it half of padRadiusInWorldSpace
						// right. Outside the radius the knob stays on the rim along the normalised
						// direction, and with movingPads the base slides after it (0.5 s
						// smoothing, speed limit 10) and the centre moves with it.
						lDiff = touchPosition - leftStickCenter;
						leftStickDown = lDiff.sqrMagnitude < padRadiusInPixels * padRadiusInPixels;
						
						// Normalising only offsets longer than 1 px keeps tiny offsets tiny, so
						// the 0.001 check below acts as a dead zone.
						if (lDiff.sqrMagnitude > 1) {
							lDiff.Normalize();
						}
						
						if (leftStickDown) {
							LeftStick.localPosition = new Vector3(LeftStickCenterLocalPosition.x + (touchPosition.x - leftStickCenter.x) / padRadiusInPixels * padRadiusInWorldSpace,
																  LeftStickCenterLocalPosition.y + (touchPosition.y - leftStickCenter.y) / padRadiusInPixels * padRadiusInWorldSpace,
							                                      LeftStick.localPosition.z);
						} else {
							LeftStick.localPosition = new Vector3(LeftStickCenterLocalPosition.x + lDiff.x * padRadiusInWorldSpace,
							                                      LeftStickCenterLocalPosition.y + lDiff.y * padRadiusInWorldSpace,
							                                      LeftStick.localPosition.z);
							
							if (movingPads) {
								float smoothTime = 0.5f;
								LeftControlPad.localPosition = new Vector3(Mathf.SmoothDamp(LeftControlPad.localPosition.x, LeftStick.localPosition.x, ref velocityLeft.x, smoothTime, 10f),
								                                           Mathf.SmoothDamp(LeftControlPad.localPosition.y, LeftStick.localPosition.y, ref velocityLeft.y, smoothTime, 10f),
								                                           LeftControlPad.localPosition.z);
								LeftStickCenterLocalPosition = LeftControlPad.localPosition;
								leftStickCenter = (Vector2) mainCamera.WorldToScreenPoint(LeftControlPad.position);
							}
						}
						
						if (lDiff.sqrMagnitude > 0.001f) {
							playerControllerOne.MovementDirection = lDiff;
						} else {
							playerControllerOne.MovementDirection = Vector2.zero;
						}
					}
					
					if (rightStickTouchId == touch.fingerId && playerControllerTwo.IsControllable) {
						rDiff = touchPosition - rightStickCenter;
						rightStickDown = rDiff.sqrMagnitude < padRadiusInPixels * padRadiusInPixels;
						
						if (rDiff.sqrMagnitude > 1) {
							rDiff.Normalize();
						}
						
						if (rightStickDown) {
							RightStick.localPosition = new Vector3(RightStickCenterLocalPosition.x + (touchPosition.x - rightStickCenter.x) / padRadiusInPixels * padRadiusInWorldSpace,
																   RightStickCenterLocalPosition.y + (touchPosition.y - rightStickCenter.y) / padRadiusInPixels * padRadiusInWorldSpace,
							                                       RightStick.localPosition.z);
						} else {
							RightStick.localPosition = new Vector3(RightStickCenterLocalPosition.x + rDiff.x * padRadiusInWorldSpace,
							                                       RightStickCenterLocalPosition.y + rDiff.y * padRadiusInWorldSpace,
							                                       RightStick.localPosition.z);
							
							if (movingPads) {
								float smoothTime = 0.5f;
								RightControlPad.localPosition = new Vector3(Mathf.SmoothDamp(RightControlPad.localPosition.x, RightStick.localPosition.x, ref velocityRight.x, smoothTime, 10f),
								                                            Mathf.SmoothDamp(RightControlPad.localPosition.y, RightStick.localPosition.y, ref velocityRight.y, smoothTime, 10f),
								                                            RightControlPad.localPosition.z);
								RightStickCenterLocalPosition = RightControlPad.localPosition;
								rightStickCenter = (Vector2) mainCamera.WorldToScreenPoint(RightControlPad.position);
							}
						}
						
						if (rDiff.sqrMagnitude > 0.001f) {
							playerControllerTwo.MovementDirection = rDiff;
						} else {
							playerControllerTwo.MovementDirection = Vector2.zero;
						}
					}
				} else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended) {
					// Stick fingers are checked before fire fingers, so a finger id releases at
					// most one of them.
					if (leftStickTouchId == touch.fingerId) {
						leftStickDown = false;
						SetLeftStickActive(false);
						
						playerControllerOne.MovementDirection = Vector2.zero;
						leftStickTouchId = -1;
					}
					else if (rightStickTouchId == touch.fingerId) {
						rightStickDown = false;
						SetRightStickActive(RightStickMode.None);
						
						playerControllerTwo.MovementDirection = Vector2.zero;
						rightStickTouchId = -1;
					}
					else if (attackButton_P1_TouchId == touch.fingerId) {
						playerControllerOne.StopShooting();
						attackButton_P1_TouchId = -1;
					}
					else if (attackButton_P2_TouchId == touch.fingerId) {
						playerControllerTwo.StopShooting();
						attackButton_P2_TouchId = -1;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Keyboard split screen: Escape pauses when allowed, then each player reads its own axis and
	/// button names.
	/// </summary>
	private void UpdateSplitScreenKeys() {
		if (Paused) {
			UpdatePauseMenu();
		} else {
			if (Input.GetKeyDown(KeyCode.Escape) && GUIPauseButtonActive) {
				EnterPauseMenu();
			}
			
			UpdateSplitScreenKeys(1, playerControllerOne, PlayerOneUI);
			UpdateSplitScreenKeys(2, playerControllerTwo, PlayerTwoUI);
		}
	}
	
	
	
	/// <summary>
	/// Full revive button scale, replaced in InitUIControlsBounds with the button's authored scale.
	/// </summary>
	float reviveButtonMaxScale = 1f;
	/// <summary>
	/// Grows the button by 0.2 scale units per second of scaled time until it reaches full size:
	/// from 0.3 to 1.0 takes 3.5 s.
	/// </summary>
	IEnumerator ReviveButtonGrow () {
		while (ReviveButton.localScale.x < reviveButtonMaxScale) {
			float newScale = ReviveButton.localScale.x + Time.deltaTime * 0.2f;
			ReviveButton.localScale = Vector3.one * newScale;
			yield return null;
		}
	}
	
	/// <summary>
	/// Lerps from the current scale towards shrinkPercent of full size over 0.1 s. The lerp factor
	/// shrinkTime / 0.1 falls from 1 to 0, and the loop stops on the last frame before it reaches
	/// 0, so the end scale can sit slightly above the target.
	/// </summary>
	IEnumerator ReviveButtonShrink (float shrinkPercent) {
		float shrinkTime = 0.1f;
		float initialLocalScale = ReviveButton.localScale.x;
		while (shrinkTime > 0) {
			float newScale = Mathf.Lerp(shrinkPercent * reviveButtonMaxScale, initialLocalScale, shrinkTime / 0.1f);
			ReviveButton.localScale = Vector3.one * newScale;
			
			shrinkTime -= Time.deltaTime;
			yield return null;
		}
	}
	
	/// <summary>
	/// Per-frame touch scan without phase tracking. A left-half finger moves the knob in proportion
	/// within the pad radius, pins it on the rim out to twice the radius, and stops movement beyond
	/// that. A right-half finger in auto-aim moves the attack stick there and fires. After the
	/// loop, a side with no finger is reset.
	/// </summary>
	private void UpdateSinglePlayerAndroid() {
		
		if (Paused) {
			UpdatePauseMenu();
		} else {
			if (playerControllerOne.IsControllable) {
				if (PressingAutoAimShootButton()) {
					if (!playerControllerOne.Shooting) {
						playerControllerOne.StartShooting();
					}
				} else if (ReleasingAutoAimShootButton()) {
					if (playerControllerOne.Shooting)
					{
						playerControllerOne.StopShooting();
					}
				}
			}
			
			int nbTouch = Input.touchCount;
			if (nbTouch == 0) {
				if (!(PressingAutoAimShootButton()) && playerControllerOne.Shooting) {
					playerControllerOne.StopShooting();
				}
				
				LeftStick.localPosition = LeftStickCenterLocalPosition;
				playerControllerOne.MovementDirection = Vector2.zero;
				

				SetRightStickActive(RightStickMode.None);
			}
			
			if (Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.Escape)) {
				if (Utils.IsNetworkGame) {
					if (LevelStatus.otherPlayerFinishedLoading) {
						levelStatus.StartEnterPauseMenuRPC();
						EnterPauseMenu();
					}
				}
				else {
					EnterPauseMenu();
				}
			}
			
			bool leftSideTouch = false;
			bool rightSideTouch = false;
			
			for (int i = 0; i < nbTouch; ++i) {
				bool fingerIsTouchingGUIButton = false;
				
				touch = Input.GetTouch(i);
				touchPosition = touch.position;
				
				lDiff = touchPosition - leftStickCenter;
				leftStickDown = lDiff.sqrMagnitude < padRadiusInPixels * padRadiusInPixels;
				// Four times the squared radius means twice the radius: 128 px for a 64 px pad.
				bool leftStickDownSecondary = lDiff.sqrMagnitude < padRadiusInPixels * padRadiusInPixels * 4;
				
				lDiff.Normalize();
				
				if (pauseMenuBounds.Contains(touchPosition) && GUIPauseButtonActive && touch.phase == TouchPhase.Began) {
					if (Utils.IsNetworkGame) {
						if (LevelStatus.otherPlayerFinishedLoading) {
							levelStatus.StartEnterPauseMenuRPC();
							EnterPauseMenu();
						}
					}
					else {
						EnterPauseMenu();
					}
					
					fingerIsTouchingGUIButton = true;
				}
				else {
					if (playerControllerOne.IsControllable) {
						if (revivePossible && reviveButtonBounds.Contains(touchPosition)) {
							
							if (touch.phase == TouchPhase.Began) {
							StopCoroutine("RevivePressedTimer");
							StartCoroutine("RevivePressedTimer");
							}
							fingerIsTouchingGUIButton = true;
							// continue skips the stick handling for a finger resting on a button.
							continue;
						} else if (touch.phase == TouchPhase.Began && playerControllerOne.WeaponA > 0 && weaponABounds.Contains(touchPosition)) {
							if (playerControllerOne.CurrentWeapon != 1) {
								playerControllerOne.SwitchWeapon(1);
								PlayerOneUI.UpdateWeaponTextureAtlas();
							}
							fingerIsTouchingGUIButton = true;
							continue;
						} else if (playerControllerOne.WeaponB > 0 && weaponBBounds.Contains(touchPosition)) {
							if (playerControllerOne.CurrentWeapon != 2 && touch.phase == TouchPhase.Began) {
								playerControllerOne.SwitchWeapon(2);
								PlayerOneUI.UpdateWeaponTextureAtlas();
							}
							fingerIsTouchingGUIButton = true;
							continue;
						} else if (playerControllerOne.WeaponC > 0 && weaponCBounds.Contains(touchPosition)) {
							if (playerControllerOne.CurrentWeapon != 3 && touch.phase == TouchPhase.Began) {
								playerControllerOne.SwitchWeapon(3);
								PlayerOneUI.UpdateWeaponTextureAtlas();
							}
							fingerIsTouchingGUIButton = true;
							continue;
						}
					}
					
					if (playerControllerOne.IsControllable && !fingerIsTouchingGUIButton)
					{
					if (leftHalfScreenBounds.Contains(touchPosition)) {
						leftSideTouch = true;
							
						if (leftStickDown) {
							LeftStick.localPosition = new Vector3(LeftStickCenterLocalPosition.x + (touchPosition.x - leftStickCenter.x) / padRadiusInPixels * padRadiusInWorldSpace,
																  LeftStickCenterLocalPosition.y + (touchPosition.y - leftStickCenter.y) / padRadiusInPixels * padRadiusInWorldSpace,
							                                      LeftStick.localPosition.z);
							playerControllerOne.MovementDirection = lDiff;
						} else if (leftStickDownSecondary) {
							LeftStick.localPosition = new Vector3(LeftStickCenterLocalPosition.x + lDiff.x * padRadiusInWorldSpace,
							                                      LeftStickCenterLocalPosition.y + lDiff.y * padRadiusInWorldSpace,
							                                      LeftStick.localPosition.z);
							playerControllerOne.MovementDirection = lDiff;
						} else {
							LeftStick.localPosition = LeftStickCenterLocalPosition;
							playerControllerOne.MovementDirection = Vector2.zero;
						}
					} else if (!ShootStickMode && rightHalfScreenBounds.Contains(touchPosition))  {
							rightSideTouch = true;
						AttackStick.position = mainCamera.ScreenToWorldPoint(new Vector3(touchPosition.x,
						                                                                 touchPosition.y,
						                                                                 0.304081f));
						
						SetRightStickActive(RightStickMode.AttackStick);
						if (!playerControllerOne.Shooting) {
							playerControllerOne.StartShooting();
						}
					}
				}
				}
			}
			
			// With no right-side finger, fire stops unless the shoot button is held; in either
			// case the right control is hidden.
			if (!rightSideTouch) {
				if (!(PressingAutoAimShootButton()) && playerControllerOne.Shooting) {
					playerControllerOne.StopShooting();
				}
				
				SetRightStickActive(RightStickMode.None);
			}
			
			if (!leftSideTouch) {
				if (playerControllerOne.MovementDirection != Vector2.zero) {
					playerControllerOne.MovementDirection = Vector2.zero;
				}
				
				LeftStick.localPosition = LeftStickCenterLocalPosition;
			}
		}
	}
	
	/// <summary>
	/// Phase-based touch with the pads at their fixed centres. A finger starting inside the left
	/// pad moves, one inside the right pad in twin-stick mode aims and fires, and other began
	/// touches check pause, revive, weapon slots and, in auto-aim, the attack stick. The finger ids
	/// decide what a move or release updates.
	/// </summary>
	private void UpdateSinglePlayerTouch() {		
		if (Paused) {
			UpdatePauseMenu();
		} else {
			int nbTouch = Input.touchCount;
			
			for (int i = 0; i < nbTouch; ++i) {
				touch = Input.GetTouch(i);
				touchPosition = touch.position;
				lDiff = touchPosition - leftStickCenter;
				rDiff = touchPosition - rightStickCenter;
				leftStickDown = lDiff.sqrMagnitude < padRadiusInPixels * padRadiusInPixels;
				rightStickDown = rDiff.sqrMagnitude < padRadiusInPixels * padRadiusInPixels;
				
				if (touch.phase == TouchPhase.Began) {
					if (leftStickDown) {
						lDiff = touchPosition - leftStickCenter;
						if (lDiff.sqrMagnitude > 1) {
							lDiff.Normalize();
						}
						
						LeftStick.localPosition = new Vector3(LeftStickCenterLocalPosition.x + (touchPosition.x - leftStickCenter.x) / padRadiusInPixels * padRadiusInWorldSpace,
							                                  LeftStickCenterLocalPosition.y + (touchPosition.y - leftStickCenter.y) / padRadiusInPixels * padRadiusInWorldSpace,
						                                      LeftStick.localPosition.z);
						playerControllerOne.MovementDirection = lDiff;
						leftStickTouchId = touch.fingerId;
					} else if (ShootStickMode && rightStickDown) {
						if (rDiff.sqrMagnitude > 1) {
							rDiff.Normalize();
						}
					
						if (rDiff.sqrMagnitude > 0.01f) {
							playerControllerOne.LookingDirection = rDiff;
						}
					
						playerControllerOne.StartShooting();
					
						RightStick.localPosition = new Vector3(RightStickCenterLocalPosition.x + (touchPosition.x - rightStickCenter.x) / padRadiusInPixels * padRadiusInWorldSpace,
																   RightStickCenterLocalPosition.y + (touchPosition.y - rightStickCenter.y) / padRadiusInPixels * padRadiusInWorldSpace,
						                                       RightStick.localPosition.z);
						rightStickTouchId = touch.fingerId;
					} else if (pauseMenuBounds.Contains(touchPosition) && GUIPauseButtonActive) {
						if (Utils.IsNetworkGame) {
							if (LevelStatus.otherPlayerFinishedLoading) {
								levelStatus.StartEnterPauseMenuRPC();
								EnterPauseMenu();
							}
						}
						else {
							EnterPauseMenu();
						}
					} else if (playerControllerOne.IsControllable) {
						if (revivePossible && reviveButtonBounds.Contains(touchPosition)) {
							StopCoroutine("RevivePressedTimer");
							StartCoroutine("RevivePressedTimer");
						} else if (playerControllerOne.WeaponA > 0 && weaponABounds.Contains(touchPosition)) {
							if (playerControllerOne.CurrentWeapon != 1) {
								playerControllerOne.SwitchWeapon(1);
								PlayerOneUI.UpdateWeaponTextureAtlas();
							}
						}
						else if (playerControllerOne.WeaponB > 0 && weaponBBounds.Contains(touchPosition)) {
							if (playerControllerOne.CurrentWeapon != 2) {
								playerControllerOne.SwitchWeapon(2);
								PlayerOneUI.UpdateWeaponTextureAtlas();
							}
						}
						else if (playerControllerOne.WeaponC > 0 && weaponCBounds.Contains(touchPosition)) {
							if (playerControllerOne.CurrentWeapon != 3) {
								playerControllerOne.SwitchWeapon(3);
								PlayerOneUI.UpdateWeaponTextureAtlas();
							}
						}
						else if (!ShootStickMode && !leftHalfScreenBounds.Contains(touchPosition))  {
							AttackStick.position = mainCamera.ScreenToWorldPoint(new Vector3(touchPosition.x,
							                                                                 touchPosition.y,
							                                                                 0.304081f));
							SetRightStickActive(RightStickMode.AttackStick);
							if (!playerControllerOne.Shooting) {
								playerControllerOne.StartShooting();
							}
							attackButton_P1_TouchId = touch.fingerId;
						}
					}
				} else if (touch.phase == TouchPhase.Moved) {
					if (leftStickTouchId == touch.fingerId) {
						lDiff = touchPosition - leftStickCenter;
						if (lDiff.sqrMagnitude > 1) {
							lDiff.Normalize();
						}
						
						if (leftStickDown) {
							LeftStick.localPosition = new Vector3(LeftStickCenterLocalPosition.x + (touchPosition.x - leftStickCenter.x) / padRadiusInPixels * padRadiusInWorldSpace,
															      LeftStickCenterLocalPosition.y + (touchPosition.y - leftStickCenter.y) / padRadiusInPixels * padRadiusInWorldSpace,
							                                      LeftStick.localPosition.z);
						} else {
							LeftStick.localPosition = new Vector3(LeftStickCenterLocalPosition.x + lDiff.x * padRadiusInWorldSpace,
							                                      LeftStickCenterLocalPosition.y + lDiff.y * padRadiusInWorldSpace,
							                                      LeftStick.localPosition.z);
						}
						
						playerControllerOne.MovementDirection = lDiff;
					}
					
					if (rightStickTouchId == touch.fingerId && ShootStickMode) {
						rDiff = touchPosition - rightStickCenter;
						if (rDiff.sqrMagnitude > 1) {
							rDiff.Normalize();
						}
						
						if (rightStickDown) {
							RightStick.localPosition = new Vector3(RightStickCenterLocalPosition.x + (touchPosition.x - rightStickCenter.x) / padRadiusInPixels * padRadiusInWorldSpace,
																   RightStickCenterLocalPosition.y + (touchPosition.y - rightStickCenter.y) / padRadiusInPixels * padRadiusInWorldSpace,
							                                       RightStick.localPosition.z);
						} else {
							RightStick.localPosition = new Vector3(RightStickCenterLocalPosition.x + rDiff.x * padRadiusInWorldSpace,
							                                       RightStickCenterLocalPosition.y + rDiff.y * padRadiusInWorldSpace,
							                                       RightStick.localPosition.z);
						}
						
						if (rDiff.sqrMagnitude > 0.01f) {
							playerControllerOne.LookingDirection = rDiff;
						}
						playerControllerOne.StartShooting();
					}
				} else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended) {
					if (leftStickTouchId == touch.fingerId) {
						leftStickDown = false;
						LeftStick.localPosition = LeftStickCenterLocalPosition;
						playerControllerOne.MovementDirection = Vector2.zero;
						leftStickTouchId = -1;
					} else if (rightStickTouchId == touch.fingerId && ShootStickMode) {
						rightStickDown = false;
						RightStick.localPosition = RightStickCenterLocalPosition;
						playerControllerOne.StopShooting();
						rightStickTouchId = -1;
					}
					
					else if (attackButton_P1_TouchId == touch.fingerId && !ShootStickMode) {
						SetRightStickActive(RightStickMode.None);
						playerControllerOne.StopShooting();
						attackButton_P1_TouchId = -1;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Set 1 s after a floating right pad is placed. After that, aim follows the finger even inside
	/// the dead zone.
	/// </summary>
	bool heldDownRightFingerLongEnough = false;
	
	IEnumerator HoldingDownRightFinger() {
		heldDownRightFingerLongEnough = false;
		yield return new WaitForSeconds(1f);
		heldDownRightFingerLongEnough = true;
	}
	
	/// <summary>
	/// Main single-player touch handler. The first finger on each half claims that side's stick:
	/// with fixedPads it stays at its initial centre, otherwise a new pad appears under the finger.
	/// The right side aims and fires in twin-stick mode, or shows the attack stick and fires in
	/// auto-aim. Moves update by finger id, releases free the stick, and each side is cleaned up at
	/// the end of the frame if nothing touched it.
	/// </summary>
	private void UpdateSinglePlayerIPad() {
		if (paused) {
			UpdatePauseMenu();
		}
		else {
			
			int nbTouch = Input.touchCount;
			
			if (Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.Escape)) {
				if (Utils.IsNetworkGame) {
					if (LevelStatus.otherPlayerFinishedLoading) {
						levelStatus.StartEnterPauseMenuRPC();
						EnterPauseMenu();
					}
				}
				else {
					EnterPauseMenu();
				}
			}
			
			if (playerControllerOne.IsControllable) {
				if (PressingAutoAimShootButton()) {
					if (!playerControllerOne.Shooting) {
						playerControllerOne.StartShooting();
					}
				} else if (ReleasingAutoAimShootButton()) {
					if (playerControllerOne.Shooting) {
						playerControllerOne.StopShooting();
					}
				}
			}
			
			// No fingers: reset knobs, stop firing unless the button is held, free both finger
			// ids, and hide the auto-aim control unless the pads are fixed or a tutorial bubble is
			// showing.
			if (nbTouch == 0) {
				if (!(PressingAutoAimShootButton()) && playerControllerOne.Shooting) {
					playerControllerOne.StopShooting();
				}
				
				LeftStick.localPosition = LeftStickCenterLocalPosition;
				
				if (ShootStickMode) {
					RightStick.localPosition = RightStickCenterLocalPosition;
				}
				else {
					if (!fixedPads && !tutorialBubbleShowingUp) {
						SetRightStickActive(RightStickMode.None);
					}
				}
				
				playerControllerOne.MovementDirection = Vector2.zero;
				leftStickTouchId = -1;
				rightStickTouchId = -1;
			}
			
			bool leftSideTouch = false;
			bool rightSideTouch = false;
			
			for (int i = 0; i < nbTouch; ++i) {
				touch = Input.GetTouch(i);
				touchPosition = touch.position;
				
				if (touch.phase == TouchPhase.Began) {
					
					if (GUIPauseButtonActive && pauseMenuBounds.Contains(touchPosition)) {
						if (Utils.IsNetworkGame) {
							if (LevelStatus.otherPlayerFinishedLoading) {
								levelStatus.StartEnterPauseMenuRPC();
								EnterPauseMenu();
							}
						}
						else {
							EnterPauseMenu();
						}
					}
					else if (playerControllerOne.IsControllable) {
						if (revivePossible && reviveButtonBounds.Contains(touchPosition)) {
							StopCoroutine("RevivePressedTimer");
							StartCoroutine("RevivePressedTimer");
						}
						else if (playerControllerOne.WeaponA > 0 && weaponABounds.Contains(touchPosition) && playerControllerOne.CurrentWeapon != 1) {
							playerControllerOne.SwitchWeapon(1);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
						else if (playerControllerOne.WeaponB > 0 && weaponBBounds.Contains(touchPosition) && playerControllerOne.CurrentWeapon != 2) {
							playerControllerOne.SwitchWeapon(2);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
						else if (playerControllerOne.WeaponC > 0 && weaponCBounds.Contains(touchPosition) && playerControllerOne.CurrentWeapon != 3) {
							playerControllerOne.SwitchWeapon(3);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
						else {
							// With PSPhoneSlided true, which is always the case in the editor,
							// this reacts to joystick buttons 3 and 1 instead of the weapon rects.
							HandleWeaponSwitching(touchPosition);
							
							if (leftHalfScreenBounds.Contains(touchPosition)) {
								leftSideTouch = true;
								
								if (leftStickTouchId == -1) {
									leftStickDown = true;
									
									if (fixedPads) {
										LeftStick.position = mainCamera.ScreenToWorldPoint(new Vector3(initialLeftStickCenter.x, initialLeftStickCenter.y, 0.304062f));
										LeftControlPad.position = LeftStick.position;
										LeftStickCenterLocalPosition = LeftStick.localPosition;
										leftStickCenter = initialLeftStickCenter;
										
										MoveLeftStickOnScreen();
										// The squared 5-pixel tolerance is a dead zone around the
										// stick centre.
										if ((touchPosition - leftStickCenter).sqrMagnitude > stickCenterToleranceInPixels * stickCenterToleranceInPixels) {
											playerControllerOne.MovementDirection = lDiff;
										} else {
											playerControllerOne.MovementDirection = Vector2.zero;
										}
									}
									else {
										LeftStick.position = mainCamera.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, 0.304062f));
										LeftControlPad.position = LeftStick.position;
										LeftStickCenterLocalPosition = LeftStick.localPosition;
										
										leftStickCenter = touchPosition;
										playerControllerOne.MovementDirection = Vector2.zero;
									}
									SetLeftStickActive(true);
									leftStickTouchId = touch.fingerId;
								}
							}
							else if (rightHalfScreenBounds.Contains(touchPosition)) {
								rightSideTouch = true;
								
								if (rightStickTouchId == -1) {
									rightStickDown = true;
									
									if (ShootStickMode) {
										if (fixedPads) {
											RightStick.position = mainCamera.ScreenToWorldPoint(new Vector3(initialRightStickCenter.x, initialRightStickCenter.y, 0.304081f));
											RightControlPad.position = RightStick.position;
											RightStickCenterLocalPosition = RightStick.localPosition;
											rightStickCenter = initialRightStickCenter;
											
											MoveRightStickOnScreen();
											if ((touchPosition - rightStickCenter).sqrMagnitude > stickCenterToleranceInPixels * stickCenterToleranceInPixels) {
												playerControllerOne.LookingDirection = rDiff;
											} else {
												playerControllerOne.LookingDirection = Vector2.zero;
											}
										}
										else {
											RightStick.position = mainCamera.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, 0.304081f));
											RightControlPad.position = RightStick.position;
											RightStickCenterLocalPosition = RightStick.localPosition;
											rightStickCenter = touchPosition;
											
											// A new floating right pad aims straight up until the
											// finger moves or the hold timer runs out.
											playerControllerOne.LookingDirection = Vector2.up;
											
											StopCoroutine("HoldingDownRightFinger");
											StartCoroutine("HoldingDownRightFinger");
										}
										
										SetRightStickActive(RightStickMode.Pads);
										if (!playerControllerOne.Shooting) {
											playerControllerOne.StartShooting();
										}
									}
									else {
										AttackStick.position = mainCamera.ScreenToWorldPoint(new Vector3(touchPosition.x,
										                                                                 touchPosition.y,
										                                                                 0.304081f));
										SetRightStickActive(RightStickMode.AttackStick);
										
										if (!playerControllerOne.Shooting) {
											playerControllerOne.StartShooting();
										}
									}
									
									rightStickTouchId = touch.fingerId;
								}
							}
						}
					}
					
				} else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
					if (playerControllerOne.IsControllable) {
						if (leftStickTouchId == touch.fingerId) {
							leftSideTouch = true;
							MoveLeftStickOnScreen();
							
							// Once moving, the player keeps the stick direction even back inside
							// the dead zone; only the first motion has to leave it.
							if (playerControllerOne.MovementDirection != Vector2.zero || 
								(touchPosition - leftStickCenter).sqrMagnitude > stickCenterToleranceInPixels * stickCenterToleranceInPixels) {
								playerControllerOne.MovementDirection = lDiff;
							} else {
								playerControllerOne.MovementDirection = Vector2.zero;
							}
						}
						
						if (rightStickTouchId == touch.fingerId) {
							rightSideTouch = true;
							
							if (ShootStickMode) {
								MoveRightStickOnScreen();
								// && binds tighter than ||: aim follows when a floating pad has
								// been held for 1 s, or when the finger is outside the dead zone.
								if (!fixedPads && heldDownRightFingerLongEnough || 
									(touchPosition - rightStickCenter).sqrMagnitude > stickCenterToleranceInPixels * stickCenterToleranceInPixels) {
									playerControllerOne.LookingDirection = rDiff;
								} else {
									playerControllerOne.LookingDirection = Vector2.zero;
								}
							}
							else {
								AttackStick.position = mainCamera.ScreenToWorldPoint(new Vector3(touchPosition.x,
								                                                                 touchPosition.y,
								                                                                 0.304081f));
							}
							
							if (!playerControllerOne.Shooting) {
								playerControllerOne.StartShooting();
							}
						}
					}
				} else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended) {
					if (leftStickTouchId == touch.fingerId) {
						leftStickDown = false;
						if (!fixedPads) {
						SetLeftStickActive(false);
						}
						playerControllerOne.MovementDirection = Vector2.zero;
						leftStickTouchId = -1;
					}
					else if (rightStickTouchId == touch.fingerId) {
						rightStickDown = false;
						// A fixed twin-stick right pad stays visible after release; other right
						// controls are hidden.
						if (!fixedPads || !ShootStickMode)
						{					
						SetRightStickActive(RightStickMode.None);
						}
						
						if (playerControllerOne.Shooting) {
							if (!(PressingAutoAimShootButton())) {
								playerControllerOne.StopShooting();
							}
						}
						rightStickTouchId = -1;
					}
				}
			}
			if (!rightSideTouch) {
				if (playerControllerOne.Shooting) {
					if (!(PressingAutoAimShootButton())) {
						playerControllerOne.StopShooting();
					}
				}
				
				if (!fixedPads && !tutorialBubbleShowingUp) {
				SetRightStickActive(RightStickMode.None);
				}
			}
			
			if (!leftSideTouch) {
				if (playerControllerOne.MovementDirection != Vector2.zero) {
					playerControllerOne.MovementDirection = Vector2.zero;
				}
				LeftStick.localPosition = LeftStickCenterLocalPosition;
				if (!fixedPads && !tutorialBubbleShowingUp)
				{
				SetLeftStickActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Reads the touchPosition field, so the caller must set it first. It has the same proportional
	/// and rim logic as the left stick, but moving pads smooth over 1 s here instead of 0.5 s.
	/// </summary>
	void MoveRightStickOnScreen() {
		rDiff = touchPosition - rightStickCenter;
		rightStickDown = rDiff.sqrMagnitude < padRadiusInPixels * padRadiusInPixels;
		if (rDiff.sqrMagnitude > 1) {
			rDiff.Normalize();
		}
		
		if (rightStickDown) {
			RightStick.localPosition = new Vector3(RightStickCenterLocalPosition.x + (touchPosition.x - rightStickCenter.x) / padRadiusInPixels * padRadiusInWorldSpace,
				                                   RightStickCenterLocalPosition.y + (touchPosition.y - rightStickCenter.y) / padRadiusInPixels * padRadiusInWorldSpace,
				                                   RightStick.localPosition.z);
		} else {
			RightStick.localPosition = new Vector3(RightStickCenterLocalPosition.x + rDiff.x * padRadiusInWorldSpace,
			                                       RightStickCenterLocalPosition.y + rDiff.y * padRadiusInWorldSpace,
			                                       RightStick.localPosition.z);
			
			if (movingPads) {
				float smoothTime = 1f;
				RightControlPad.localPosition = new Vector3(Mathf.SmoothDamp(RightControlPad.localPosition.x, RightStick.localPosition.x, ref velocityRight.x, smoothTime, 10f),
				                                            Mathf.SmoothDamp(RightControlPad.localPosition.y, RightStick.localPosition.y, ref velocityRight.y, smoothTime, 10f),
				                                            RightControlPad.localPosition.z);
				RightStickCenterLocalPosition = RightControlPad.localPosition;
				rightStickCenter = (Vector2) mainCamera.WorldToScreenPoint(RightControlPad.position);
			}
		}
	}
	
	/// <summary>
	/// Left-stick counterpart; it also reads the touchPosition field and leaves the normalised
	/// direction in lDiff for the caller.
	/// </summary>
	void MoveLeftStickOnScreen() {
		lDiff = touchPosition - leftStickCenter;
		leftStickDown = lDiff.sqrMagnitude < padRadiusInPixels * padRadiusInPixels;
		
		if (lDiff.sqrMagnitude > 1) {
			lDiff.Normalize();
		}
		
		if (leftStickDown) {
			LeftStick.localPosition = new Vector3(LeftStickCenterLocalPosition.x + (touchPosition.x - leftStickCenter.x) / padRadiusInPixels * padRadiusInWorldSpace,
				                                  LeftStickCenterLocalPosition.y + (touchPosition.y - leftStickCenter.y) / padRadiusInPixels * padRadiusInWorldSpace,
				                                  LeftStick.localPosition.z);
		} else {
			LeftStick.localPosition = new Vector3(LeftStickCenterLocalPosition.x + lDiff.x * padRadiusInWorldSpace,
			                                      LeftStickCenterLocalPosition.y + lDiff.y * padRadiusInWorldSpace,
			                                      LeftStick.localPosition.z);
			
			if (movingPads) {
				float smoothTime = 1f;
				LeftControlPad.localPosition = new Vector3(Mathf.SmoothDamp(LeftControlPad.localPosition.x, LeftStick.localPosition.x, ref velocityLeft.x, smoothTime, 10f),
				                                           Mathf.SmoothDamp(LeftControlPad.localPosition.y, LeftStick.localPosition.y, ref velocityLeft.y, smoothTime, 10f),
				                                           LeftControlPad.localPosition.z);
				LeftStickCenterLocalPosition = LeftControlPad.localPosition;
				leftStickCenter = (Vector2) mainCamera.WorldToScreenPoint(LeftControlPad.position);
			}
		}
	}
	
	/// <summary>
	/// While the shop is available, pausing opens the shop and time keeps running. The shop is
	/// created on first use at the layout's spawn marker, and both markers are destroyed
	/// afterwards. Otherwise time is frozen and the main pause menu opens.
	/// </summary>
	public void EnterPauseMenu() {
		Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
		
		if (shopButtonActive) {
			if (weaponsShop == null)
			{
				if (splitScreen) {
					weaponsShop = (WeaponsShop)Instantiate(weaponsShopPrefab_2P, weaponsShopPosition_2P.position, weaponsShopPosition_2P.rotation);
					weaponsShop.transform.localScale = weaponsShopPosition_2P.transform.localScale;
				} else {
					weaponsShop = (WeaponsShop)Instantiate(weaponsShopPrefab_1P, weaponsShopPosition_1P.position, weaponsShopPosition_1P.rotation);
					weaponsShop.transform.localScale = weaponsShopPosition_1P.transform.localScale;
				}
				
				// Sets the same layout scale again after whichever prefab was created.
				weaponsShop.transform.localScale = (splitScreen ? weaponsShopPosition_2P : weaponsShopPosition_1P).localScale;
				Destroy(weaponsShopPosition_1P.gameObject);
				Destroy(weaponsShopPosition_2P.gameObject);
			}
			
			if (weaponsShop) {
				weaponsShop.CameraRayCaster = pauseCamera;
				weaponsShopMenu = true;
				weaponsShop.EnterShop();
				
				Paused = true;
				pauseCamera.enabled = true;
			} else {
				Debug.LogError("Weapons Shop Instantiation failed");
			}
		} else {
			Paused = true;
			pauseCamera.enabled = true;
			
			Time.timeScale = 0f;
			Time.fixedDeltaTime = 0f;
			ShowPauseMainMenu();
		}
	}
		
	/// <summary>
	/// Opens the main pause group, focuses Resume for button navigation and maps back to Resume.
	/// </summary>
	private void ShowPauseMainMenu() {
		PauseMenuGroup.SetActiveRecursively(true);
		pauseBackground.gameObject.active = true;
		currentPMenuState = PauseMenuState.PauseMenu;
		
		if (Utils.PlaystationPhone)
		{
		ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, resumeButtonNode);
		}
		escapeColliderNode = resumeButtonNode;
	}

	/// <summary>
	/// Emits the beast particles.
	/// </summary> 
	/// <param name='playerOne'>
	/// Is the target the Player One?
	/// </param>
	/// <param name='emitValue'>
	/// Is the particle emit?
	/// </param>
	public void EmitBeastParticles(bool playerOne, bool emitValue) {
		if (playerOne) {
			// Does nothing when the controller or its particle reference is missing.
			if (!(playerControllerOne == null) && !(PlayerOneController.flamesBeastParticles == null)) {
				PlayerOneController.flamesBeastParticles.emit = emitValue;
			}
		} else {
			if (!(playerControllerTwo == null) && !(playerControllerTwo.flamesBeastParticles == null)) {
				playerControllerTwo.flamesBeastParticles.emit = emitValue;
			}
		}
	}
	
	#endregion
	
	#region Keyboard and mouse input
	/// <summary>
	/// Keyboard or pad input for one split-screen player, using axis and button names that end in
	/// the player number. Fire is held and follows the button. Switch cycles 1→2→3→1, skipping
	/// empty slots: from 1 with slot B empty and C filled it goes to 3.
	/// </summary>
	void UpdateSplitScreenKeys(int aPlayer, PlayerController aPlayerController, PlayerUI aPlayerUI) {
		lDiff.x = Input.GetAxis("Left and Right P" + aPlayer);
		lDiff.y = Input.GetAxis("Forward and Backward P" + aPlayer);
		
		if (revivePossible && Input.GetButtonDown("Revive Button P" + aPlayer)) {
			StopCoroutine("RevivePressedTimer");
			StartCoroutine("RevivePressedTimer");
		}
		
		if (aPlayerController.IsControllable) {
			if (Input.GetButton("Fire Player " + aPlayer)) {
				if (!aPlayerController.Shooting) {
					aPlayerController.StartShooting();
				}
			} else if (aPlayerController.Shooting) {
				aPlayerController.StopShooting();
			}
			
			if (Input.GetButtonUp("Switch Weapon P" + aPlayer)) {
				switch (aPlayerController.CurrentWeapon) {
				case 1:
					if (aPlayerController.WeaponB > 0) {
						aPlayerController.SwitchWeapon(2);
						aPlayerUI.UpdateWeaponTextureAtlas();
					} else if (aPlayerController.WeaponC > 0) {
						aPlayerController.SwitchWeapon(3);
						aPlayerUI.UpdateWeaponTextureAtlas();
					}
					break;
				case 2:
					if (aPlayerController.WeaponC > 0) {
						aPlayerController.SwitchWeapon(3);
						aPlayerUI.UpdateWeaponTextureAtlas();
					} else if (aPlayerController.WeaponA > 0) {
						aPlayerController.SwitchWeapon(1);
						aPlayerUI.UpdateWeaponTextureAtlas();
					}
					break;
				case 3:
					if (aPlayerController.WeaponA > 0) {
						aPlayerController.SwitchWeapon(1);
						aPlayerUI.UpdateWeaponTextureAtlas();
					} else if (aPlayerController.WeaponB > 0) {
						aPlayerController.SwitchWeapon(2);
						aPlayerUI.UpdateWeaponTextureAtlas();
					}
					break;
				}
			}
			
			// A squared threshold of 0.1 is an axis length of about 0.32; below that the player
			// stands still.
			if (lDiff.sqrMagnitude > 0.1f) {
				lDiff.Normalize();
				aPlayerController.MovementDirection = lDiff;
			} else {
				aPlayerController.MovementDirection = Vector2.zero;
			}
		}
	}
	
	/// <summary>
	/// Keyboard and mouse single-player input. Fire toggles shooting and the 3D cursor's locked and
	/// open animations, number buttons pick a slot, Switch cycles the slots, and Escape pauses.
	/// Movement also turns the player when no weapon is equipped.
	/// </summary>
	private void UpdateSinglePlayerKeys() {
		lDiff.x = Input.GetAxis("Left and Right P1");
		lDiff.y = Input.GetAxis("Forward and Backward P1");
		
		if (revivePossible && Input.GetButtonDown("Revive Button P1")) {
			StopCoroutine("RevivePressedTimer");
			StartCoroutine("RevivePressedTimer");
		}
			
		if (playerControllerOne.IsControllable) {
			if (Input.GetButton("Fire Player 1")) {
				if (!playerControllerOne.Shooting) {
					mouseCursor3D.animation["locked"].time = 0;
					mouseCursor3D.animation.Play("locked");
					mouseCursor3D.animation.Play();
					playerControllerOne.StartShooting();
				}
			} else if (playerControllerOne.Shooting) {
				mouseCursor3D.animation["open"].time = 0;
				mouseCursor3D.animation.Play("open");
				playerControllerOne.StopShooting();
				shooting_P1 = false;
			}
			
			if (Input.GetButtonDown("Player1 Weapon 1")) {
				if (playerControllerOne.WeaponA > 0) {
					playerControllerOne.SwitchWeapon(1);
					PlayerOneUI.UpdateWeaponTextureAtlas();
				}
			} else if (Input.GetButtonDown("Player1 Weapon 2")) {
				if (playerControllerOne.WeaponB > 0) {
					playerControllerOne.SwitchWeapon(2);
					PlayerOneUI.UpdateWeaponTextureAtlas();
				}
			} else if (Input.GetButtonDown("Player1 Weapon 3")) {
				if (playerControllerOne.WeaponC > 0) {
					playerControllerOne.SwitchWeapon(3);
					PlayerOneUI.UpdateWeaponTextureAtlas();
				}
			} else if (Input.GetButtonDown("Switch Weapon P1")) {
				switch (playerControllerOne.CurrentWeapon) {
				case 1:
					if (playerControllerOne.WeaponB > 0) {
						playerControllerOne.SwitchWeapon(2);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					} else if (playerControllerOne.WeaponC > 0) {
						playerControllerOne.SwitchWeapon(3);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					}
					break;
				case 2:
					if (playerControllerOne.WeaponC > 0) {
						playerControllerOne.SwitchWeapon(3);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					} else if (playerControllerOne.WeaponA > 0) {
						playerControllerOne.SwitchWeapon(1);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					}
					break;
				case 3:
					if (playerControllerOne.WeaponA > 0) {
						playerControllerOne.SwitchWeapon(1);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					} else if (playerControllerOne.WeaponB > 0) {
						playerControllerOne.SwitchWeapon(2);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					}
					break;
				}
			}
			
			
			if (Input.GetKeyDown(KeyCode.Escape) && GUIPauseButtonActive) {
				if (Utils.IsNetworkGame) {
					if (LevelStatus.otherPlayerFinishedLoading) {
						levelStatus.StartEnterPauseMenuRPC();
						EnterPauseMenu();
					}
				}
				else {
					EnterPauseMenu();
				}
			}
		}
		
		// Movement below the threshold stops the player; above it the direction is normalised.
		if (lDiff.sqrMagnitude > 0.1f) {
			if (lDiff.sqrMagnitude > 1) {
				lDiff.Normalize();
			}
			lDiff.Normalize();
			playerControllerOne.MovementDirection = lDiff;
			
			if (!playerControllerOne.WeaponEquiped) {
				playerControllerOne.LookingDirection = lDiff;
			}
		} else {
			playerControllerOne.MovementDirection = Vector2.zero;
		}
		
		
		if (playerControllerOne.ShootStickMode && playerControllerOne.WeaponEquiped) {
			if (rDiff.sqrMagnitude > 1) {
				playerControllerOne.LookingDirection = rDiff;
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Sets the pad radius and both pad centres from the pads' current screen positions and keeps
	/// those centres as the rest positions. On Utils.PlaystationPhone it also lays out the rear
	/// surface: on a 960x360 surface, circles of radius 180 centred at (180,180) and (780,180).
	/// </summary>
	void InitControlPadRadius() {
		padRadiusInPixels = initialPadRadiusInPixels;
		leftStickCenter = (Vector2) mainCamera.WorldToScreenPoint(LeftControlPad.position);
		rightStickCenter = (Vector2) mainCamera.WorldToScreenPoint(RightControlPad.transform.position);
		initialLeftStickCenter = leftStickCenter;
		initialRightStickCenter = rightStickCenter;
		
		#region Playstation Mobile
		if (Utils.PlaystationPhone) {
			float screenWidth = UnityEngine.AndroidInput.secondaryTouchWidth;
			float screenHeigth = UnityEngine.AndroidInput.secondaryTouchHeight;
			
			secondaryLeftStickCenter = new Vector2(screenHeigth/2, screenHeigth/2);
			secondaryRightStickCenter = new Vector2(screenWidth-screenHeigth/2, screenHeigth/2);
			secondaryPadRadiusInPixels = (int) (screenHeigth/2);
		}
		#endregion
	}
	
	/// <summary>
	/// On Utils.PlaystationPhone either Shift key also counts as the shoot button.
	/// </summary>
	private bool PressingAutoAimShootButton() {
		
		if (Utils.PlaystationPhone)
		{
			return (Input.GetKey("joystick button 0") || Input.GetKey(KeyCode.LeftShift)
				|| Input.GetKey(KeyCode.RightShift));
		}
		return Input.GetKey("joystick button 0");
	}
	
	/// <summary>
	/// True on the frame one of the buttons is released while no other one is held, so letting go
	/// of one of two held buttons does not stop fire.
	/// </summary>
	private bool ReleasingAutoAimShootButton() {
		if (Utils.PlaystationPhone)
		{
			return (Input.GetKeyUp("joystick button 0") && !Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift))
				|| (!Input.GetKey("joystick button 0") && Input.GetKeyUp(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift))
				|| (!Input.GetKey("joystick button 0") && !Input.GetKey(KeyCode.LeftShift) && Input.GetKeyUp(KeyCode.RightShift));
		}
		return Input.GetKeyUp("joystick button 0");
	}
	
	/// <summary>
	/// With the slider closed, a hit on the pause rect or Menu or Escape counts; the touch phase is
	/// not checked here. With it open, only Pause, Return or Menu count.
	/// </summary>
	private bool PauseButtonPressed(Vector2 touchPosition)
	{
		if (!PSPhoneSlided)
		{
			return pauseMenuBounds.Contains(touchPosition) || Input.GetKeyDown(KeyCode.Menu) ||
				Input.GetKeyDown(KeyCode.Escape);
		}
		
		return ( Input.GetKeyDown(KeyCode.Pause) || Input.GetKeyDown(KeyCode.Return)
			    || Input.GetKeyDown(KeyCode.Menu) );
	}
	
	/// <summary>
	/// With the slider open the revive press is joystick button 2 instead of the on-screen rect.
	/// </summary>
	private bool ReviveButtonPressed(Vector2 touchPosition)
	{
		if (!PSPhoneSlided)
		{
		return reviveButtonBounds.Contains(touchPosition);
		}
		
		return Input.GetKeyDown("joystick button 2");
	}
	
	/// <summary>
	/// With the slider closed a touch on a filled weapon slot selects it. With it open, joystick
	/// button 3 cycles forward (1→2→3) and button 1 backward (1→3→2), skipping empty slots.
	/// </summary>
	private void HandleWeaponSwitching(Vector2 touchPosition)
	{
		if (!PSPhoneSlided)
		{
			if (playerControllerOne.WeaponA > 0 && weaponABounds.Contains(touchPosition)) {
					if (playerControllerOne.CurrentWeapon != 1) {
						playerControllerOne.SwitchWeapon(1);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					}
					return;
				}
				if (playerControllerOne.WeaponB > 0 && weaponBBounds.Contains(touchPosition)) {
					if (playerControllerOne.CurrentWeapon != 2) {
						playerControllerOne.SwitchWeapon(2);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					}
					return;
				}
				if (playerControllerOne.WeaponC > 0 && weaponCBounds.Contains(touchPosition)) {
					if (playerControllerOne.CurrentWeapon != 3) {
						playerControllerOne.SwitchWeapon(3);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					}
					return;
				}
		}
		else
		{
			if (Input.GetKeyDown("joystick button 3"))
			{
				switch (playerControllerOne.CurrentWeapon) {
					case 1:
					if (playerControllerOne.WeaponB > 0) {
						playerControllerOne.SwitchWeapon(2);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					} else if (playerControllerOne.WeaponC > 0) {
						playerControllerOne.SwitchWeapon(3);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					}
					break;
					case 2:
					if (playerControllerOne.WeaponC > 0) {
						playerControllerOne.SwitchWeapon(3);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					} else if (playerControllerOne.WeaponA > 0) {
						playerControllerOne.SwitchWeapon(1);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					}
					break;
					case 3:
					if (playerControllerOne.WeaponA > 0) {
						playerControllerOne.SwitchWeapon(1);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					} else if (playerControllerOne.WeaponB > 0) {
						playerControllerOne.SwitchWeapon(2);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					}
					break;
				}
			}

			else if (Input.GetKeyDown("joystick button 1"))
			{
				switch (playerControllerOne.CurrentWeapon) {
					case 1:
					if (playerControllerOne.WeaponC > 0) {
						playerControllerOne.SwitchWeapon(3);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					} else if (playerControllerOne.WeaponB > 0) {
						playerControllerOne.SwitchWeapon(2);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					}
					break;
					case 2:
					if (playerControllerOne.WeaponA > 0) {
						playerControllerOne.SwitchWeapon(1);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					} else if (playerControllerOne.WeaponC > 0) {
						playerControllerOne.SwitchWeapon(3);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					}
					break;
					case 3:
					if (playerControllerOne.WeaponB > 0) {
						playerControllerOne.SwitchWeapon(2);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					} else if (playerControllerOne.WeaponA > 0) {
						playerControllerOne.SwitchWeapon(1);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					}
					break;
				}
			}
		}
	}
	
	#region Playstation Phone
	/// <summary>
	/// Front-screen touch for Utils.PlaystationPhone with the slider closed, with pads at their
	/// fixed centres. A finger starting in the left pad moves. One in the right pad aims, switches
	/// to manual aim and fires. Other began touches check pause, revive and weapons.
	/// </summary>
	private void GetPSPhoneTouchScreenInput()
	{
		int nbTouch = Input.touchCount;
			
		if (nbTouch == 0) {				
			
			if (!(PressingAutoAimShootButton()) && playerControllerOne.Shooting) {
				playerControllerOne.StopShooting();
			}
			
			playerControllerOne.MovementDirection = Vector2.zero;
		}
			
			for (int i = 0; i < nbTouch; ++i) {
				touch = Input.GetTouch(i);
				touchPosition = touch.position;
				lDiff = touchPosition - leftStickCenter;
				rDiff = touchPosition - rightStickCenter;
				leftStickDown = lDiff.sqrMagnitude < padRadiusInPixels * padRadiusInPixels;
				rightStickDown = rDiff.sqrMagnitude < padRadiusInPixels * padRadiusInPixels;
				
				if (touch.phase == TouchPhase.Began) {
					if (leftStickDown) {
						lDiff = touchPosition - leftStickCenter;
						if (lDiff.sqrMagnitude > 1) {
							lDiff.Normalize();
						}
						
						LeftStick.localPosition = new Vector3(LeftStickCenterLocalPosition.x + (touchPosition.x - leftStickCenter.x) / padRadiusInPixels * padRadiusInWorldSpace,
							                                  LeftStickCenterLocalPosition.y + (touchPosition.y - leftStickCenter.y) / padRadiusInPixels * padRadiusInWorldSpace,
						                                      LeftStick.localPosition.z);
						playerControllerOne.MovementDirection = lDiff;
						leftStickTouchId = touch.fingerId;
					} else if (rightStickDown) {
						if (rDiff.sqrMagnitude > 1) {
							rDiff.Normalize();
						}
						
						if (rDiff.sqrMagnitude > 0.01f) {
							playerControllerOne.LookingDirection = rDiff;
						}
						if (!playerControllerOne.ShootStickMode) {
							playerControllerOne.SetAutoAimMode(false);
						}
						if (!playerControllerOne.Shooting) {
							playerControllerOne.StartShooting();
						}
						RightStick.localPosition = new Vector3(RightStickCenterLocalPosition.x + (touchPosition.x - rightStickCenter.x) / padRadiusInPixels * padRadiusInWorldSpace,
							                                   RightStickCenterLocalPosition.y + (touchPosition.y - rightStickCenter.y) / padRadiusInPixels * padRadiusInWorldSpace,
						                                       RightStick.localPosition.z);
						rightStickTouchId = touch.fingerId;
					} else if (PauseButtonPressed(touchPosition) && GUIPauseButtonActive) {
						if (Utils.IsNetworkGame) {
							if (LevelStatus.otherPlayerFinishedLoading) {
								levelStatus.StartEnterPauseMenuRPC();
								EnterPauseMenu();
							}
						}
						else {
							EnterPauseMenu();
						}
					} else if (playerControllerOne.IsControllable) {
						if (revivePossible && ReviveButtonPressed(touchPosition)) {
							StopCoroutine("RevivePressedTimer");
							StartCoroutine("RevivePressedTimer");
						}
						else {
							HandleWeaponSwitching(touchPosition);
						}
					}
				} else if (touch.phase == TouchPhase.Moved) {
					if (leftStickTouchId == touch.fingerId) {
						lDiff = touchPosition - leftStickCenter;
						if (lDiff.sqrMagnitude > 1) {
							lDiff.Normalize();
						}
						
						if (leftStickDown) {
							LeftStick.localPosition = new Vector3(LeftStickCenterLocalPosition.x + (touchPosition.x - leftStickCenter.x) / padRadiusInPixels * padRadiusInWorldSpace,
							                                      LeftStickCenterLocalPosition.y + (touchPosition.y - leftStickCenter.y) / padRadiusInPixels * padRadiusInWorldSpace,
							                                      LeftStick.localPosition.z);
						} else {
							LeftStick.localPosition = new Vector3(LeftStickCenterLocalPosition.x + lDiff.x * padRadiusInWorldSpace,
							                                      LeftStickCenterLocalPosition.y + lDiff.y * padRadiusInWorldSpace,
							                                      LeftStick.localPosition.z);
						}
						playerControllerOne.MovementDirection = lDiff;
					}
					
					if (rightStickTouchId == touch.fingerId) {
							rDiff = touchPosition - rightStickCenter;
						if (rDiff.sqrMagnitude > 1) {
								rDiff.Normalize();
							}
						
							if (rightStickDown) {
							RightStick.localPosition = new Vector3(RightStickCenterLocalPosition.x + (touchPosition.x - rightStickCenter.x) / padRadiusInPixels * padRadiusInWorldSpace,
							                                       RightStickCenterLocalPosition.y + (touchPosition.y - rightStickCenter.y) / padRadiusInPixels * padRadiusInWorldSpace,
							                                       RightStick.localPosition.z);
							} else {
								RightStick.localPosition = new Vector3(RightStickCenterLocalPosition.x + rDiff.x * padRadiusInWorldSpace,
								                                       RightStickCenterLocalPosition.y + rDiff.y * padRadiusInWorldSpace,
								                                       RightStick.localPosition.z);
							}
						
							if (rDiff.sqrMagnitude > 0.01f) {
								playerControllerOne.LookingDirection = rDiff;
							}
							if (!playerControllerOne.ShootStickMode) {
								playerControllerOne.SetAutoAimMode(false);
							}
							if (!playerControllerOne.Shooting) {
								playerControllerOne.StartShooting();
							}
					}
				} else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended) {
					if (leftStickTouchId == touch.fingerId) {
						leftStickDown = false;
						LeftStick.localPosition = LeftStickCenterLocalPosition;
						playerControllerOne.MovementDirection = Vector2.zero;
						leftStickTouchId = -1;
					} else if (rightStickTouchId == touch.fingerId) {
						rightStickDown = false;
						RightStick.localPosition = RightStickCenterLocalPosition;
						playerControllerOne.StopShooting();
						rightStickTouchId = -1;
					}
				}
			}
		}

	
	/// <summary>
	/// Rear touch surface, read as positions only with no phases. A finger in the left circle sets
	/// movement, and one in the right circle aims and fires in manual mode. y is flipped as 480 - y
	/// before the offset from each circle centre is taken.
	/// </summary>
	private void GetSecondaryTouchInputNoPhases()
	{
		if (AndroidInput.secondaryTouchEnabled)
		{
			int nbTouch = AndroidInput.touchCountSecondary;
			
			if (nbTouch == 0) {				
				
				if (!(PressingAutoAimShootButton()) && playerControllerOne.Shooting) {
					playerControllerOne.StopShooting();
				}
				// Movement from the surface is cleared only when the directional keys are idle
				// too.
				if (directionalKeysVector.sqrMagnitude < 0.1f)
				{
				leftStickVector = Vector2.zero;
				playerControllerOne.MovementDirection = Vector2.zero;
				}
			}
			
			for (int i = 0; i < nbTouch; ++i) {
				touch = AndroidInput.GetSecondaryTouch(i);
				touchPosition = touch.position;
				lDiff = new Vector2(touchPosition.x - (secondaryLeftStickCenter.x),  480 - touchPosition.y - secondaryLeftStickCenter.y);
				rDiff = new Vector2(touchPosition.x - (secondaryRightStickCenter.x), 480 - touchPosition.y - secondaryRightStickCenter.y);
				leftStickDown = lDiff.sqrMagnitude < secondaryPadRadiusInPixels * secondaryPadRadiusInPixels;
				rightStickDown = rDiff.sqrMagnitude < secondaryPadRadiusInPixels * secondaryPadRadiusInPixels;
					
					if (leftStickDown) {
					leftStickVector = lDiff;
						leftStickVector.Normalize();
						
						//if finger is only a finger on the left and fingers up, stop firing
						if ((nbTouch == 1) && !(PressingAutoAimShootButton()) && playerControllerOne.Shooting) {
							playerControllerOne.StopShooting();
						}
					
					playerControllerOne.MovementDirection = leftStickVector;
					} else if (rightStickDown) {
						rDiff.Normalize();
						
						if (rDiff.sqrMagnitude > 0.01f) {
							playerControllerOne.LookingDirection = rDiff;
						}
						if (!playerControllerOne.ShootStickMode) {
							playerControllerOne.SetAutoAimMode(false);
						}
						if (!playerControllerOne.Shooting) {
							playerControllerOne.StartShooting();
						}
					
					//if finger is only a finger and has release the key and DirectionalMovement is not pressed, stop moving
					if ((nbTouch == 1) && (directionalKeysVector.sqrMagnitude < 0.1f)) {
						leftStickVector = Vector2.zero;
						playerControllerOne.MovementDirection = Vector2.zero;
					}
					}
					
				
			}
		}
	}

	/// <summary>
	/// Utils.PlaystationPhone single player. With the slider open: directional keys from the P2
	/// axes, the rear surface, key-based pause, revive and weapon buttons, and keys moving the
	/// player when the rear surface gives no movement. With it closed: front touch. In both cases
	/// the shoot button switches to auto-aim and fires.
	/// </summary>
	private void UpdateSinglePlayerPlaystationPhone()
	{
		if (Paused) {
			UpdatePauseMenu();
		} else {
			if (PSPhoneSlided)
			{
				directionalKeysVector.x = Input.GetAxis("Left and Right P2");
				directionalKeysVector.y = Input.GetAxis("Forward and Backward P2");
				directionalKeysVector.Normalize();
			}
			#region On Screen Touch Controls
			if (PSPhoneSlided)
			{
				GetSecondaryTouchInputNoPhases();

			// With the slider open PauseButtonPressed ignores touchPosition and checks only keys.
			if (PauseButtonPressed(touchPosition) && GUIPauseButtonActive) {
					if (Utils.IsNetworkGame) {
						if (LevelStatus.otherPlayerFinishedLoading) {
							levelStatus.StartEnterPauseMenuRPC();
							EnterPauseMenu();
						}
					}
					else {
						EnterPauseMenu();
			}
			}
			}
			else
			{
				GetPSPhoneTouchScreenInput();
			}
			#endregion
			
			#region Controller
		
			if (playerControllerOne.IsControllable) {
				if (PSPhoneSlided)
				{
					if (revivePossible && ReviveButtonPressed(touchPosition)) {
						StopCoroutine("RevivePressedTimer");
						StartCoroutine("RevivePressedTimer");
					}
					
				HandleWeaponSwitching(touchPosition);
					
				// Directional keys move the player only while the rear surface gives no movement.
				if (leftStickVector == Vector2.zero)
				{
					if (directionalKeysVector.sqrMagnitude > 0.1f)
					{
					playerControllerOne.MovementDirection = directionalKeysVector;
				} else {
					playerControllerOne.MovementDirection = Vector2.zero;
				}
					}
				}
				
				// Holding the shoot button switches to auto-aim before firing.
				if (PressingAutoAimShootButton()) {
					if (!playerControllerOne.Shooting) {
						playerControllerOne.SetAutoAimMode(true);
						playerControllerOne.StartShooting();
					}
				} else if (ReleasingAutoAimShootButton()) {
					if (playerControllerOne.Shooting) {
						playerControllerOne.StopShooting();
					}
				}
			}
			#endregion
		}
	}
	#endregion
		
	#region Xbox input
	/// <summary>
	/// Controller single player: left stick moves, right stick aims and fires in twin-stick mode,
	/// buttons 16 to 18 select weapon slots, button 19 fires in auto-aim, and button 9 pauses. A
	/// slot or pause press returns early, so movement is skipped that frame.
	/// </summary>
	void UpdateSinglePlayerXbox() {
		lDiff.y = Input.GetAxis("Vertical");
		lDiff.x = Input.GetAxis("Horizontal");
		
		rDiff.y = Input.GetAxis("RVertical");
		rDiff.x = Input.GetAxis("RHorizontal");
		
		if (paused) {
			if (Input.touchCount > 0) {
				touch = Input.GetTouch(0);
				touchPosition = touch.position;
				UpdatePauseMenu();
			}
		} else {
			if (playerControllerOne.IsControllable) {
				if (Input.GetKey(KeyCode.JoystickButton19) && !ShootStickMode) {
					playerControllerOne.StartShooting();
				}
				if (playerControllerOne.WeaponA > 0 && Input.GetKey(KeyCode.JoystickButton16)) {
					if (playerControllerOne.CurrentWeapon != 1) {
						playerControllerOne.SwitchWeapon(1);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					}
					return;
				}
				if (playerControllerOne.WeaponB > 0 && Input.GetKey(KeyCode.JoystickButton17)) {
					if (playerControllerOne.CurrentWeapon != 2) {
						playerControllerOne.SwitchWeapon(2);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					}
					return;
				}
				if (playerControllerOne.WeaponC > 0 && Input.GetKey(KeyCode.JoystickButton18)) {
					if (playerControllerOne.CurrentWeapon != 3) {
						playerControllerOne.SwitchWeapon(3);
						PlayerOneUI.UpdateWeaponTextureAtlas();
					}
					return;
				}
				if (Input.GetKey(KeyCode.JoystickButton9) && GUIPauseButtonActive) {
					Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
					ShowPauseMainMenu();
					pauseCamera.enabled = true;
					paused = true;
					Time.timeScale = 0f;
					Time.fixedDeltaTime = 0f;
					return;
				}
			}
			
			if (lDiff.sqrMagnitude > 0.1f) {
				lDiff.Normalize();
				playerControllerOne.MovementDirection = lDiff;
			} else {
				playerControllerOne.MovementDirection = Vector2.zero;
			}
	
			if (ShootStickMode) {
				if (rDiff.sqrMagnitude > 0.1f) {
					playerControllerOne.LookingDirection = rDiff;
					if (!shooting_P1) {
						playerControllerOne.StartShooting();
						shooting_P1 = true;
					}
				} else {
					if (shooting_P1) {
						playerControllerOne.StopShooting();
					}
					shooting_P1 = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Controller input for split-screen player one: left stick moves and its knob is smoothed
	/// toward the stick's position, the left trigger fires, button 13 cycles weapons, button 16
	/// revives and button 9 pauses.
	/// </summary>
	void UpdateSplitScreenXboxPlayerOne() {
		lDiff.y = Input.GetAxis("Vertical");
		lDiff.x = Input.GetAxis("Horizontal");
		float triggerState = Input.GetAxis("LTrigger");
		
		if (paused) {
			if (Input.touchCount > 0) {
				touch = Input.GetTouch(0);
				touchPosition = touch.position;
				UpdatePauseMenu();
			}
		} else {
			
			if (revivePossible && Input.GetKeyDown(KeyCode.JoystickButton16)) {
				StopCoroutine("RevivePressedTimer");
				StartCoroutine("RevivePressedTimer");
			}
			
			if (playerControllerOne.IsControllable) {
				if (triggerState > 0) {
					if (!shooting_P1) {
						playerControllerOne.StartShooting();
						shooting_P1 = true;
					}
				} else {
					if (shooting_P1) {
						playerControllerOne.StopShooting();
						shooting_P1 = false;
					}
				}
				if (Input.GetKeyDown(KeyCode.JoystickButton13)) {
					switch (playerControllerOne.CurrentWeapon) {
					case 1:
						if (playerControllerOne.WeaponB > 0) {
							playerControllerOne.SwitchWeapon(2);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						} else if (playerControllerOne.WeaponC > 0) {
							playerControllerOne.SwitchWeapon(3);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
						break;
					case 2:
						if (playerControllerOne.WeaponC > 0) {
							playerControllerOne.SwitchWeapon(3);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						} else if (playerControllerOne.WeaponA > 0) {
							playerControllerOne.SwitchWeapon(1);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
						break;
					case 3:
						if (playerControllerOne.WeaponA > 0) {
							playerControllerOne.SwitchWeapon(1);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						} else if (playerControllerOne.WeaponB > 0) {
							playerControllerOne.SwitchWeapon(2);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
						break;
					}
				}
				
				if (Input.GetKeyDown(KeyCode.JoystickButton9) && GUIPauseButtonActive) {
					Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
					ShowPauseMainMenu();
					pauseCamera.enabled = true;
					paused = true;
					Time.timeScale = 0f;
					Time.fixedDeltaTime = 0f;
					return;
				}
				float smoothTime = 0.05f;
				Vector3 normalizeTarget;
				
				if (lDiff.sqrMagnitude > 0.1f) {
					normalizeTarget = new Vector3(LeftStickCenterLocalPosition.x + lDiff.x * padRadiusInWorldSpace,
					                              LeftStickCenterLocalPosition.y + lDiff.y * padRadiusInWorldSpace,
					                              LeftStick.localPosition.z);
					
					lDiff.Normalize();
					playerControllerOne.MovementDirection = lDiff;
				} else {
					normalizeTarget = LeftStickCenterLocalPosition;
					playerControllerOne.MovementDirection = Vector2.zero;
				}
				
				LeftStick.localPosition = new Vector3(Mathf.SmoothDamp(LeftStick.localPosition.x, normalizeTarget.x, ref velocityLeft.x, smoothTime, 10f),
				                                      Mathf.SmoothDamp(LeftStick.localPosition.y, normalizeTarget.y, ref velocityLeft.y, smoothTime, 10f),
				                                      LeftStick.localPosition.z);
			}
		}
	}
	
	/// <summary>
	/// Revive by mashing. Each press restarts this coroutine, counts up and shrinks the button. The
	/// counter goes back to 1 only after 0.2 s without a press, because a new press stops this run
	/// before it resets. From 1, the eighth quick press makes 9, which exceeds the max of 8, and
	/// revives whichever player is crawling if the other is not dead. Both controllers must exist.
	/// </summary>
	IEnumerator RevivePressedTimer() {
		reviveButtonPressedTimes++;
		
		StopCoroutine("ReviveButtonGrow");
		StopCoroutine("ReviveButtonShrink");
		// Shrink target falls with each press: at a count of 2 it is 0.3 + 0.7 * 0.75 = 0.825 of
		// full size.
		float revivePercent = 1f - (float) reviveButtonPressedTimes / reviveButtonPressedTimesMax;
		StartCoroutine("ReviveButtonShrink", 0.3f + 0.7f * revivePercent);
		
		if (playerControllerOne.Crawling) {
			// The standing partner plays the reviving animation.
			playerControllerTwo.PlayReviveOtherPlayerAnimation();
		} else if (playerControllerTwo.Crawling) {
			playerControllerOne.PlayReviveOtherPlayerAnimation();
		}
		if (cameraAudioSource) {
			Utils.PlaySoundClip(cameraAudioSource, soundReviveTry);
		}
		if (reviveButtonPressedTimes > reviveButtonPressedTimesMax) {
			if (playerControllerOne.Crawling && !playerControllerTwo.Dead) {
				if (cameraAudioSource)	{
					Utils.PlaySoundClip(cameraAudioSource, soundReviveSuccess);
				}
				RevivePossible = false;
				playerControllerOne.ReviveFromCrawling();
				InitCharacterIcon(currentPlayerOneCharacter, 1);
				ReviveBanner.gameObject.SetActiveRecursively(false);
			} else if (playerControllerTwo.Crawling && !playerControllerOne.Dead) {
				if (cameraAudioSource)	{
					Utils.PlaySoundClip(cameraAudioSource, soundReviveSuccess);
				}
				RevivePossible = false;
				playerControllerTwo.ReviveFromCrawling();
				InitCharacterIcon(currentPlayerTwoCharacter, 2);
				ReviveBanner.gameObject.SetActiveRecursively(false);
			}
		}
		yield return new WaitForSeconds(reviveButtonDelayTimer);
		StartCoroutine("ReviveButtonGrow");
		reviveButtonPressedTimes = 1;
	}
	
	/// <summary>
	/// Controller input for split-screen player two: the right stick moves player two with a
	/// smoothed knob, the right trigger fires and button 14 cycles weapons.
	/// </summary>
	void UpdateSplitScreenXboxPlayerTwo() {
		rDiff.y = Input.GetAxis("RVertical");
		rDiff.x = Input.GetAxis("RHorizontal");
		float triggerState = Input.GetAxis("RTrigger");
		if (Paused == false && playerControllerTwo.IsControllable) {
			if (triggerState > 0) {
				if (!shooting_P2) {
					playerControllerTwo.StartShooting();
					shooting_P2 = true;
				}
			} else {
				if (shooting_P2) {
					playerControllerTwo.StopShooting();
					shooting_P2 = false;
				}
			}
			
			if (Input.GetKeyDown(KeyCode.JoystickButton14)) {
				switch (playerControllerTwo.CurrentWeapon) {
				case 1:
					if (playerControllerTwo.WeaponB > 0) {
						playerControllerTwo.SwitchWeapon(2);
						PlayerTwoUI.UpdateWeaponTextureAtlas();
					} else if (playerControllerTwo.WeaponC > 0) {
						playerControllerTwo.SwitchWeapon(3);
						PlayerTwoUI.UpdateWeaponTextureAtlas();
					}
					break;
				case 2:
					if (playerControllerTwo.WeaponC > 0) {
						playerControllerTwo.SwitchWeapon(3);
						PlayerTwoUI.UpdateWeaponTextureAtlas();
					} else if (playerControllerTwo.WeaponA > 0) {
						playerControllerTwo.SwitchWeapon(1);
						PlayerTwoUI.UpdateWeaponTextureAtlas();
					}
					break;
				case 3:
					if (playerControllerTwo.WeaponA > 0) {
						playerControllerTwo.SwitchWeapon(1);
						PlayerTwoUI.UpdateWeaponTextureAtlas();
					} else if (playerControllerTwo.WeaponB > 0) {
						playerControllerTwo.SwitchWeapon(2);
						PlayerTwoUI.UpdateWeaponTextureAtlas();
					}
					break;
				}
			}
			
			Vector3 normalizeTarget;
			float smoothTime = 0.05f;
			
			if (rDiff.sqrMagnitude > 0.1f) {			
				normalizeTarget = new Vector3(RightStickCenterLocalPosition.x + rDiff.x * padRadiusInWorldSpace,
				                              RightStickCenterLocalPosition.y + rDiff.y * padRadiusInWorldSpace,
				                              RightStick.localPosition.z);
				rDiff.Normalize();
				playerControllerTwo.MovementDirection = rDiff;
			} else {
				normalizeTarget = RightStickCenterLocalPosition;
				playerControllerTwo.MovementDirection = Vector2.zero;
			}
			
			RightStick.localPosition = new Vector3(Mathf.SmoothDamp(RightStick.localPosition.x, normalizeTarget.x, ref velocityRight.x, smoothTime, 10f),
				                                   Mathf.SmoothDamp(RightStick.localPosition.y, normalizeTarget.y, ref velocityRight.y, smoothTime, 10f),
			                                       RightStick.localPosition.z);
		}
	}
	#endregion
	
	#region Android Config
	/// <summary>
	/// Gets the Android Configuration through JNI: UnityPlayer.currentActivity, then
	/// getResources(), then getConfiguration(). Only the configuration object is kept.
	/// </summary>
	private void InitAndroidConfigLink() {
	    using(AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
	        currentConfig = currentActivity.Call<AndroidJavaObject>("getResources")
	                            .Call<AndroidJavaObject>("getConfiguration");
	    }
	}
	
	/// <summary>
	/// Polls every 2 s of scaled time, so polling pauses while timeScale is 0. navigationHidden
	/// values 0 and 2 count as closed and show the pads and pause button. Any other value counts as
	/// open and hides them. Pads are changed only when their visibility disagrees with the state.
	/// </summary>
	private IEnumerator CheckForPhoneSlidedStatus() {

		while (true) {
	        int nav = currentConfig.Get<int>("navigationHidden");
	    	if (nav == 2 || nav == 0) {
			PSPhoneSlided = false;
			if (!LeftControlPad.gameObject.active) {
				ShowPads();
				PauseButton.gameObject.active = true;
				}
			}
			else {
			PSPhoneSlided = true;
			if (LeftControlPad.gameObject.active == true)
			{
					SetLeftStickActive(false);
					SetRightStickActive(RightStickMode.None);
					PauseButton.gameObject.active = false;
				}
			}
			yield return new WaitForSeconds(2f);
		}
	}
	#endregion
	
	#region Update function stuff
	
	
	/// <summary>
	/// Orientation is set every frame. Only the split-screen branch reads inputDeviceP1 and
	/// inputDeviceP2; single player chooses between the Utils.PlaystationPhone and iPad handlers.
	/// </summary>
	void Update() {
		Utils.SetScreenOrientation(true);
		
		if (playersLoadedInLevel) {
			if (splitScreen) {
				if (inputDeviceP1 == InputDevice.iPhone && inputDeviceP2 == InputDevice.iPhone) {
					UpdateSplitScreen();
				} else {
					if (inputDeviceP1 == InputDevice.Keys) {
						UpdateSinglePlayerKeys();
					} else if (inputDeviceP1 == InputDevice.XBox) {
						UpdateSplitScreenXboxPlayerOne();
					}
					
					if (inputDeviceP2 == InputDevice.XBox) {
						UpdateSplitScreenXboxPlayerTwo();
					}
				}
			} else {
				if (Utils.PlaystationPhone)
				{
					UpdateSinglePlayerPlaystationPhone();
				}
				else {
					UpdateSinglePlayerIPad();
				}
			}
		}
	}
	#endregion
	public void UpdateMouse3DPosition() {
	}
	
	/// <summary>
	/// Survival progress is saved on quit; story progress is not saved here.
	/// </summary>
	void OnApplicationQuit() {
		if (survivalMode)
		{
			SavePPStats();
		}
	}
	
	#region Network Pause/Unpause/restart
	
	/// <summary>
	/// Server side: the client's request opens a yes/no confirm, and
	/// ConfirmClientRequestToRestartLevel handles the answer.
	/// </summary>
	public void ClientRequestsLevelRestart() {
		ActivateConfirmMenu(true, "Client wants\nto restart the level\nRestart?");
		currentPMenuState = PauseMenuState.ConfirmClientRequestToRestartLevel;
	}
	
	/// <summary>
	/// Shows the denial for 100 frames; it counts rendered frames rather than seconds, and yield
	/// null still advances while time is frozen.
	/// </summary>
	private IEnumerator DisplayServerDeniedRequest() {
		textMeshConfirmMessage.gameObject.active = true;
		textMeshConfirmMessage.text = "Server denied\nrequest";
		pauseBob.active = false;
		
		Debug.Log("wait for 2 seconds .. .");
		int count = 0;
		while (count < 100) {
			yield return null;
			count++;
		}
		Debug.Log(" 2 seconds passed.. .");
		textMeshConfirmMessage.gameObject.active = false;
		pauseBob.active = true;
	}
	
	/// <summary>
	/// Closes the confirm, shows the denial and returns the client to the main pause state.
	/// </summary>
	public void ClientRestartRequestDenied() {
		ActivateConfirmMenu(false, string.Empty);
		
		StartCoroutine(DisplayServerDeniedRequest());
		
		currentPMenuState = PauseMenuState.PauseMenu;
		
	}
	#endregion
}
