/*
 * Runs the title-screen menus of the game as one MonoBehaviour. Awake reads stored settings and
 * save flags through EPP, builds the key-navigation graph of ColliderNode objects and starts
 * StartMenu, which reveals the first buttons and then runs UpdateTouch again and again for the
 * life of the scene. UpdateTouch takes one input event from InputGUI and dispatches on menuState
 * (and, on the main screen, on mainMenuMode) to the BA_ coroutines, which switch the visible
 * groups, write game settings and move the state on. Local Wi-Fi play uses Unity's legacy Network
 * API and LanBroadcastService: a host calls CreateWifiServer, waits for OnServerInitialized and
 * then broadcasts a '~'-separated description, which clients parse into HostInfo entries shown in
 * the lobby. After a connection the RPC methods copy the host's progress and character into the
 * client's stored settings, and every path ends in LoadLevel or a direct scene load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

[RequireComponent(typeof(AudioSource))]
public class MainMenu : MonoBehaviour
{
	/// <summary>
	/// One lobby entry per broadcasting host, keyed by serverIP in OnServerFound. The field
	/// defaults stand until ProcessHostData parses a complete message, so a host whose broadcast
	/// does not parse still shows as a 'manual connection' entry with gameVersion 13, which
	/// LobbyUpdate then compares against its own 14.
	/// </summary>
	private class HostInfo
	{
		/// <summary>
		/// Refreshed on every broadcast from this IP; PollHostList drops the entry once it is older
		/// than serverSlotTimeout seconds.
		/// </summary>
		public DateTime messageReceivedTime;

		public int serverPort;

		public string serverName = "manual connection";

		public string serverIP;

		public string serverInfo;

		public string serverCharacter = Utils.CharacterName(0);

		public GameMode serverGameMode = GameMode.Arcade;

		public int maxLevelUnlocked;

		public int totalScoreOrMoney;

		public float timeSurvival = 0.001f;

		public int currentWave;

		public string difficulty = "EASY";

		public int gameVersion = 13;
	}

	/// <summary>
	/// Values start at 1 and travel as integers in the host broadcast; ProcessHostData rejects any
	/// number outside 1 to 4 with Enum.IsDefined, so 0 is never a valid mode on the wire.
	/// </summary>
	public enum GameMode
	{
		Arcade = 1,
		Mercenary,
		SurvivalClassic,
		SurvivalWave
	}

	/// <summary>
	/// Picks the scene and the PPS_Survival_Mode flag in LoadLevel: both gameplay values load the
	/// GamePlay scene and differ only in that flag, while LevelSelectMenu loads its own scene.
	/// </summary>
	public enum LevelToLoad
	{
		LevelSelectMenu,
		GamePlayCampaign,
		GamePlaySurvival
	}

	/// <summary>
	/// Sub-state read only while menuState is MainMenu; it tells UpdateTouch which row of buttons
	/// is live, and WifiLobby also keeps PollHostList looping and lets OnGUI draw the IP field.
	/// </summary>
	public enum MainMenuMode
	{
		MultiplayerMode,
		NewLoadGame,
		WifiLobby,
		MainMenu
	}

	/// <summary>
	/// Selects the branch of UpdateTouch that handles the next tap; each coroutine that switches
	/// screens sets it together with the visible groups and escapeColliderNode.
	/// </summary>
	public enum MenuState
	{
		MainMenu,
		ModeSelect,
		CharacterSelect,
		DifficultySelect,
		StorySlides,
		LoadMenu,
		OptionsMenu,
		CreditsMenu1,
		CreditsMenu2,
		CreditsMenu3,
		GameInProgressOverWrite,
		SurvivalModeSelect,
		ServerFull,
		WaitingToConnect,
		ReadingAboutWifi
	}

	/// <summary>
	/// LoadLevel writes co-op and split-screen flags for the first three values; Online reaches
	/// UpdateTouch only as a button that opens the about-Wi-Fi text.
	/// </summary>
	public enum MultiPlayerMode
	{
		SinglePlayer,
		SplitScreen,
		LocalWifi,
		Online
	}

	/// <summary>
	/// Seconds each PlayButtonClickedAnimation holds; since UpdateTouch waits on that coroutine, no
	/// other tap is read during this time.
	/// </summary>
	private const float BUTTON_CLICKED_TIME = 0.3f;

	private const float HOST_LIST_REFRESH_RATE = 1f;

	private const string GAME_NAME = "GUERRILA BOBS test";

	private const bool FILTER_NAT_HOSTS = false;

	private const bool USE_NAT = false;

	private const int MAX_PLAYERS_PER_GAME = 2;

	public bool debugMouseMode = true;

	public LanBroadcastService lanBroadcastService;

	/// <summary>
	/// Written to both PP_Health and PP_MaxHealth when a difficulty is chosen, so a new campaign
	/// starts at full health.
	/// </summary>
	public float healthBob = 600f;

	/// <summary>
	/// Lives for a new campaign: Easy writes livesEasy to PP_Lives and Hard writes livesHard.
	/// </summary>
	private int livesEasy = 9;

	private int livesHard = 5;

	public float buttonAppearTime = 0.1f;

	/// <summary>
	/// Awake fills elements 1 to 4 from PP_SaveSlot1 to PP_SaveSlot4, matching the 1-based slot
	/// numbers used by the load menu; element 0 stays false.
	/// </summary>
	private bool[] saveSlotActive = new bool[5];

	/// <summary>
	/// Node that key navigation currently focuses; passed by ref to InputGUI and
	/// ColliderNode.SetCurrentNodeColliderTo, and started on the single-player button by
	/// InitButtonKeysNavigation.
	/// </summary>
	private ColliderNode currentColliderNode;

	/// <summary>
	/// Handed to InputGUI every frame as the back target of the current screen; each screen change
	/// sets it to that screen's back or No button.
	/// </summary>
	private ColliderNode escapeColliderNode;

	private ColliderNode ArcadeMercenarySurvivalButtonNode;

	private ColliderNode ArcadeMercenaryBackButtonNode;

	private ColliderNode characterSelectBackButtonNode;

	private ColliderNode buttonConnectToIpAddressNode;

	private ColliderNode buttonManualConnectNode;

	private ColliderNode buttonShowServerInfoNode;

	private ColliderNode buttonNewGameNode;

	private ColliderNode buttonJoinGameNode;

	private ColliderNode buttonLoadGameNode;

	private ColliderNode buttonOptionsNode;

	private ColliderNode buttonAchievementsNode;

	private ColliderNode buttonQuitNode;

	private ColliderNode buttonSinglePlayerNode;

	private ColliderNode buttonMultiPlayerNode;

	private ColliderNode buttonOnlineNode;

	private ColliderNode SurvivalButtonClassicNode;

	private ColliderNode SurvivalButtonWaveNode;

	private ColliderNode GameInProgressYesNode;

	private ColliderNode GameInProgressNoNode;

	private ColliderNode autosaveSlotStoryRectangleNode;

	private ColliderNode autosaveSlotSurvivalRectangleNode;

	private ColliderNode saveBackButtonNode;

	private ColliderNode boundsMusicNode;

	private ColliderNode boundsSfxNode;

	private ColliderNode boundsShowPadsNode;

	private ColliderNode boundsCreditsNode;

	private ColliderNode boundsOptionsBackNode;

	private ColliderNode characterSantaNode;

	private ColliderNode characterBobNode;

	private ColliderNode characterMiniGoreNode;

	private ColliderNode characterScottishNode;

	private ColliderNode boundsHardNode;

	private ColliderNode boundsEasyNode;

	private ColliderNode boundsArcadeNode;

	private ColliderNode boundsMercenaryNode;

	private ColliderNode boundsDiffBackNode;

	/// <summary>
	/// Built from index 1 up in InitButtonKeysNavigation, so element 0 stays null, matching the
	/// 1-based save slots.
	/// </summary>
	private ColliderNode[] saveSlotRectangleNode;

	private ColliderNode[] saveGameOverwriteYesSlotNode;

	private ColliderNode[] saveGameOverwriteNoSlotNode;

	/// <summary>
	/// One node per lobby slot; the neighbour wiring reads elements 0 and 1 directly, so at least
	/// two host slots must be assigned in the inspector.
	/// </summary>
	private ColliderNode[] hostsListButtonCollidersNode;

	public Camera mainMenuCamera;

	public Transform[] tips;

	public TextMesh LoadingText;

	public AudioSource MusicPlayer;

	public GameObject MainMenuParent;

	public GameObject MainMenuBlackBackground;

	public GameObject MainMenuGroup;

	public GameObject CreditsMenu1Group;

	public GameObject CreditsMenu2Group;

	public GameObject CreditsMenu3Group;

	public GameObject DifficultySelectMenuGroup;

	public GameObject MainMenuNewLoadGameGroup;

	public GameObject MainMenuMultiplayerModeGroup;

	public GameObject ArcadeMercenarySelectGroup;

	public Collider ArcadeMercenarySurvivalButton;

	public Collider ArcadeMercenaryBackButton;

	public GameObject BubbleArcadeInfo;

	public GameObject BubbleMercenaryInfo;

	public GameObject OptionsMenuGroup;

	public GameObject BGCredits;

	public TextMesh textMeshAboutWifi;

	public Collider characterSelectBackButton;

	public Collider buttonConnectToIpAddress;

	public Collider buttonManualConnect;

	public Collider buttonShowServerInfo;

	public Collider buttonNewGame;

	public Collider buttonJoinGame;

	public Collider buttonLoadGame;

	public Collider buttonOptions;

	public Collider buttonCrystal;

	public Collider buttonLeaderboards;

	public Collider buttonSinglePlayer;

	public Collider buttonMultiPlayer;

	public Collider buttonSameDevice;

	public Collider buttonLocalWiFi;

	public Collider buttonOnline;

	public Font normalIphoneFont;

	public Font iphone4Font;

	public BoxCollider textFieldIPBoundaries;

	public BoxCollider textFieldPortBoundaries;

	/// <summary>
	/// True when Awake finds any autosave or numbered slot in use; when false, Load Game behaves
	/// like New Game and the Join button takes the Load button's place.
	/// </summary>
	private bool showLoadMenu;

	public GUISkin guiSkinConnect;

	/// <summary>
	/// Guard so only one WaitUntilClientReceivesServerPlayerType runs at a time, even if a connect
	/// button is tapped again while a connection attempt is pending.
	/// </summary>
	private bool waitingUntilClientReceivesServerPlayerType;

	/// <summary>
	/// Set only by ShowManualConnectUI; OnGUI draws the IP text field only while it is true and the
	/// lobby is open.
	/// </summary>
	private bool enteringManualIP;

	public GameObject localWifiLobbyGroup;

	public GameObject loadingScreen;

	public GameObject MainMenuButtonsGroup;

	public GameObject GameInProgressButtonsGroup;

	public GUITexture mouseCursor;

	public TextMesh checkFirewallText;

	public AudioClip soundClick;

	public AudioClip soundPop;

	public AudioClip soundClickBack;

	public AudioClip soundClickError;

	public AudioClip soundSlide;

	public AudioClip soundMenuSwitchButton;

	public GameObject particleSparks;

	/// <summary>
	/// GUI-space rectangle computed once in Awake by SetIPFieldBounds from the IP box collider and
	/// the camera.
	/// </summary>
	private Rect textFieldIPBounds;

	/// <summary>
	/// Mode picked when the overwrite prompt opened; the Yes branch of the GameInProgressOverWrite
	/// state acts on it.
	/// </summary>
	private GameMode gameInProgressClickMode = GameMode.Arcade;

	public GameObject CharacterSelectMenuGroup;

	public GameObject CharacterSelectGroup;

	public GameObject JohnGoreLockedImage;

	public TextMesh CharacterTextSanta;

	public TextMesh CharacterTextBob;

	public TextMesh CharacterTextScottish;

	public TextMesh CharacterTextJohn;

	public TextMesh CharacterTextJohnLocked;

	public TextMesh SelectPlayerOneTwoText;

	public GameObject SurvivalModeSelectGroup;

	public Collider SurvivalButtonClassic;

	public Collider SurvivalButtonWave;

	public Collider GameInProgressYes;

	public Collider GameInProgressNo;

	public MeshRenderer DifficultyEasyGradientMesh;

	public MeshRenderer DifficultyHardGradientMesh;

	public TextMesh autosaveSlotStoryText;

	public TextMesh autosaveSlotSurvivalText;

	public TextMesh[] saveSlotText;

	public TextMesh autosaveSlotStoryHeaderText;

	public TextMesh autosaveSlotSurvivalHeaderText;

	public TextMesh[] saveSlotHeaderText;

	public Collider autosaveSlotStoryRectangle;

	public Collider autosaveSlotSurvivalRectangle;

	public Collider[] saveSlotRectangle;

	public GameObject autosaveSlotStoryThumb;

	public GameObject autosaveSlotSurvivalThumb;

	public GameObject[] saveSlotThumb;

	public Collider saveBackButton;

	public Transform saveGameMenuGroup;

	public Transform saveGameOverwriteGroupBlack;

	public Transform[] saveGameOverwriteGroupSlot;

	public GameObject emptySlotSurvival;

	public GameObject emptySlotStory;

	public GameObject[] emptySlots;

	public Collider[] saveGameOverwriteYesSlot;

	public Collider[] saveGameOverwriteNoSlot;

	private MainMenuMode mainMenuMode = MainMenuMode.MainMenu;

	/// <summary>
	/// Read from PP_JohnGoreUnlocked in Awake; while true, the John Gore button is hidden and taps
	/// on it or its lock image only give the error sound and the locked label.
	/// </summary>
	private bool johnGoreLocked = true;

	public Collider boundsMusic;

	public Collider boundsSfx;

	public Collider boundsShowPads;

	public Collider boundsTellFriend;

	public Collider boundsCredits;

	public Collider boundsOptionsBack;

	public Collider characterSanta;

	public Collider characterBob;

	public Collider characterMiniGore;

	public Collider characterScottish;

	public Collider boundsHard;

	public Collider boundsEasy;

	public Collider boundsArcade;

	public Collider boundsMercenary;

	public Collider boundsDiffBack;

	/// <summary>
	/// Index of the story slide on screen; the difficulty buttons show slide 0, each StorySlides
	/// tap advances it, and the fourth tap (index 4) loads the level select.
	/// </summary>
	private int storySlideIndex;

	/// <summary>
	/// Stored PP_TimeLevel; a value above zero makes ResumeGame go straight into the campaign level
	/// instead of the level select.
	/// </summary>
	private float timeLevelInProgress = 0f;

	private float timeSurvivalLevelInProgress = 0f;

	private TextMesh textServerFullOrDisconnectedFromServer;

	/// <summary>
	/// Mode given to the last CreateWifiServer call; StartBroadCastingServerInfo reads it to choose
	/// between campaign score and survival score in the announcement.
	/// </summary>
	private GameMode serverCreatedGameMode = GameMode.Arcade;

	public TextMesh textNetworkNotifications;

	public TextMesh textSearchingForServers;

	/// <summary>
	/// Mirror of PP_ShowPads, toggled on the options screen and shown by the colour of its button.
	/// </summary>
	private bool showPads = true;

	/// <summary>
	/// Four slides loaded in CharacterSelectionCompleted only when character 0 is picked for a
	/// campaign.
	/// </summary>
	private Texture[] storyTextures = new Texture[4];

	/// <summary>
	/// Static, so it outlives a scene load. Set when a client loses its host, it makes StartMenu
	/// show the disconnected panel on the next menu load and makes UpdateTouch treat a frame as
	/// input, which in CharacterSelect runs the back action.
	/// </summary>
	public static bool mustDisconnectFromServer;

	private MenuState menuState;

	public GameObject serverFullGroup;

	/// <summary>
	/// Makes DisplayNetworkRelatedMessageFor ignore new notices while one is still on screen.
	/// </summary>
	private bool displayingNetworkMessage;

	/// <summary>
	/// Mode that the character choice belongs to; set from the mode buttons or, on a client, from
	/// the host's prefs RPC, and read by CharacterSelectionCompleted to choose campaign or survival
	/// handling.
	/// </summary>
	private GameMode characterSelectClickMode = GameMode.Arcade;

	/// <summary>
	/// Character ids as mapped in UpdateTouch: 0 for characterBob, 1 for characterMiniGore, 2 for
	/// characterScottish and 6 for characterSanta; -1 means nothing picked yet, which split screen
	/// uses to tell the first pick from the second.
	/// </summary>
	private int playerOneCharacter = -1;

	private int playerTwoCharacter = -1;

	private int hostCount;

	public Collider[] hostsListButtonColliders;

	private Transform[] hostListThumbTransforms;

	private TextMesh[] hostListHeaders;

	private TextMesh[] hostListStats;

	/// <summary>
	/// Host's character id as received by a client through the campaign or survival prefs RPC; -1
	/// until then, and WaitUntilClientReceivesServerPlayerType takes its change as the sign that
	/// the connection is usable.
	/// </summary>
	private int serverPlayerType = -1;

	/// <summary>
	/// Overwritten in CacheReferencesWifiLocal with the number of host slots assigned in the
	/// inspector.
	/// </summary>
	private int maxHostsToDisplay = 3;

	/// <summary>
	/// Cleared by CreateWifiServer and set by StartBroadCastingServerInfo, which
	/// OnServerInitialized runs; WaitForServerToInitialize polls it.
	/// </summary>
	private bool serverInitialized;

	/// <summary>
	/// Seconds between PollHostList passes.
	/// </summary>
	public float intervalHostListRefresh = 0.1f;

	public int listenPort = 25000;

	private string manualConnectionServerIP = string.Empty;

	/// <summary>
	/// Filled by OnServerFound from the broadcast service and pruned by PollHostList; lobby slot i
	/// always shows element i.
	/// </summary>
	private List<HostInfo> hostInfoMessagesReceived;

	/// <summary>
	/// Created once in Awake so the same delegate is handed to every StartSearchBroadCasting call.
	/// </summary>
	private LanBroadcastService.delJoinServer delegateJoinServer;

	/// <summary>
	/// Listed host chosen in the lobby, or null for a manual IP connection; OnConnectedToServer
	/// uses it to choose the name shown for the other device.
	/// </summary>
	private HostInfo serverConnectedTo;

	/// <summary>
	/// Per slot, 1 to 4, true while that slot's overwrite prompt is open; while any is set the load
	/// menu only accepts that prompt's Yes or No.
	/// </summary>
	private bool[] overwriteSlot = new bool[5];

	/// <summary>
	/// Seconds without a broadcast after which PollHostList drops a host from the lobby.
	/// </summary>
	public float serverSlotTimeout = 0.9f;

	private GameObject musicButton;

	private GameObject sfxButton;

	private GameObject showPadsButton;

	private GameObject tellFriendButton;

	private GameObject creditsButton;

	private GameObject optionsBackButton;

	/// <summary>
	/// Mode of the game being set up; LoadLevel, the SaveManager calls and the character logic all
	/// branch on it.
	/// </summary>
	private MultiPlayerMode multiPlayerMode;

	/// <summary>
	/// Mode chosen on the first menu row, copied into multiPlayerMode when New Game or Load Game is
	/// tapped.
	/// </summary>
	private MultiPlayerMode menuNewLoadMode;

	/// <summary>
	/// Read once in Awake; while true, starting a new survival run asks for overwrite confirmation
	/// and the survival autosave can be resumed.
	/// </summary>
	private bool survivalInProgress;

	/// <summary>
	/// Read once in Awake from PP_GameInProgress; while true, choosing a campaign mode or a
	/// numbered save slot asks for confirmation, and the story autosave can be resumed.
	/// </summary>
	private bool gameInProgress;

	/// <summary>
	/// Set when the host refuses this client as an extra player, so OnDisconnectedFromServer leaves
	/// the server-full message in place.
	/// </summary>
	private bool serverRequestedDisconnection;

	/// <summary>
	/// Callback given to LanBroadcastService through delegateJoinServer. A known IP has its
	/// message, parsed fields and timestamp refreshed in place; an unknown IP gets a new entry
	/// appended, so the lobby keeps one entry per address and the refresh time keeps it from being
	/// pruned.
	/// </summary>
	private void OnServerFound(string serverIP, string message)
	{
		bool hostAlreadyListed = false;
		for (int i = 0; i < hostInfoMessagesReceived.Count; i++)
		{
			if (hostInfoMessagesReceived[i].serverIP.Equals(serverIP))
			{
				hostAlreadyListed = true;
				hostInfoMessagesReceived[i].serverInfo = message;
				ProcessHostData(hostInfoMessagesReceived[i], message);
				hostInfoMessagesReceived[i].messageReceivedTime = DateTime.Now;
			}
		}
		if (!hostAlreadyListed)
		{
			HostInfo hostInfo = new HostInfo();
			hostInfo.messageReceivedTime = DateTime.Now;
			hostInfo.serverIP = serverIP;
			hostInfo.serverInfo = message;
			ProcessHostData(hostInfo, message);
			hostInfoMessagesReceived.Add(hostInfo);
		}
	}

	/// <summary>
	/// Selection and deselection hooks for the difficulty nodes, registered in
	/// InitButtonKeysNavigation; they toggle the gradient highlight and ignore the collider
	/// argument.
	/// </summary>
	private void FocusEasyDifficulty(Collider easyCollider)
	{
		DifficultyEasyGradientMesh.enabled = true;
	}

	private void UnfocusEasyDifficulty(Collider easyCollider)
	{
		DifficultyEasyGradientMesh.enabled = false;
	}

	private void FocusHardDifficulty(Collider hardCollider)
	{
		DifficultyHardGradientMesh.enabled = true;
	}

	private void UnfocusHardDifficulty(Collider hardCollider)
	{
		DifficultyHardGradientMesh.enabled = false;
	}

	/// <summary>
	/// Writes the split-screen and co-op flags for the current mode before loading, because the
	/// next scene reads them from EPP. Survival writes PPS_COOP and the campaign writes PP_COOP, so
	/// one kind of run never changes the other's flag. LocalWifi also stops broadcasting and clears
	/// LevelStatus.otherPlayerFinishedLoading, which OtherPlayerStartedLevelRPC sets again once the
	/// other side has started.
	/// </summary>
	private IEnumerator LoadLevel(LevelToLoad levelToLoad)
	{
		switch (multiPlayerMode)
		{
		case MultiPlayerMode.SinglePlayer:
			EPP.SetInt("PP_Split_Screen", 0);
			EPP.SetInt("PP_Network_COOP", 0);
			if (levelToLoad == LevelToLoad.GamePlaySurvival)
			{
				EPP.SetInt("PPS_COOP", 0);
			}
			else
			{
				EPP.SetInt("PP_COOP", 0);
			}
			break;
		case MultiPlayerMode.SplitScreen:
			EPP.SetInt("PP_Split_Screen", 1);
			if (levelToLoad == LevelToLoad.GamePlaySurvival)
			{
				EPP.SetInt("PPS_COOP", 1);
			}
			else
			{
				EPP.SetInt("PP_COOP", 1);
			}
			EPP.SetInt("PP_Network_COOP", 0);
			break;
		case MultiPlayerMode.LocalWifi:
			lanBroadcastService.StopBroadCasting();
			EPP.SetInt("PP_Split_Screen", 0);
			LevelStatus.otherPlayerFinishedLoading = false;
			if (levelToLoad == LevelToLoad.GamePlaySurvival)
			{
				EPP.SetInt("PPS_COOP", 1);
			}
			else
			{
				EPP.SetInt("PP_COOP", 1);
			}
			EPP.SetInt("PP_Network_COOP", 1);
			break;
		}
		switch (levelToLoad)
		{
		case LevelToLoad.GamePlayCampaign:
			ShowLoadingScreen();
			EPP.SetInt("PPS_Survival_Mode", 0);
			// One frame passes after the loading screen is shown so it can be drawn before the
			// scene load starts.
			yield return null;
			Utils.LoadApplicationLevel("GamePlay");
			break;
		case LevelToLoad.GamePlaySurvival:
			ShowLoadingScreen();
			EPP.SetInt("PPS_Survival_Mode", 1);
			yield return null;
			Utils.LoadApplicationLevel("GamePlay");
			break;
		case LevelToLoad.LevelSelectMenu:
			EPP.SetInt("PPS_Survival_Mode", 0);
			// The story slides already occupy the loading screen object, so it is left as it is
			// rather than reset to the loading view.
			if (menuState != MenuState.StorySlides)
			{
				ShowLoadingScreen();
			}
			Utils.LoadApplicationLevel("LevelSelectMenu");
			yield return null;
			break;
		}
	}

	/// <summary>
	/// Order matters here: the navigation graph and cached lobby references must exist before
	/// StartMenu runs, since StartMenu may write to textServerFullOrDisconnectedFromServer on its
	/// first step, and hostInfoMessagesReceived must exist before any search or broadcast callback
	/// arrives.
	/// </summary>
	private void Awake()
	{
		InitButtonKeysNavigation();
		// Screens wider than 480 pixels get iphone4Font for the IP field and narrower ones get
		// normalIphoneFont; either step is skipped when that font is not assigned.
		if (Screen.width > 480)
		{
			if (iphone4Font)
			{
				guiSkinConnect.textField.font = iphone4Font;
			}
		}
		else if (normalIphoneFont)
		{
			guiSkinConnect.textField.font = normalIphoneFont;
		}
		SetIPFieldBounds();
		// Prefills the manual IP field with the last address that connected, or with this device's
		// own address the first time.
		manualConnectionServerIP = EPP.GetString("PP_LastUsedIP", Network.player.ipAddress);
		Network.SetSendingEnabled(0, true);
		Network.maxConnections = 2;
		CacheReferencesWifiLocal();
		delegateJoinServer = OnServerFound;
		hostInfoMessagesReceived = new List<HostInfo>();
		StartCoroutine(GetInfoAboutWifiFromSiteAndConstantlyCheckForWifi());
		Utils.SetScreenOrientation(inUpdate: false);
		if (EPP.GetInt("PP_JohnGoreUnlocked", 0) == 0)
		{
			johnGoreLocked = true;
		}
		else
		{
			johnGoreLocked = false;
		}
		// Each options collider's first child is the visible button; its colour shows the setting,
		// green for on and red for off.
		musicButton = boundsMusic.transform.GetChild(0).gameObject;
		sfxButton = boundsSfx.transform.GetChild(0).gameObject;
		showPadsButton = boundsShowPads.transform.GetChild(0).gameObject;
		tellFriendButton = boundsTellFriend.transform.GetChild(0).gameObject;
		creditsButton = boundsCredits.transform.GetChild(0).gameObject;
		optionsBackButton = boundsOptionsBack.transform.GetChild(0).gameObject;
		Utils.musicOn = EPP.GetInt("PP_MusicOn", 1) == 1;
		Utils.sfxOn = EPP.GetInt("PP_SfxOn", 1) == 1;
		showPads = EPP.GetInt("PP_ShowPads", 1) == 1;
		survivalInProgress = EPP.GetInt("PPS_SurvivalInProgress", 0) == 1;
		gameInProgress = EPP.GetInt("PP_GameInProgress", 0) == 1;
		saveSlotActive[1] = EPP.GetInt("PP_SaveSlot1", 0) == 1;
		saveSlotActive[2] = EPP.GetInt("PP_SaveSlot2", 0) == 1;
		saveSlotActive[3] = EPP.GetInt("PP_SaveSlot3", 0) == 1;
		saveSlotActive[4] = EPP.GetInt("PP_SaveSlot4", 0) == 1;
		timeLevelInProgress = EPP.GetFloat("PP_TimeLevel", 0f);
		timeSurvivalLevelInProgress = EPP.GetFloat("PPS_TimeLevel", 0f);
		// Any autosave or numbered slot enables the Load Game path for every mode.
		if (survivalInProgress || gameInProgress || saveSlotActive[1] || saveSlotActive[2] || saveSlotActive[3] || saveSlotActive[4])
		{
			showLoadMenu = true;
		}
		if (Utils.musicOn)
		{
			if (MusicPlayer.clip != null)
			{
				MusicPlayer.audio.Play();
			}
			musicButton.renderer.material.SetColor("_Color", Color.green);
		}
		else
		{
			MusicPlayer.audio.Stop();
			musicButton.renderer.material.SetColor("_Color", Color.red);
		}
		if (Utils.sfxOn)
		{
			sfxButton.renderer.material.SetColor("_Color", Color.green);
		}
		else
		{
			sfxButton.renderer.material.SetColor("_Color", Color.red);
		}
		if (showPads)
		{
			showPadsButton.renderer.material.SetColor("_Color", Color.green);
		}
		else
		{
			showPadsButton.renderer.material.SetColor("_Color", Color.red);
		}
		StartCoroutine(StartMenu());
		// With no saves there is no Load button, so the Join button moves into its place and the
		// row keeps no gap.
		if (!showLoadMenu)
		{
			buttonJoinGame.transform.position = buttonLoadGame.transform.position;
		}
	}

	/// <summary>
	/// Wraps each menu collider in a ColliderNode and links the nodes so key navigation can move
	/// between them; each SetNeighbours call takes four nodes, with null where there is no
	/// neighbour. Some links are rewritten later when screens change, such as the lobby and the
	/// survival choice, and the code that leaves those screens restores them.
	/// </summary>
	private void InitButtonKeysNavigation()
	{
		ColliderNode.ClearColliderNodesList();
		ArcadeMercenarySurvivalButtonNode = new ColliderNode(ArcadeMercenarySurvivalButton);
		ArcadeMercenaryBackButtonNode = new ColliderNode(ArcadeMercenaryBackButton);
		characterSelectBackButtonNode = new ColliderNode(characterSelectBackButton);
		buttonConnectToIpAddressNode = new ColliderNode(buttonConnectToIpAddress);
		buttonManualConnectNode = new ColliderNode(buttonManualConnect);
		buttonShowServerInfoNode = new ColliderNode(buttonShowServerInfo);
		buttonNewGameNode = new ColliderNode(buttonNewGame);
		buttonJoinGameNode = new ColliderNode(buttonJoinGame);
		buttonLoadGameNode = new ColliderNode(buttonLoadGame);
		buttonOptionsNode = new ColliderNode(buttonOptions);
		buttonAchievementsNode = new ColliderNode(buttonCrystal);
		buttonQuitNode = new ColliderNode(buttonLeaderboards);
		buttonSinglePlayerNode = new ColliderNode(buttonSinglePlayer);
		buttonMultiPlayerNode = new ColliderNode(buttonMultiPlayer);
		buttonOnlineNode = new ColliderNode(buttonOnline);
		SurvivalButtonClassicNode = new ColliderNode(SurvivalButtonClassic);
		SurvivalButtonWaveNode = new ColliderNode(SurvivalButtonWave);
		GameInProgressYesNode = new ColliderNode(GameInProgressYes);
		GameInProgressNoNode = new ColliderNode(GameInProgressNo);
		autosaveSlotStoryRectangleNode = new ColliderNode(autosaveSlotStoryRectangle);
		autosaveSlotSurvivalRectangleNode = new ColliderNode(autosaveSlotSurvivalRectangle);
		saveBackButtonNode = new ColliderNode(saveBackButton);
		boundsMusicNode = new ColliderNode(boundsMusic);
		boundsSfxNode = new ColliderNode(boundsSfx);
		boundsShowPadsNode = new ColliderNode(boundsShowPads);
		boundsCreditsNode = new ColliderNode(boundsCredits);
		boundsOptionsBackNode = new ColliderNode(boundsOptionsBack);
		characterSantaNode = new ColliderNode(characterSanta);
		characterBobNode = new ColliderNode(characterBob);
		characterMiniGoreNode = new ColliderNode(characterMiniGore);
		characterScottishNode = new ColliderNode(characterScottish);
		boundsHardNode = new ColliderNode(boundsHard);
		boundsEasyNode = new ColliderNode(boundsEasy);
		boundsArcadeNode = new ColliderNode(boundsArcade);
		boundsMercenaryNode = new ColliderNode(boundsMercenary);
		boundsDiffBackNode = new ColliderNode(boundsDiffBack);
		saveSlotRectangleNode = new ColliderNode[saveSlotRectangle.Length];
		saveGameOverwriteNoSlotNode = new ColliderNode[saveGameOverwriteNoSlot.Length];
		saveGameOverwriteYesSlotNode = new ColliderNode[saveGameOverwriteYesSlot.Length];
		hostsListButtonCollidersNode = new ColliderNode[hostsListButtonColliders.Length];
		// Save slots are numbered 1 to 4, so index 0 of these three arrays stays null.
		for (int i = 1; i < saveSlotRectangle.Length; i++)
		{
			saveSlotRectangleNode[i] = new ColliderNode(saveSlotRectangle[i]);
			saveGameOverwriteNoSlotNode[i] = new ColliderNode(saveGameOverwriteNoSlot[i]);
			saveGameOverwriteYesSlotNode[i] = new ColliderNode(saveGameOverwriteYesSlot[i]);
		}
		for (int j = 0; j < hostsListButtonCollidersNode.Length; j++)
		{
			hostsListButtonCollidersNode[j] = new ColliderNode(hostsListButtonColliders[j]);
		}
		buttonSinglePlayerNode.SetNeighbours(buttonQuitNode, buttonMultiPlayerNode, null, buttonNewGameNode);
		buttonMultiPlayerNode.SetNeighbours(buttonSinglePlayerNode, buttonOptionsNode, null, buttonLoadGameNode);
		buttonOptionsNode.SetNeighbours(buttonMultiPlayerNode, buttonAchievementsNode, null, buttonJoinGameNode);
		buttonAchievementsNode.SetNeighbours(buttonOptionsNode, buttonQuitNode, null, buttonOnlineNode);
		buttonQuitNode.SetNeighbours(buttonAchievementsNode, buttonSinglePlayerNode, null, buttonOnlineNode);
		buttonNewGameNode.SetNeighbours(buttonOnlineNode, buttonLoadGameNode, buttonSinglePlayerNode, null);
		buttonLoadGameNode.SetNeighbours(buttonNewGameNode, buttonJoinGameNode, buttonMultiPlayerNode, buttonNewGameNode);
		buttonJoinGameNode.SetNeighbours(buttonLoadGameNode, buttonOnlineNode, buttonOptionsNode, null);
		buttonOnlineNode.SetNeighbours(buttonJoinGameNode, buttonNewGameNode, buttonAchievementsNode, null);
		// These links read lobby slots 0 and 1 directly, so at least two host slots must exist.
		buttonConnectToIpAddressNode.SetNeighbours(hostsListButtonCollidersNode[0], hostsListButtonCollidersNode[1], buttonSinglePlayerNode, buttonManualConnectNode);
		buttonManualConnectNode.SetNeighbours(buttonConnectToIpAddressNode, hostsListButtonCollidersNode[1], buttonSinglePlayerNode, buttonConnectToIpAddressNode);
		hostsListButtonCollidersNode[0].SetNeighbours(hostsListButtonCollidersNode[1], null, buttonOptionsNode, buttonManualConnectNode);
		hostsListButtonCollidersNode[1].SetNeighbours(buttonManualConnectNode, hostsListButtonCollidersNode[0], buttonSinglePlayerNode, hostsListButtonCollidersNode[0]);
		boundsMusicNode.SetNeighbours(null, boundsOptionsBackNode, null, boundsSfxNode);
		boundsSfxNode.SetNeighbours(null, boundsCreditsNode, boundsMusicNode, boundsShowPadsNode);
		boundsShowPadsNode.SetNeighbours(null, null, boundsSfxNode, null);
		boundsCreditsNode.SetNeighbours(boundsSfxNode, null, boundsOptionsBackNode, null);
		boundsOptionsBackNode.SetNeighbours(boundsMusicNode, null, null, boundsCreditsNode);
		boundsArcadeNode.SetNeighbours(null, ArcadeMercenaryBackButtonNode, null, ArcadeMercenarySurvivalButtonNode);
		boundsMercenaryNode.SetNeighbours(null, null, ArcadeMercenarySurvivalButtonNode, null);
		ArcadeMercenarySurvivalButtonNode.SetNeighbours(null, null, boundsArcadeNode, boundsMercenaryNode);
		ArcadeMercenaryBackButtonNode.SetNeighbours(boundsArcadeNode, null, null, ArcadeMercenarySurvivalButtonNode);
		GameInProgressYesNode.SetNeighbours(null, null, null, GameInProgressNoNode);
		GameInProgressNoNode.SetNeighbours(null, null, GameInProgressYesNode, null);
		SurvivalButtonClassicNode.SetNeighbours(null, ArcadeMercenaryBackButtonNode, ArcadeMercenaryBackButtonNode, SurvivalButtonWaveNode);
		SurvivalButtonWaveNode.SetNeighbours(null, null, SurvivalButtonClassicNode, null);
		characterSelectBackButtonNode.SetNeighbours(characterBobNode, null, null, characterBobNode);
		characterBobNode.SetNeighbours(buttonShowServerInfoNode, characterSelectBackButtonNode, characterSelectBackButtonNode, characterScottishNode);
		characterScottishNode.SetNeighbours(buttonShowServerInfoNode, null, characterBobNode, characterMiniGoreNode);
		characterMiniGoreNode.SetNeighbours(buttonShowServerInfoNode, null, characterScottishNode, characterSantaNode);
		characterSantaNode.SetNeighbours(buttonShowServerInfoNode, null, characterMiniGoreNode, null);
		buttonShowServerInfoNode.SetNeighbours(null, characterBobNode, null, null);
		boundsHardNode.SetNeighbours(boundsDiffBackNode, null, boundsEasyNode, null);
		boundsEasyNode.SetNeighbours(boundsDiffBackNode, null, null, boundsHardNode);
		boundsDiffBackNode.SetNeighbours(null, boundsEasyNode, null, boundsHardNode);
		autosaveSlotStoryRectangleNode.SetNeighbours(saveBackButtonNode, saveSlotRectangleNode[1], null, autosaveSlotSurvivalRectangleNode);
		autosaveSlotSurvivalRectangleNode.SetNeighbours(saveBackButtonNode, saveSlotRectangleNode[2], autosaveSlotStoryRectangleNode, null);
		saveBackButtonNode.SetNeighbours(null, autosaveSlotStoryRectangleNode, null, autosaveSlotSurvivalRectangleNode);
		saveGameOverwriteNoSlotNode[1].SetNeighbours(null, null, saveGameOverwriteYesSlotNode[1], null);
		saveGameOverwriteNoSlotNode[2].SetNeighbours(null, null, saveGameOverwriteYesSlotNode[2], null);
		saveGameOverwriteNoSlotNode[3].SetNeighbours(null, null, saveGameOverwriteYesSlotNode[3], null);
		saveGameOverwriteNoSlotNode[4].SetNeighbours(null, null, saveGameOverwriteYesSlotNode[4], null);
		saveGameOverwriteYesSlotNode[1].SetNeighbours(null, null, null, saveGameOverwriteNoSlotNode[1]);
		saveGameOverwriteYesSlotNode[2].SetNeighbours(null, null, null, saveGameOverwriteNoSlotNode[2]);
		saveGameOverwriteYesSlotNode[3].SetNeighbours(null, null, null, saveGameOverwriteNoSlotNode[3]);
		saveGameOverwriteYesSlotNode[4].SetNeighbours(null, null, null, saveGameOverwriteNoSlotNode[4]);
		saveSlotRectangleNode[1].SetNeighbours(autosaveSlotStoryRectangleNode, saveSlotRectangleNode[3], null, saveSlotRectangleNode[2]);
		saveSlotRectangleNode[2].SetNeighbours(autosaveSlotSurvivalRectangleNode, saveSlotRectangleNode[4], saveSlotRectangleNode[1], null);
		saveSlotRectangleNode[3].SetNeighbours(saveSlotRectangleNode[1], null, null, saveSlotRectangleNode[4]);
		saveSlotRectangleNode[4].SetNeighbours(saveSlotRectangleNode[2], null, saveSlotRectangleNode[3], null);
		// Save slots and mode buttons grow slightly when focused; the difficulty buttons show
		// their gradient through the focus hooks instead.
		saveSlotRectangleNode[1].SetDelegateWhenSelectionOccurs(saveSlotRectangleNode[1].GrowScaleByLittle);
		saveSlotRectangleNode[2].SetDelegateWhenSelectionOccurs(saveSlotRectangleNode[2].GrowScaleByLittle);
		saveSlotRectangleNode[3].SetDelegateWhenSelectionOccurs(saveSlotRectangleNode[3].GrowScaleByLittle);
		saveSlotRectangleNode[4].SetDelegateWhenSelectionOccurs(saveSlotRectangleNode[4].GrowScaleByLittle);
		autosaveSlotStoryRectangleNode.SetDelegateWhenSelectionOccurs(autosaveSlotStoryRectangleNode.GrowScaleByLittle);
		autosaveSlotSurvivalRectangleNode.SetDelegateWhenSelectionOccurs(autosaveSlotSurvivalRectangleNode.GrowScaleByLittle);
		boundsArcadeNode.SetDelegateWhenSelectionOccurs(boundsArcadeNode.GrowScaleByLittle);
		boundsMercenaryNode.SetDelegateWhenSelectionOccurs(boundsMercenaryNode.GrowScaleByLittle);
		ArcadeMercenarySurvivalButtonNode.SetDelegateWhenSelectionOccurs(ArcadeMercenarySurvivalButtonNode.GrowScaleByLittle);
		boundsEasyNode.SetDelegateWhenSelectionOccurs(FocusEasyDifficulty);
		boundsEasyNode.SetDelegateWhenDeselectionOccurs(UnfocusEasyDifficulty);
		boundsHardNode.SetDelegateWhenSelectionOccurs(FocusHardDifficulty);
		boundsHardNode.SetDelegateWhenDeselectionOccurs(UnfocusHardDifficulty);
		currentColliderNode = buttonSinglePlayerNode;
	}

	/// <summary>
	/// Converts the IP box collider into a GUI Rect for OnGUI by projecting points through
	/// mainMenuCamera. Height is the screen distance between the box position and that position
	/// raised by its height; width is measured the same way along x from the raised point. The
	/// corner is the box centre minus half its size, and its y is flipped with Screen.height
	/// because GUI coordinates count from the top: a corner at screen y 500 on a 640-pixel screen
	/// becomes GUI y 140.
	/// </summary>
	private void SetIPFieldBounds()
	{
		Vector3 position = textFieldIPBoundaries.transform.position;
		Vector2 screenPoint = mainMenuCamera.WorldToScreenPoint(position);
		position.y += textFieldIPBoundaries.size.y;
		Vector2 shiftedScreenPoint = mainMenuCamera.WorldToScreenPoint(position);
		int height = (int)Mathf.Abs(shiftedScreenPoint.y - screenPoint.y);
		screenPoint = mainMenuCamera.WorldToScreenPoint(position);
		position.x += textFieldIPBoundaries.size.x;
		shiftedScreenPoint = mainMenuCamera.WorldToScreenPoint(position);
		int width = (int)Mathf.Abs(shiftedScreenPoint.x - screenPoint.x);
		screenPoint = mainMenuCamera.WorldToScreenPoint(position);
		position.x += textFieldPortBoundaries.size.x;
		shiftedScreenPoint = mainMenuCamera.WorldToScreenPoint(position);
		position = textFieldIPBoundaries.transform.position;
		position.x -= textFieldIPBoundaries.size.x / 2f;
		position.y -= textFieldIPBoundaries.size.y / 2f;
		screenPoint = mainMenuCamera.WorldToScreenPoint(position);
		int x = (int)screenPoint.x;
		int y = Screen.height - (int)screenPoint.y;
		textFieldIPBounds = new Rect(x, y, width, height);
	}

	/// <summary>
	/// Main loop of the menu, started once from Awake. A static disconnect flag left from the
	/// previous scene becomes the disconnected panel first; then the main buttons appear and
	/// UpdateTouch is run and awaited forever, so each pass handles one input event and any action
	/// it waits on blocks new input until it ends.
	/// </summary>
	private IEnumerator StartMenu()
	{
		if (mustDisconnectFromServer)
		{
			mustDisconnectFromServer = false;
			textServerFullOrDisconnectedFromServer.text = "disconnected from server";
			serverFullGroup.SetActiveRecursively(state: true);
			menuState = MenuState.ServerFull;
			Utils.otherNetworkDeviceName = string.Empty;
		}
		yield return StartCoroutine(ShowMainMenuButtons());
		while (true)
		{
			yield return StartCoroutine(UpdateTouch());
		}
	}

	/// <summary>
	/// Hides the later buttons, then reveals single player, multiplayer, options, crystal and, if
	/// assigned, the leaderboards button in turn, buttonAppearTime apart, each playing its appear
	/// animation. With the default 0.1 s the last button starts 0.4 s after the first.
	/// </summary>
	private IEnumerator ShowMainMenuButtons()
	{
		if (Utils.PlaystationPhone)
		{
			ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, buttonSinglePlayerNode);
		}
		mainMenuMode = MainMenuMode.MainMenu;
		buttonMultiPlayer.gameObject.SetActiveRecursively(state: false);
		buttonOptions.gameObject.SetActiveRecursively(state: false);
		buttonCrystal.gameObject.SetActiveRecursively(state: false);
		if (buttonLeaderboards)
		{
			buttonLeaderboards.gameObject.SetActiveRecursively(state: false);
		}
		buttonSinglePlayer.gameObject.SetActiveRecursively(state: true);
		buttonSinglePlayer.transform.GetChild(0).animation.Play("appear");
		yield return new WaitForSeconds(buttonAppearTime);
		buttonMultiPlayer.gameObject.SetActiveRecursively(state: true);
		buttonMultiPlayer.transform.GetChild(0).animation.Play("appear");
		yield return new WaitForSeconds(buttonAppearTime);
		buttonOptions.gameObject.SetActiveRecursively(state: true);
		buttonOptions.transform.GetChild(0).animation.Play("appear");
		yield return new WaitForSeconds(buttonAppearTime);
		buttonCrystal.gameObject.SetActiveRecursively(state: true);
		buttonCrystal.transform.GetChild(0).animation.Play("appear");
		if (buttonLeaderboards)
		{
			yield return new WaitForSeconds(buttonAppearTime);
			buttonLeaderboards.gameObject.SetActiveRecursively(state: true);
			buttonLeaderboards.transform.GetChild(0).animation.Play("appear");
		}
		yield return null;
	}

	/// <summary>
	/// Sent with RPCMode.All by a survival client after it picks its character, so host and client
	/// both start loading the survival level.
	/// </summary>
	[RPC]
	private void StartSurvivalLevelRPC()
	{
		StartCoroutine(LoadLevel(LevelToLoad.GamePlaySurvival));
	}

	/// <summary>
	/// Called on the host after it picks in a network survival game: each case hides the labels of
	/// the characters other than the one chosen, for ids 0, 1, 2 and 6, so the host's own name
	/// stays visible; any other id hides nothing.
	/// </summary>
	private void HideCharacterNames(int selectedCharacter)
	{
		switch (selectedCharacter)
		{
		case 0:
			CharacterTextSanta.gameObject.active = false;
			CharacterTextJohn.gameObject.active = false;
			CharacterTextScottish.gameObject.active = false;
			CharacterTextJohnLocked.gameObject.active = false;
			break;
		case 1:
			CharacterTextSanta.gameObject.active = false;
			CharacterTextScottish.gameObject.active = false;
			CharacterTextBob.gameObject.active = false;
			break;
		case 6:
			CharacterTextJohn.gameObject.active = false;
			CharacterTextScottish.gameObject.active = false;
			CharacterTextJohnLocked.gameObject.active = false;
			CharacterTextBob.gameObject.active = false;
			break;
		case 2:
			CharacterTextSanta.gameObject.active = false;
			CharacterTextJohnLocked.gameObject.active = false;
			CharacterTextJohn.gameObject.active = false;
			CharacterTextBob.gameObject.active = false;
			break;
		}
	}

	/// <summary>
	/// Runs after the last needed character pick and branches on characterSelectClickMode.
	/// Campaign: a network client goes straight to the level select, since its settings came from
	/// the host; otherwise the picks are stored and the difficulty screen opens. Survival: a Wi-Fi
	/// player not yet networked first hosts a server; a network game then waits in
	/// WaitForGameStart, and a local game loads the level.
	/// </summary>
	private IEnumerator CharacterSelectionCompleted()
	{
		switch (characterSelectClickMode)
		{
		case GameMode.Arcade:
		case GameMode.Mercenary:
			if (Utils.IsNetworkGame && Network.isClient)
			{
				StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
				break;
			}
			EPP.SetInt("PP_Character", playerOneCharacter);
			if (multiPlayerMode == MultiPlayerMode.SplitScreen)
			{
				EPP.SetInt("PP_Character_P2", playerTwoCharacter);
			}
			// The escape node and the difficulty group switch together with the state so the next
			// UpdateTouch pass reads the difficulty buttons.
			menuState = MenuState.DifficultySelect;
			if (Utils.PlaystationPhone)
			{
				ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, boundsEasyNode);
			}
			escapeColliderNode = boundsDiffBackNode;
			DifficultySelectMenuGroup.SetActiveRecursively(state: true);
			CharacterSelectMenuGroup.SetActiveRecursively(state: false);
			// Story slides are loaded only for character 0, the only pick for which the difficulty
			// buttons enter StorySlides.
			if (playerOneCharacter == 0)
			{
				storyTextures[0] = (Texture)Resources.Load("Story1", typeof(Texture));
				storyTextures[1] = (Texture)Resources.Load("Story2", typeof(Texture));
				storyTextures[2] = (Texture)Resources.Load("Story3", typeof(Texture));
				storyTextures[3] = (Texture)Resources.Load("Story4", typeof(Texture));
			}
			break;
		case GameMode.SurvivalClassic:
		case GameMode.SurvivalWave:
			EPP.SetInt("PPS_Character", playerOneCharacter);
			if (multiPlayerMode == MultiPlayerMode.SplitScreen)
			{
				EPP.SetInt("PPS_Character_P2", playerTwoCharacter);
			}
			// A Wi-Fi player who is neither hosting nor connected becomes the host here; a client
			// that joined from the lobby is already connected and skips this block.
			if (multiPlayerMode == MultiPlayerMode.LocalWifi && Network.peerType == NetworkPeerType.Disconnected)
			{
				if (characterSelectClickMode == GameMode.SurvivalClassic)
				{
					EPP.SetInt("PPS_Arcade", 0);
				}
				else
				{
					EPP.SetInt("PPS_Arcade", 1);
				}
				EPP.SetInt("PPS_Survival_Mode", 1);
				CreateWifiServer(characterSelectClickMode);
				yield return StartCoroutine(WaitForServerToInitialize());
			}
			if (Utils.IsNetworkGame)
			{
				// The host shows that it waits for a client and offers its IP; the client pushes
				// its character to the host and then starts the level on both peers.
				if (Network.isServer)
				{
					SelectPlayerOneTwoText.text = "Waiting for client to connect";
					HideCharacterNames(playerOneCharacter);
					ShowServerIPInfo();
				}
				else
				{
					// Sending the prefs before the start RPC lets the host store the client's
					// character before the load begins.
					Utils.SendPrefsFromClientToServer(base.networkView, Utils.PrefsMode.CharacterSurvival);
					base.networkView.RPC("StartSurvivalLevelRPC", RPCMode.All);
				}
				yield return StartCoroutine(WaitForGameStart());
			}
			else
			{
				CharacterSelectMenuGroup.SetActiveRecursively(state: false);
				StartCoroutine(StartSurvivalLevel(characterSelectClickMode));
			}
			break;
		}
		boundsDiffBack.transform.GetChild(0).animation.Play("appear");
		yield return null;
	}

	/// <summary>
	/// Keeps reading input while a network survival game waits to start. It leaves only through the
	/// character back button; otherwise it runs until StartSurvivalLevelRPC replaces the scene.
	/// Tapping the server-info button puts this device's IP address on its label.
	/// </summary>
	private IEnumerator WaitForGameStart()
	{
		while (true)
		{
			if (Utils.PlaystationPhone)
			{
				InputGUI.CheckForInputActivity(mainMenuCamera, ref currentColliderNode, escapeColliderNode, base.audio, soundMenuSwitchButton);
			}
			else
			{
				InputGUI.CheckForInputActivity(mainMenuCamera, escapeColliderNode);
			}
			if (InputGUI.inputActivity)
			{
				if (InputGUI.hitCollider == characterSelectBackButton)
				{
					yield return StartCoroutine(BA_CharacterSelect_Back());
					break;
				}
				if (InputGUI.hitCollider == buttonShowServerInfo)
				{
					yield return StartCoroutine(PlayButtonClickedAnimation(buttonShowServerInfo));
					buttonShowServerInfo.GetComponentInChildren<TextMesh>().text = "IP: " + Network.player.ipAddress;
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Unity callback on a client. Unless the player tapped back or the host refused the
	/// connection, it records the loss in the static flag, so UpdateTouch, or StartMenu after a
	/// scene load, leads the player back to the main menu with this message.
	/// </summary>
	private void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		if (Network.isClient && InputGUI.hitCollider != characterSelectBackButton && !serverRequestedDisconnection)
		{
			textServerFullOrDisconnectedFromServer.text = "Server Has Disconnected";
			mustDisconnectFromServer = true;
			Utils.otherNetworkDeviceName = string.Empty;
		}
	}

	/// <summary>
	/// On the host, once at most one connection remains, the lobby reopens: the waiting text
	/// returns, the IP button reappears and the game is announced again.
	/// </summary>
	private void OnPlayerDisconnected(NetworkPlayer player)
	{
		if (Network.connections.Length <= 1)
		{
			SelectPlayerOneTwoText.text = Utils.otherNetworkDeviceName + " disconnected";
			SelectPlayerOneTwoText.text += "\nWaiting for client to connect";
			Utils.otherNetworkDeviceName = string.Empty;
			ShowServerIPInfo();
			StartBroadCastingServerInfo();
		}
	}

	private void ShowServerIPInfo()
	{
		if (Utils.IsNetworkGame && Network.isServer)
		{
			buttonShowServerInfo.gameObject.SetActiveRecursively(state: true);
			buttonShowServerInfo.transform.GetChild(0).animation.Play("appear");
		}
	}

	/// <summary>
	/// The host takes a single client: a player arriving while another connection already exists is
	/// told to leave through DisconnectFromServerRPC. For the accepted client, broadcasting stops,
	/// the survival settings are sent and WaitForClientDetails updates the text once its device
	/// name arrives.
	/// </summary>
	private void OnPlayerConnected(NetworkPlayer player)
	{
		if (Network.connections.Length > 1)
		{
			base.networkView.RPC("DisconnectFromServerRPC", player);
			return;
		}
		lanBroadcastService.StopBroadCasting();
		Utils.SendPrefsFromServerToClient(base.networkView, Utils.PrefsMode.Survival);
		StartCoroutine(WaitForClientDetails());
	}

	/// <summary>
	/// Polls each frame until SendDeviceNameRPC fills Utils.otherNetworkDeviceName, then swaps the
	/// IP button for a connected message.
	/// </summary>
	private IEnumerator WaitForClientDetails()
	{
		while (Utils.otherNetworkDeviceName.Equals(string.Empty))
		{
			yield return null;
		}
		buttonShowServerInfo.gameObject.SetActiveRecursively(state: false);
		SelectPlayerOneTwoText.gameObject.active = true;
		SelectPlayerOneTwoText.text = Utils.otherNetworkDeviceName + " connected";
		SelectPlayerOneTwoText.text += "\nWaiting For Client To Choose Character";
	}

	/// <summary>
	/// Staggers the options buttons half of buttonAppearTime apart; the sfx button is not
	/// deactivated here, so it only replays its appear animation.
	/// </summary>
	private IEnumerator ShowOptionsButtons()
	{
		if (Utils.PlaystationPhone)
		{
			ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, boundsMusicNode);
		}
		escapeColliderNode = boundsOptionsBackNode;
		musicButton.SetActiveRecursively(state: false);
		optionsBackButton.SetActiveRecursively(state: false);
		showPadsButton.SetActiveRecursively(state: false);
		creditsButton.SetActiveRecursively(state: false);
		tellFriendButton.SetActiveRecursively(state: false);
		sfxButton.animation.Play("appear");
		yield return new WaitForSeconds(buttonAppearTime / 2f);
		showPadsButton.SetActiveRecursively(state: true);
		showPadsButton.animation.Play("appear");
		musicButton.SetActiveRecursively(state: true);
		musicButton.animation.Play("appear");
		yield return new WaitForSeconds(buttonAppearTime / 2f);
		creditsButton.SetActiveRecursively(state: true);
		creditsButton.animation.Play("appear");
		yield return new WaitForSeconds(buttonAppearTime / 2f);
		optionsBackButton.SetActiveRecursively(state: true);
		optionsBackButton.animation.Play("appear");
		yield return null;
	}

	/// <summary>
	/// Hands the save-screen objects and saveSlotActive to Utils.ShowSavedGames, which fills the
	/// autosave and numbered slots; key navigation starts on the story autosave.
	/// </summary>
	private void ShowLoadMenu()
	{
		if (Utils.PlaystationPhone)
		{
			ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, autosaveSlotStoryRectangleNode);
		}
		escapeColliderNode = saveBackButtonNode;
		Utils.ShowSavedGames(saveGameMenuGroup, emptySlotStory, timeLevelInProgress, autosaveSlotStoryHeaderText, autosaveSlotStoryText, autosaveSlotStoryThumb, emptySlotSurvival, autosaveSlotSurvivalHeaderText, autosaveSlotSurvivalText, timeSurvivalLevelInProgress, autosaveSlotSurvivalThumb, ref saveSlotActive, saveSlotHeaderText, saveSlotText, saveSlotThumb, emptySlots, saveGameOverwriteGroupSlot, saveGameOverwriteGroupBlack);
	}

	/// <summary>
	/// Loads the chosen slot through SaveManager. A Wi-Fi game then hosts a server in the saved
	/// mode, where PP_Arcade 0 is Arcade and 1 is Mercenary, and waits for it before moving to the
	/// level select.
	/// </summary>
	private IEnumerator LoadGamePrefs(int slot)
	{
		SaveManager.LoadFromSlot(slot, multiPlayerMode == MultiPlayerMode.LocalWifi, multiPlayerMode == MultiPlayerMode.SplitScreen);
		if (multiPlayerMode == MultiPlayerMode.LocalWifi)
		{
			playerOneCharacter = EPP.GetInt("PP_Character", 0);
			if (EPP.GetInt("PP_Arcade", 0) == 0)
			{
				CreateWifiServer(GameMode.Arcade);
				yield return StartCoroutine(WaitForServerToInitialize());
			}
			else
			{
				CreateWifiServer(GameMode.Mercenary);
				yield return StartCoroutine(WaitForServerToInitialize());
			}
		}
		StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
		yield return null;
	}

	/// <summary>
	/// Hides the menu groups, shows the loading screen and a random tip, and limits mainMenuCamera
	/// to layer 25 (1 &lt;&lt; 25) so only objects on that layer stay visible. Random.Range with
	/// int arguments excludes the upper bound, so the tip index runs from 0 to 15.
	/// </summary>
	private void ShowLoadingScreen()
	{
		SelectPlayerOneTwoText.gameObject.active = false;
		JohnGoreLockedImage.gameObject.SetActiveRecursively(state: false);
		CharacterTextJohnLocked.gameObject.active = false;
		loadingScreen.gameObject.SetActiveRecursively(state: true);
		MainMenuGroup.gameObject.SetActiveRecursively(state: false);
		saveGameMenuGroup.gameObject.SetActiveRecursively(state: false);
		CharacterSelectGroup.gameObject.SetActiveRecursively(state: false);
		LoadingText.gameObject.active = true;
		mainMenuCamera.cullingMask = 1 << 25;
		Utils.ShowTip(tips, UnityEngine.Random.Range(0, 16));
	}

	/// <summary>
	/// Waits one frame after the caller hides the character menu, then loads the survival level.
	/// </summary>
	private IEnumerator StartSurvivalLevel(GameMode survivalMode)
	{
		yield return null;
		StartCoroutine(LoadLevel(LevelToLoad.GamePlaySurvival));
	}

	/// <summary>
	/// Resumes the campaign autosave. Wi-Fi hosts a server in the saved mode and waits for it;
	/// otherwise a positive PP_TimeLevel means a level was in progress, so that level loads
	/// directly, and zero goes to the level select.
	/// </summary>
	private IEnumerator ResumeGame()
	{
		Object.Destroy(particleSparks.gameObject);
		if (multiPlayerMode == MultiPlayerMode.LocalWifi)
		{
			playerOneCharacter = EPP.GetInt("PP_Character", 0);
			if (EPP.GetInt("PP_Arcade", 0) == 1)
			{
				CreateWifiServer(GameMode.Mercenary);
				yield return StartCoroutine(WaitForServerToInitialize());
			}
			else
			{
				CreateWifiServer(GameMode.Arcade);
				yield return StartCoroutine(WaitForServerToInitialize());
			}
			StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
		}
		else if (timeLevelInProgress > 0f)
		{
			saveGameMenuGroup.gameObject.SetActiveRecursively(state: false);
			yield return null;
			StartCoroutine(LoadLevel(LevelToLoad.GamePlayCampaign));
		}
		else
		{
			StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
		}
	}

	/// <summary>
	/// A Wi-Fi survival resume reopens character select and feeds the saved character straight into
	/// BA_CharacterSelected, which then hosts the server and waits for a client. Other modes hide
	/// the menu and load the survival level after one frame.
	/// </summary>
	private IEnumerator ResumeSurvivalGame()
	{
		if (menuNewLoadMode == MultiPlayerMode.LocalWifi)
		{
			saveGameMenuGroup.gameObject.SetActiveRecursively(state: false);
			saveGameOverwriteGroupBlack.gameObject.SetActiveRecursively(state: false);
			ShowCharacterSelectMenu();
			// The label is chosen by the same id mapping UpdateTouch uses; an unknown id falls
			// back to character 0's label.
			int survivalChar = EPP.GetInt("PPS_Character", 0);
			TextMesh splitScreenPlayerNames;
			switch (survivalChar)
			{
			case 0:
				splitScreenPlayerNames = CharacterTextBob;
				break;
			case 1:
				splitScreenPlayerNames = CharacterTextJohn;
				break;
			case 2:
				splitScreenPlayerNames = CharacterTextScottish;
				break;
			case 6:
				splitScreenPlayerNames = CharacterTextSanta;
				break;
			default:
				splitScreenPlayerNames = CharacterTextBob;
				break;
			}
			// PPS_Arcade 0 means classic survival and 1 means wave survival, as
			// SetPrefsForSurvival writes them.
			characterSelectClickMode = ((EPP.GetInt("PPS_Arcade", 0) != 0) ? GameMode.SurvivalWave : GameMode.SurvivalClassic);
			yield return StartCoroutine(BA_CharacterSelected(survivalChar, splitScreenPlayerNames));
			yield break;
		}
		Object.Destroy(particleSparks.gameObject);
		saveGameMenuGroup.gameObject.SetActiveRecursively(state: false);
		MainMenuParent.SetActiveRecursively(state: false);
		yield return null;
		StartCoroutine(LoadLevel(LevelToLoad.GamePlaySurvival));
	}

	/// <summary>
	/// Resets player one's pick to -1 and the labels, hides the John Gore button while it is locked
	/// and sets the prompt by mode: split screen asks for player one, a Wi-Fi host waits for a
	/// client and a Wi-Fi client names the host. Last, on a client, the host's character is hidden.
	/// </summary>
	private void ShowCharacterSelectMenu()
	{
		if (Utils.PlaystationPhone)
		{
			ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, characterBobNode);
		}
		escapeColliderNode = characterSelectBackButtonNode;
		buttonShowServerInfo.gameObject.SetActiveRecursively(state: false);
		menuState = MenuState.CharacterSelect;
		Utils.SocialNetworkRefreshAchievements();
		CharacterSelectGroup.SetActiveRecursively(state: true);
		CharacterTextSanta.text = "Santa\nBob";
		CharacterTextJohn.text = "John\nGore";
		CharacterTextScottish.text = "Rob\nMcBang";
		CharacterTextBob.text = "Guerrilla\nBob";
		playerOneCharacter = -1;
		SelectPlayerOneTwoText.text = "Select Player One Character";
		if (johnGoreLocked)
		{
			JohnGoreLockedImage.SetActiveRecursively(state: true);
			characterMiniGore.gameObject.active = false;
			CharacterTextJohn.gameObject.active = false;
		}
		else
		{
			JohnGoreLockedImage.SetActiveRecursively(state: false);
			characterMiniGore.gameObject.active = true;
			CharacterTextJohn.gameObject.active = true;
			CharacterTextJohnLocked.gameObject.active = false;
		}
		if (multiPlayerMode == MultiPlayerMode.SplitScreen)
		{
			SelectPlayerOneTwoText.gameObject.active = true;
			SelectPlayerOneTwoText.text = "Select Player One Character";
			StartCoroutine(GrowSelectPlayerText());
		}
		else if (multiPlayerMode == MultiPlayerMode.LocalWifi)
		{
			SelectPlayerOneTwoText.gameObject.active = true;
			if (Network.isServer)
			{
				SelectPlayerOneTwoText.text = "Waiting for client to connect";
				ShowServerIPInfo();
			}
			else if (Network.isClient)
			{
				ShowManualConnectUI(showUI: false, showIPFields: false);
				SelectPlayerOneTwoText.text = "Server: " + Utils.otherNetworkDeviceName;
				SelectPlayerOneTwoText.text += "\nChoose Character to Start";
			}
			StartCoroutine(GrowSelectPlayerText());
		}
		DisableServerPickedCharacter();
	}

	/// <summary>
	/// Hides the button and label of the host's character so a client cannot pick the same one;
	/// with serverPlayerType -1, before any host data, nothing is hidden.
	/// </summary>
	private void DisableServerPickedCharacter()
	{
		switch (serverPlayerType)
		{
		case 0:
			characterBob.gameObject.SetActiveRecursively(state: false);
			CharacterTextBob.gameObject.SetActiveRecursively(state: false);
			break;
		case 1:
			characterMiniGore.gameObject.SetActiveRecursively(state: false);
			CharacterTextJohn.gameObject.SetActiveRecursively(state: false);
			break;
		case 2:
			characterScottish.gameObject.SetActiveRecursively(state: false);
			CharacterTextScottish.gameObject.SetActiveRecursively(state: false);
			break;
		case 6:
			characterSanta.gameObject.SetActiveRecursively(state: false);
			CharacterTextSanta.gameObject.SetActiveRecursively(state: false);
			break;
		}
	}

	/// <summary>
	/// Pulses the prompt: 0.3 s growing to 1.2 times its current x scale, then 0.3 s back. The lerp
	/// weight is the remaining time over 0.3, so with scale 1 the first loop gives 1.1 when 0.15 s
	/// remain.
	/// </summary>
	private IEnumerator GrowSelectPlayerText()
	{
		float initialLocalScale = SelectPlayerOneTwoText.transform.localScale.x;
		float finalLocalScale = initialLocalScale * 1.2f;
		float timerGrow = 0.3f;
		while (timerGrow > 0f)
		{
			SelectPlayerOneTwoText.transform.localScale = Vector3.one * Mathf.Lerp(finalLocalScale, initialLocalScale, timerGrow / 0.3f);
			timerGrow -= Time.deltaTime;
			yield return null;
		}
		// The shrink starts from the scale actually reached; the uniform Vector3.one scale makes y
		// and z follow x throughout.
		finalLocalScale = SelectPlayerOneTwoText.transform.localScale.x;
		timerGrow = 0.3f;
		while (timerGrow > 0f)
		{
			SelectPlayerOneTwoText.transform.localScale = Vector3.one * Mathf.Lerp(initialLocalScale, finalLocalScale, timerGrow / 0.3f);
			timerGrow -= Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Applies the mode picked on the first row, then opens the Arcade, Mercenary and Survival
	/// choice.
	/// </summary>
	private IEnumerator BA_SinglePlayer_NewGame()
	{
		yield return StartCoroutine(PlayButtonClickedAnimation(buttonNewGame));
		multiPlayerMode = menuNewLoadMode;
		MainMenuParent.SetActiveRecursively(state: false);
		ShowArcadeMercenarySelectGroup();
	}

	private void ShowArcadeMercenarySelectGroup()
	{
		if (Utils.PlaystationPhone)
		{
			ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, boundsArcadeNode);
		}
		escapeColliderNode = ArcadeMercenaryBackButtonNode;
		ArcadeMercenarySelectGroup.gameObject.SetActiveRecursively(state: true);
		menuState = MenuState.ModeSelect;
	}

	/// <summary>
	/// With no saves it behaves like New Game; otherwise it opens the load screen in the mode
	/// picked on the first row.
	/// </summary>
	private IEnumerator BA_SinglePlayer_LoadGame()
	{
		yield return StartCoroutine(PlayButtonClickedAnimation(buttonLoadGame));
		multiPlayerMode = menuNewLoadMode;
		if (!showLoadMenu)
		{
			MainMenuParent.SetActiveRecursively(state: false);
			ShowArcadeMercenarySelectGroup();
			yield break;
		}
		menuState = MenuState.LoadMenu;
		MainMenuParent.SetActiveRecursively(state: false);
		ShowLoadMenu();
	}

	/// <summary>
	/// Enters the Wi-Fi lobby: the host list is cleared, the broadcast service starts searching
	/// with OnServerFound as callback, and PollHostList runs until menuState or mainMenuMode
	/// changes. With key navigation the main-row nodes are relinked to the lobby slots;
	/// BA_MainMenu_SinglePlayer and BA_MainMenu_MultiPlayer restore them.
	/// </summary>
	private IEnumerator BA_LocalWiFi_JoinGame()
	{
		if (Utils.PlaystationPhone)
		{
			ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, buttonManualConnectNode);
		}
		yield return StartCoroutine(PlayButtonClickedAnimation(buttonJoinGame));
		MainMenuNewLoadGameGroup.SetActiveRecursively(state: false);
		mainMenuMode = MainMenuMode.WifiLobby;
		hostInfoMessagesReceived.Clear();
		lanBroadcastService.StartSearchBroadCasting(delegateJoinServer);
		serverConnectedTo = null;
		StartCoroutine(PollHostList());
		if (Utils.PlaystationPhone)
		{
			buttonSinglePlayerNode.SetNeighbours(buttonQuitNode, buttonMultiPlayerNode, null, hostsListButtonCollidersNode[1]);
			buttonMultiPlayerNode.SetNeighbours(buttonSinglePlayerNode, buttonOptionsNode, null, hostsListButtonCollidersNode[1]);
			buttonOptionsNode.SetNeighbours(buttonMultiPlayerNode, buttonAchievementsNode, null, hostsListButtonCollidersNode[0]);
			buttonAchievementsNode.SetNeighbours(buttonOptionsNode, buttonQuitNode, null, hostsListButtonCollidersNode[0]);
			buttonQuitNode.SetNeighbours(buttonAchievementsNode, buttonSinglePlayerNode, null, hostsListButtonCollidersNode[0]);
		}
		multiPlayerMode = MultiPlayerMode.LocalWifi;
	}

	/// <summary>
	/// Without saves it goes straight to mode selection; otherwise it shows New and Load for split
	/// screen.
	/// </summary>
	private IEnumerator BA_MultiPlayer_SameDevice()
	{
		yield return StartCoroutine(PlayButtonClickedAnimation(buttonSameDevice));
		if (!showLoadMenu)
		{
			MainMenuParent.SetActiveRecursively(state: false);
			ShowArcadeMercenarySelectGroup();
		}
		else
		{
			MainMenuMultiplayerModeGroup.SetActiveRecursively(state: false);
			mainMenuMode = MainMenuMode.NewLoadGame;
			menuNewLoadMode = MultiPlayerMode.SplitScreen;
			MainMenuBlackBackground.active = true;
			buttonNewGame.gameObject.SetActiveRecursively(state: true);
			buttonNewGame.transform.GetChild(0).animation.Play("appear");
			yield return new WaitForSeconds(buttonAppearTime);
			buttonLoadGame.gameObject.SetActiveRecursively(state: true);
			buttonLoadGame.transform.GetChild(0).animation.Play("appear");
		}
		multiPlayerMode = MultiPlayerMode.SplitScreen;
	}

	/// <summary>
	/// Shows New, Load (only with saves) and Join for Wi-Fi, or a two-second 'No wifi available'
	/// notice when Utils.IsWifiAvailable is false.
	/// </summary>
	private IEnumerator BA_MultiPlayer_LocalWifi()
	{
		yield return StartCoroutine(PlayButtonClickedAnimation(buttonLocalWiFi));
		if (Utils.IsWifiAvailable)
		{
			MainMenuMultiplayerModeGroup.SetActiveRecursively(state: false);
			mainMenuMode = MainMenuMode.NewLoadGame;
			menuNewLoadMode = MultiPlayerMode.LocalWifi;
			MainMenuBlackBackground.active = true;
			buttonNewGame.gameObject.SetActiveRecursively(state: true);
			buttonNewGame.transform.GetChild(0).animation.Play("appear");
			yield return new WaitForSeconds(buttonAppearTime);
			if (showLoadMenu)
			{
				buttonLoadGame.gameObject.SetActiveRecursively(state: true);
				buttonLoadGame.transform.GetChild(0).animation.Play("appear");
				yield return new WaitForSeconds(buttonAppearTime);
			}
			buttonJoinGame.gameObject.SetActiveRecursively(state: true);
			buttonJoinGame.transform.GetChild(0).animation.Play("appear");
			multiPlayerMode = MultiPlayerMode.LocalWifi;
		}
		else
		{
			yield return StartCoroutine(DisplayNetworkRelatedMessageFor(2f, "No wifi available", inWiFiLobby: false));
		}
	}

	/// <summary>
	/// Shows one notice at a time for aTimeAmount seconds and hides the searching text meanwhile; a
	/// call made while another notice is up returns at once. With inWiFiLobby the notice ends early
	/// once the lobby is left; without it only the timer ends it.
	/// </summary>
	private IEnumerator DisplayNetworkRelatedMessageFor(float aTimeAmount, string aMessage, bool inWiFiLobby)
	{
		if (!displayingNetworkMessage)
		{
			displayingNetworkMessage = true;
			textSearchingForServers.gameObject.active = false;
			textNetworkNotifications.gameObject.active = true;
			textNetworkNotifications.text = aMessage;
			float timerDisplay = aTimeAmount;
			while (timerDisplay > 0f && ((menuState == MenuState.MainMenu && mainMenuMode == MainMenuMode.WifiLobby) || !inWiFiLobby))
			{
				timerDisplay -= Time.deltaTime;
				yield return null;
			}
			textNetworkNotifications.gameObject.active = false;
			displayingNetworkMessage = false;
		}
	}

	/// <summary>
	/// Opens the about-Wi-Fi panel with the error click sound; the next tap of any kind closes it
	/// through the ReadingAboutWifi state.
	/// </summary>
	private IEnumerator BA_MultiPlayer_Online()
	{
		yield return StartCoroutine(PlayButtonClickedAnimation(buttonOnline, soundClickError));
		textMeshAboutWifi.transform.parent.gameObject.SetActiveRecursively(state: true);
		menuState = MenuState.ReadingAboutWifi;
	}

	/// <summary>
	/// Like the other first-row buttons, it either goes straight to mode selection when there are
	/// no saves or reveals New and Load. The key-navigation links are set back to their initial
	/// wiring, undoing the lobby relinking of BA_LocalWiFi_JoinGame.
	/// </summary>
	private IEnumerator BA_MainMenu_SinglePlayer()
	{
		yield return StartCoroutine(PlayButtonClickedAnimation(buttonSinglePlayer));
		if (!showLoadMenu)
		{
			MainMenuParent.SetActiveRecursively(state: false);
			ShowArcadeMercenarySelectGroup();
		}
		else
		{
			MainMenuMultiplayerModeGroup.SetActiveRecursively(state: false);
			MainMenuNewLoadGameGroup.SetActiveRecursively(state: false);
			menuNewLoadMode = MultiPlayerMode.SinglePlayer;
			mainMenuMode = MainMenuMode.NewLoadGame;
			MainMenuBlackBackground.active = true;
			buttonNewGame.gameObject.SetActiveRecursively(state: true);
			if (Utils.PlaystationPhone)
			{
				ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, buttonNewGameNode);
				buttonSinglePlayerNode.SetNeighbours(buttonQuitNode, buttonMultiPlayerNode, null, buttonNewGameNode);
				buttonMultiPlayerNode.SetNeighbours(buttonSinglePlayerNode, buttonOptionsNode, null, buttonLoadGameNode);
				buttonOptionsNode.SetNeighbours(buttonMultiPlayerNode, buttonAchievementsNode, null, buttonJoinGameNode);
				buttonAchievementsNode.SetNeighbours(buttonOptionsNode, buttonQuitNode, null, buttonOnlineNode);
				buttonQuitNode.SetNeighbours(buttonAchievementsNode, buttonSinglePlayerNode, null, buttonOnlineNode);
			}
			buttonNewGame.transform.GetChild(0).animation.Play("appear");
			yield return new WaitForSeconds(buttonAppearTime);
			buttonLoadGame.gameObject.SetActiveRecursively(state: true);
			buttonLoadGame.transform.GetChild(0).animation.Play("appear");
		}
		multiPlayerMode = MultiPlayerMode.SinglePlayer;
	}

	/// <summary>
	/// Same reveal as BA_MultiPlayer_LocalWifi, with Online added after Join, each step
	/// buttonAppearTime apart.
	/// </summary>
	private IEnumerator BA_MainMenu_MultiPlayer()
	{
		yield return StartCoroutine(PlayButtonClickedAnimation(buttonMultiPlayer));
		if (Utils.IsWifiAvailable)
		{
			MainMenuMultiplayerModeGroup.SetActiveRecursively(state: false);
			mainMenuMode = MainMenuMode.NewLoadGame;
			menuNewLoadMode = MultiPlayerMode.LocalWifi;
			MainMenuBlackBackground.active = true;
			buttonNewGame.gameObject.SetActiveRecursively(state: true);
			if (Utils.PlaystationPhone)
			{
				ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, buttonNewGameNode);
				buttonSinglePlayerNode.SetNeighbours(buttonQuitNode, buttonMultiPlayerNode, null, buttonNewGameNode);
				buttonMultiPlayerNode.SetNeighbours(buttonSinglePlayerNode, buttonOptionsNode, null, buttonLoadGameNode);
				buttonOptionsNode.SetNeighbours(buttonMultiPlayerNode, buttonAchievementsNode, null, buttonJoinGameNode);
				buttonAchievementsNode.SetNeighbours(buttonOptionsNode, buttonQuitNode, null, buttonOnlineNode);
				buttonQuitNode.SetNeighbours(buttonAchievementsNode, buttonSinglePlayerNode, null, buttonOnlineNode);
			}
			buttonNewGame.transform.GetChild(0).animation.Play("appear");
			yield return new WaitForSeconds(buttonAppearTime);
			if (showLoadMenu)
			{
				buttonLoadGame.gameObject.SetActiveRecursively(state: true);
				buttonLoadGame.transform.GetChild(0).animation.Play("appear");
				yield return new WaitForSeconds(buttonAppearTime);
			}
			buttonJoinGame.gameObject.SetActiveRecursively(state: true);
			buttonJoinGame.transform.GetChild(0).animation.Play("appear");
			multiPlayerMode = MultiPlayerMode.LocalWifi;
			yield return new WaitForSeconds(buttonAppearTime);
			buttonOnline.gameObject.SetActiveRecursively(state: true);
			buttonOnline.transform.GetChild(0).animation.Play("appear");
		}
		else
		{
			yield return StartCoroutine(DisplayNetworkRelatedMessageFor(2f, "No wifi available", inWiFiLobby: false));
		}
	}

	/// <summary>
	/// menuState becomes OptionsMenu only after the buttons finish appearing; UpdateTouch waits on
	/// this coroutine, so no options tap can arrive earlier.
	/// </summary>
	private IEnumerator BA_MainMenu_Options()
	{
		yield return StartCoroutine(PlayButtonClickedAnimation(buttonOptions));
		MainMenuParent.SetActiveRecursively(state: false);
		OptionsMenuGroup.SetActiveRecursively(state: true);
		yield return StartCoroutine(ShowOptionsButtons());
		menuState = MenuState.OptionsMenu;
	}

	/// <summary>
	/// Opens an external store page after the click animation.
	/// </summary>
	private IEnumerator BA_MainMenu_Crystal()
	{
		yield return StartCoroutine(PlayButtonClickedAnimation(buttonCrystal));
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.othergame");
	}

	private IEnumerator BA_MainMenu_Leaderboards()
	{
		yield return StartCoroutine(PlayButtonClickedAnimation(buttonLeaderboards));
		Utils.SocialNetworkShowLeaderboards();
	}

	/// <summary>
	/// In a network game, or after a lost connection, back returns to the main menu and
	/// disconnects, and clears serverPlayerType so a later connection waits for fresh host data.
	/// The static flag then turns into the server-full or disconnected panel once the buttons have
	/// reappeared. Offline, back returns to mode selection.
	/// </summary>
	private IEnumerator BA_CharacterSelect_Back()
	{
		Utils.PlaySoundClip(base.audio, soundClickBack);
		buttonShowServerInfo.gameObject.SetActiveRecursively(state: false);
		if (Utils.IsNetworkGame || mustDisconnectFromServer)
		{
			MainMenuGroup.SetActiveRecursively(state: true);
			MainMenuButtonsGroup.SetActiveRecursively(state: true);
			CharacterSelectMenuGroup.SetActiveRecursively(state: false);
			JohnGoreLockedImage.SetActiveRecursively(state: false);
			menuState = MenuState.MainMenu;
			if (Utils.IsNetworkGame)
			{
				Utils.DisconnectFromServer();
				lanBroadcastService.StopBroadCasting();
			}
			serverPlayerType = -1;
			yield return StartCoroutine(ShowMainMenuButtons());
			if (mustDisconnectFromServer)
			{
				mustDisconnectFromServer = false;
				menuState = MenuState.ServerFull;
				serverFullGroup.SetActiveRecursively(state: true);
				hostsListButtonColliders[0].transform.parent.gameObject.SetActiveRecursively(state: false);
			}
		}
		else
		{
			CharacterSelectMenuGroup.SetActiveRecursively(state: false);
			JohnGoreLockedImage.SetActiveRecursively(state: false);
			ShowArcadeMercenarySelectGroup();
		}
	}

	/// <summary>
	/// Split screen takes two picks: the first, while playerOneCharacter is -1, is labelled P1 and
	/// asks for player two; picking the same character again only gives the error sound; a
	/// different one is labelled P2 and completes after half a second. Other modes complete on one
	/// pick, and a network client first stores it under the campaign or survival key and sends it
	/// to the host.
	/// </summary>
	private IEnumerator BA_CharacterSelected(int characterSelected, TextMesh splitScreenPlayerNames)
	{
		if (multiPlayerMode == MultiPlayerMode.SplitScreen)
		{
			if (playerOneCharacter == -1)
			{
				Utils.PlaySoundClip(base.audio, soundClick);
				splitScreenPlayerNames.text = "P1";
				playerOneCharacter = characterSelected;
				SelectPlayerOneTwoText.text = "Select Player Two Character";
				yield return StartCoroutine(GrowSelectPlayerText());
			}
			else if (playerOneCharacter == characterSelected)
			{
				Utils.PlaySoundClip(base.audio, soundClickError);
			}
			else
			{
				Utils.PlaySoundClip(base.audio, soundClick);
				playerTwoCharacter = characterSelected;
				splitScreenPlayerNames.text = "P2";
				SelectPlayerOneTwoText.gameObject.active = false;
				yield return new WaitForSeconds(0.5f);
				yield return StartCoroutine(CharacterSelectionCompleted());
			}
			yield break;
		}
		playerOneCharacter = characterSelected;
		if (Utils.IsNetworkGame && Network.isClient)
		{
			switch (characterSelectClickMode)
			{
			case GameMode.Arcade:
			case GameMode.Mercenary:
				EPP.SetInt("PP_Character", playerOneCharacter);
				Utils.SendPrefsFromClientToServer(base.networkView, Utils.PrefsMode.CharacterCampaign);
				break;
			case GameMode.SurvivalClassic:
			case GameMode.SurvivalWave:
				EPP.SetInt("PPS_Character", playerOneCharacter);
				Utils.SendPrefsFromClientToServer(base.networkView, Utils.PrefsMode.CharacterSurvival);
				break;
			}
		}
		Utils.PlaySoundClip(base.audio, soundClick);
		yield return StartCoroutine(CharacterSelectionCompleted());
	}

	/// <summary>
	/// Returns from mode selection to the main menu, closing both info bubbles.
	/// </summary>
	private IEnumerator BA_ModeSelect_Back()
	{
		Utils.PlaySoundClip(base.audio, soundClickBack);
		ArcadeMercenarySelectGroup.gameObject.SetActiveRecursively(state: false);
		BubbleArcadeInfo.gameObject.SetActiveRecursively(state: false);
		BubbleMercenaryInfo.gameObject.SetActiveRecursively(state: false);
		MainMenuGroup.SetActiveRecursively(state: true);
		MainMenuButtonsGroup.SetActiveRecursively(state: true);
		menuState = MenuState.MainMenu;
		yield return StartCoroutine(ShowMainMenuButtons());
	}

	/// <summary>
	/// Two-tap selection: a tap while this mode's bubble is hidden shows it and hides the other; a
	/// second tap on the same mode confirms. Confirming writes PP_Arcade, 0 for Arcade and 1 for
	/// Mercenary, and opens character select, unless a campaign is in progress, in which case the
	/// overwrite prompt opens and remembers the mode.
	/// </summary>
	private IEnumerator BA_ModeSelected(bool aIsArcade, GameObject aBubble)
	{
		if (!aBubble.active)
		{
			BubbleArcadeInfo.gameObject.SetActiveRecursively(aIsArcade);
			BubbleMercenaryInfo.gameObject.SetActiveRecursively(!aIsArcade);
			Utils.PlaySoundClip(base.audio, soundPop);
		}
		else if (!gameInProgress)
		{
			Utils.PlaySoundClip(base.audio, soundSlide);
			EPP.SetInt("PP_Arcade", aIsArcade ? 0 : 1);
			ArcadeMercenarySelectGroup.gameObject.SetActiveRecursively(state: false);
			BubbleArcadeInfo.gameObject.SetActiveRecursively(state: false);
			BubbleMercenaryInfo.gameObject.SetActiveRecursively(state: false);
			characterSelectClickMode = (aIsArcade ? GameMode.Arcade : GameMode.Mercenary);
			ShowCharacterSelectMenu();
		}
		else
		{
			Utils.PlaySoundClip(base.audio, soundClick);
			gameInProgressClickMode = (aIsArcade ? GameMode.Arcade : GameMode.Mercenary);
			menuState = MenuState.GameInProgressOverWrite;
			GameInProgressButtonsGroup.SetActiveRecursively(state: true);
			if (Utils.PlaystationPhone)
			{
				ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, GameInProgressYesNode);
			}
			escapeColliderNode = GameInProgressNoNode;
		}
		yield return null;
	}

	/// <summary>
	/// Survival skips the bubbles: with no survival run in progress the classic or wave choice
	/// opens; otherwise the overwrite prompt opens with SurvivalClassic remembered, and its Yes
	/// leads to the same choice.
	/// </summary>
	private IEnumerator BA_ModeSelect_Survival()
	{
		BubbleArcadeInfo.gameObject.SetActiveRecursively(state: false);
		BubbleMercenaryInfo.gameObject.SetActiveRecursively(state: false);
		Utils.PlaySoundClip(base.audio, soundClick);
		if (!survivalInProgress)
		{
			menuState = MenuState.SurvivalModeSelect;
			SurvivalModeSelectGroup.SetActiveRecursively(state: true);
			if (Utils.PlaystationPhone)
			{
				ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, SurvivalButtonClassicNode);
				// While the survival choice is open the back node links only to the classic
				// button; BA_Survival_Back restores its original neighbours.
				ArcadeMercenaryBackButtonNode.SetNeighbours(SurvivalButtonClassicNode, null, null, SurvivalButtonClassicNode);
			}
			escapeColliderNode = ArcadeMercenaryBackButtonNode;
		}
		else
		{
			gameInProgressClickMode = GameMode.SurvivalClassic;
			menuState = MenuState.GameInProgressOverWrite;
			GameInProgressButtonsGroup.SetActiveRecursively(state: true);
			if (Utils.PlaystationPhone)
			{
				ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, GameInProgressYesNode);
			}
			escapeColliderNode = GameInProgressNoNode;
		}
		yield return null;
	}

	/// <summary>
	/// Resets the stored survival run to its start: 1500 health, weapon slot A set to 1 and B and C
	/// to 0 (also for player two in both co-op modes), zero score and spawn count, difficulty 0 and
	/// PPS_SurvivalInProgress 1. Wave mode also sets weapon 1, clears PPWS_Weapon2 to PPWS_Weapon24
	/// and starts at wave 1.
	/// </summary>
	private void SetPrefsForSurvival(GameMode aGameMode)
	{
		EPP.SetFloat("PPS_Health", 1500f);
		EPP.SetInt("PPS_WeaponA", 1);
		EPP.SetInt("PPS_WeaponB", 0);
		EPP.SetInt("PPS_WeaponC", 0);
		if (multiPlayerMode == MultiPlayerMode.SplitScreen || multiPlayerMode == MultiPlayerMode.LocalWifi)
		{
			EPP.SetInt("PPS_WeaponA_P2", 1);
			EPP.SetInt("PPS_WeaponB_P2", 0);
			EPP.SetInt("PPS_WeaponC_P2", 0);
			EPP.SetInt("PPS_CurrentWeapon_P2", 1);
		}
		EPP.SetInt("PPS_CurrentWeapon", 1);
		EPP.SetInt("PPS_SpawnEnemiesCurrent", 0);
		EPP.SetFloat("PPS_CurrentDifficulty", 0f);
		EPP.SetInt("PPS_Score", 0);
		EPP.SetInt("PPS_SurvivalInProgress", 1);
		EPP.SetFloat("PPS_TimeLevel", 0.001f);
		EPP.SetInt("PP_ScoreMultiplierNew", 1);
		if (aGameMode == GameMode.SurvivalClassic)
		{
			EPP.SetInt("PPS_Arcade", 0);
		}
		else if (aGameMode == GameMode.SurvivalWave)
		{
			EPP.SetInt("PPWS_Weapon1", 1);
			for (int i = 2; i < 25; i++)
			{
				EPP.SetInt("PPWS_Weapon" + i, 0);
			}
			EPP.SetInt("PPS_Arcade", 1);
			EPP.SetInt("PPS_CurrentWave", 1);
		}
		EPP.SetInt("PPS_Character", playerOneCharacter);
		if (multiPlayerMode == MultiPlayerMode.SplitScreen)
		{
			EPP.SetInt("PPS_Character_P2", playerTwoCharacter);
		}
	}

	/// <summary>
	/// Opens character select for the chosen survival type, then resets the stored run.
	/// playerOneCharacter is -1 at this point, just reset by ShowCharacterSelectMenu, so the real
	/// pick reaches PPS_Character later in CharacterSelectionCompleted.
	/// </summary>
	private IEnumerator BA_SurvivalTypeChoosed(GameMode aGameMode)
	{
		Utils.PlaySoundClip(base.audio, soundClick);
		SurvivalModeSelectGroup.SetActiveRecursively(state: false);
		ArcadeMercenarySelectGroup.gameObject.SetActiveRecursively(state: false);
		BubbleArcadeInfo.gameObject.SetActiveRecursively(state: false);
		BubbleMercenaryInfo.gameObject.SetActiveRecursively(state: false);
		characterSelectClickMode = aGameMode;
		ShowCharacterSelectMenu();
		SetPrefsForSurvival(aGameMode);
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Records the mode for the announcement and clears serverInitialized before starting, so
	/// WaitForServerToInitialize holds until OnServerInitialized runs; the server listens on
	/// listenPort, 25000 by default, without NAT.
	/// </summary>
	private void CreateWifiServer(GameMode serverGameMode)
	{
		serverCreatedGameMode = serverGameMode;
		serverInitialized = false;
		Network.InitializeSecurity();
		if (Network.InitializeServer(32, listenPort, useNat: USE_NAT) != NetworkConnectionError.NoError)
		{
			// No OnServerInitialized comes for a server that could not start (its port taken), so
			// the menu is loaded again instead of waiting for it.
			Utils.LoadApplicationLevel(Application.loadedLevelName);
		}
	}

	/// <summary>
	/// Returns from the survival choice to mode selection and restores the back node's original
	/// links.
	/// </summary>
	private IEnumerator BA_Survival_Back()
	{
		if (Utils.PlaystationPhone)
		{
			ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, boundsArcadeNode);
			ArcadeMercenaryBackButtonNode.SetNeighbours(boundsArcadeNode, null, null, ArcadeMercenarySurvivalButtonNode);
		}
		escapeColliderNode = ArcadeMercenaryBackButtonNode;
		Utils.PlaySoundClip(base.audio, soundClickBack);
		menuState = MenuState.ModeSelect;
		SurvivalModeSelectGroup.SetActiveRecursively(state: false);
		yield return null;
	}

	/// <summary>
	/// Advances one frame at a time until StartBroadCastingServerInfo sets the flag, so a caller
	/// must have called CreateWifiServer first.
	/// </summary>
	private IEnumerator WaitForServerToInitialize()
	{
		while (!serverInitialized)
		{
			yield return null;
		}
	}

	/// <summary>
	/// One pass of the menu loop: reads input through InputGUI (key navigation when
	/// Utils.PlaystationPhone is set), handles the hit collider for the current menuState while
	/// awaiting the action it starts, and lets InputGUI update hover effects. It always ends by
	/// yielding a frame, so StartMenu never runs two passes in one frame.
	/// </summary>
	private IEnumerator UpdateTouch()
	{
		Utils.SetScreenOrientation(inUpdate: true);
		if (Utils.PlaystationPhone)
		{
			InputGUI.CheckForInputActivity(mainMenuCamera, ref currentColliderNode, escapeColliderNode, base.audio, soundMenuSwitchButton);
		}
		else
		{
			InputGUI.CheckForInputActivity(mainMenuCamera, escapeColliderNode);
		}
		// A lost connection counts as input, so the CharacterSelect branch runs its back action
		// without a tap.
		if (mustDisconnectFromServer)
		{
			InputGUI.inputActivity = true;
		}
		if (InputGUI.inputActivity)
		{
			Collider hitCollider = InputGUI.hitCollider;
			switch (menuState)
			{
			case MenuState.MainMenu:
				switch (mainMenuMode)
				{
				case MainMenuMode.NewLoadGame:
					if (buttonNewGame == hitCollider)
					{
						yield return StartCoroutine(BA_SinglePlayer_NewGame());
					}
					else if (buttonLoadGame == hitCollider)
					{
						yield return StartCoroutine(BA_SinglePlayer_LoadGame());
					}
					else if (buttonJoinGame == hitCollider)
					{
						yield return StartCoroutine(BA_LocalWiFi_JoinGame());
					}
					else if (buttonOnline == hitCollider)
					{
						yield return StartCoroutine(BA_MultiPlayer_Online());
					}
					break;
				case MainMenuMode.MultiplayerMode:
					if (buttonSameDevice == hitCollider)
					{
						yield return StartCoroutine(BA_MultiPlayer_SameDevice());
					}
					else if (buttonLocalWiFi == hitCollider)
					{
						yield return StartCoroutine(BA_MultiPlayer_LocalWifi());
					}
					else if (buttonOnline == hitCollider)
					{
						yield return StartCoroutine(BA_MultiPlayer_Online());
					}
					break;
				case MainMenuMode.WifiLobby:
					yield return StartCoroutine(LobbyUpdate());
					break;
				}
				// Checked after the mode switch rather than inside it, so the first-row buttons
				// answer in every mainMenuMode, including the lobby.
				if (buttonSinglePlayer == hitCollider)
				{
					yield return StartCoroutine(BA_MainMenu_SinglePlayer());
				}
				if (buttonMultiPlayer == hitCollider)
				{
					yield return StartCoroutine(BA_MainMenu_MultiPlayer());
				}
				else if (buttonOptions == hitCollider)
				{
					yield return StartCoroutine(BA_MainMenu_Options());
				}
				else if (buttonCrystal == hitCollider)
				{
					yield return StartCoroutine(BA_MainMenu_Crystal());
				}
				else if (buttonLeaderboards == hitCollider)
				{
					// The collider held in buttonLeaderboards closes the application after its
					// click animation.
					yield return StartCoroutine(PlayButtonClickedAnimation(buttonLeaderboards));
					Application.Quit();
				}
				break;
			case MenuState.OptionsMenu:
				// Each toggle stores the new value as 1 or 0 and recolours its button; turning
				// music on plays only when a clip is assigned.
				if (boundsMusic == hitCollider)
				{
					yield return StartCoroutine(PlayButtonClickedAnimation(boundsMusic));
					if (Utils.musicOn)
					{
						EPP.SetInt("PP_MusicOn", 0);
						Utils.musicOn = false;
						MusicPlayer.audio.Stop();
						musicButton.renderer.material.SetColor("_Color", Color.red);
					}
					else
					{
						EPP.SetInt("PP_MusicOn", 1);
						Utils.musicOn = true;
						if (MusicPlayer.clip != null)
						{
							MusicPlayer.audio.Play();
						}
						musicButton.renderer.material.SetColor("_Color", Color.green);
					}
				}
				else if (boundsSfx == hitCollider)
				{
					yield return StartCoroutine(PlayButtonClickedAnimation(boundsSfx));
					if (Utils.sfxOn)
					{
						EPP.SetInt("PP_SfxOn", 0);
						Utils.sfxOn = false;
						sfxButton.renderer.material.SetColor("_Color", Color.red);
					}
					else
					{
						EPP.SetInt("PP_SfxOn", 1);
						Utils.sfxOn = true;
						sfxButton.renderer.material.SetColor("_Color", Color.green);
					}
				}
				else if (boundsShowPads == hitCollider)
				{
					yield return StartCoroutine(PlayButtonClickedAnimation(boundsShowPads));
					if (showPads)
					{
						EPP.SetInt("PP_ShowPads", 0);
						showPads = false;
						showPadsButton.renderer.material.SetColor("_Color", Color.red);
					}
					else
					{
						EPP.SetInt("PP_ShowPads", 1);
						showPads = true;
						showPadsButton.renderer.material.SetColor("_Color", Color.green);
					}
				}
				else if (boundsTellFriend == hitCollider)
				{
					// boundsTellFriend reloads scene index 0.
					yield return StartCoroutine(PlayButtonClickedAnimation(boundsTellFriend));
					Application.LoadLevel(0);
				}
				else if (boundsOptionsBack == hitCollider)
				{
					yield return StartCoroutine(PlayButtonClickedAnimation(boundsOptionsBack, soundClickBack));
					menuState = MenuState.MainMenu;
					MainMenuGroup.SetActiveRecursively(state: true);
					MainMenuButtonsGroup.SetActiveRecursively(state: true);
					OptionsMenuGroup.SetActiveRecursively(state: false);
					yield return StartCoroutine(ShowMainMenuButtons());
				}
				else if (boundsCredits == hitCollider)
				{
					yield return StartCoroutine(PlayButtonClickedAnimation(boundsCredits));
					menuState = MenuState.CreditsMenu1;
					CreditsMenu1Group.SetActiveRecursively(state: true);
					OptionsMenuGroup.SetActiveRecursively(state: false);
					BGCredits.active = true;
				}
				break;
			case MenuState.LoadMenu:
			{
				// While any overwrite prompt is open, only the first open slot's Yes or No is
				// handled and every other tap is ignored. Example: overwriteSlot[2] is true and
				// back is tapped; the loop reaches i = 2, neither button matches,
				// overwriteSlotFound becomes true and nothing else runs.
				bool overwriteSlotFound = false;
				for (int i = 1; i <= 4; i++)
				{
					if (!overwriteSlot[i])
					{
						continue;
					}
					if (saveGameOverwriteNoSlot[i] == hitCollider)
					{
						Utils.PlaySoundClip(base.audio, soundClickBack);
						yield return null;
						saveGameOverwriteGroupBlack.gameObject.SetActiveRecursively(state: false);
						saveGameOverwriteGroupSlot[i].gameObject.SetActiveRecursively(state: false);
						if (Utils.PlaystationPhone)
						{
							ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, saveSlotRectangleNode[i]);
						}
						escapeColliderNode = saveBackButtonNode;
						overwriteSlot[i] = false;
					}
					else if (saveGameOverwriteYesSlot[i] == hitCollider)
					{
						Utils.PlaySoundClip(base.audio, soundClick);
						yield return null;
						overwriteSlot[i] = false;
						saveGameOverwriteGroupBlack.gameObject.SetActiveRecursively(state: false);
						saveGameOverwriteGroupSlot[i].gameObject.SetActiveRecursively(state: false);
						StartCoroutine(LoadGamePrefs(i));
					}
					overwriteSlotFound = true;
					break;
				}
				if (!overwriteSlotFound)
				{
					if (saveBackButton == hitCollider)
					{
						Utils.PlaySoundClip(base.audio, soundClickBack);
						yield return null;
						saveGameMenuGroup.gameObject.SetActiveRecursively(state: false);
						saveGameOverwriteGroupBlack.gameObject.SetActiveRecursively(state: false);
						MainMenuButtonsGroup.SetActiveRecursively(state: true);
						MainMenuGroup.SetActiveRecursively(state: true);
						yield return StartCoroutine(ShowMainMenuButtons());
						// Closes any open overwrite prompt so the load screen opens clean next
						// time.
						for (int s = 1; s <= 4; s++)
						{
							saveGameOverwriteGroupSlot[s].gameObject.SetActiveRecursively(state: false);
							overwriteSlot[s] = false;
						}
						menuState = MenuState.MainMenu;
					}
					else if (autosaveSlotStoryRectangle == hitCollider)
					{
						// The story autosave resumes only when PP_GameInProgress was set at
						// startup; otherwise the tap gives the error sound.
						if (gameInProgress)
						{
							Utils.PlaySoundClip(base.audio, soundClick);
							yield return null;
							yield return StartCoroutine(ResumeGame());
						}
						else
						{
							Utils.PlaySoundClip(base.audio, soundClickError);
							yield return null;
						}
					}
					else if (autosaveSlotSurvivalRectangle == hitCollider)
					{
						if (survivalInProgress)
						{
							Utils.PlaySoundClip(base.audio, soundClick);
							yield return null;
							yield return StartCoroutine(ResumeSurvivalGame());
						}
						else
						{
							Utils.PlaySoundClip(base.audio, soundClickError);
							yield return null;
						}
					}
					else
					{
						for (int j = 1; j <= 4; j++)
						{
							if (!(saveSlotRectangle[j] == hitCollider))
							{
								continue;
							}
							// A used slot loads at once, or, when a campaign is in progress, first
							// opens its overwrite prompt with key focus on Yes and No as escape.
							if (saveSlotActive[j])
							{
								Utils.PlaySoundClip(base.audio, soundClick);
								yield return null;
								if (gameInProgress)
								{
									overwriteSlot[j] = true;
									saveGameOverwriteGroupBlack.gameObject.SetActiveRecursively(state: true);
									saveGameOverwriteGroupSlot[j].gameObject.SetActiveRecursively(state: true);
									if (Utils.PlaystationPhone)
									{
										ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, saveGameOverwriteYesSlotNode[j]);
									}
									escapeColliderNode = saveGameOverwriteNoSlotNode[j];
								}
								else
								{
									StartCoroutine(LoadGamePrefs(j));
								}
							}
							else
							{
								Utils.PlaySoundClip(base.audio, soundClickError);
								yield return null;
							}
						}
					}
				}
				break;
			}
			case MenuState.CharacterSelect:
				// mustDisconnectFromServer takes this path too, which is how a lost connection
				// leaves character select.
				if (characterSelectBackButton == hitCollider || mustDisconnectFromServer)
				{
					yield return StartCoroutine(BA_CharacterSelect_Back());
				}
				else if (characterBob == hitCollider)
				{
					yield return StartCoroutine(BA_CharacterSelected(0, CharacterTextBob));
				}
				else if (characterSanta == hitCollider)
				{
					yield return StartCoroutine(BA_CharacterSelected(6, CharacterTextSanta));
				}
				else if (characterMiniGore == hitCollider)
				{
					// While locked, both the John Gore button and its lock image only show the
					// locked label.
					if (johnGoreLocked)
					{
						Utils.PlaySoundClip(base.audio, soundClickError);
						CharacterTextJohnLocked.gameObject.SetActiveRecursively(state: true);
					}
					else
					{
						yield return StartCoroutine(BA_CharacterSelected(1, CharacterTextJohn));
					}
				}
				else if (JohnGoreLockedImage.collider == hitCollider)
				{
					if (johnGoreLocked)
					{
						Utils.PlaySoundClip(base.audio, soundClickError);
						CharacterTextJohnLocked.gameObject.SetActiveRecursively(state: true);
					}
				}
				else if (characterScottish == hitCollider)
				{
					yield return StartCoroutine(BA_CharacterSelected(2, CharacterTextScottish));
				}
				break;
			case MenuState.ModeSelect:
				if (ArcadeMercenaryBackButton == hitCollider)
				{
					yield return StartCoroutine(BA_ModeSelect_Back());
				}
				else if (ArcadeMercenarySurvivalButton == hitCollider)
				{
					yield return StartCoroutine(BA_ModeSelect_Survival());
				}
				else if (boundsArcade == hitCollider)
				{
					yield return StartCoroutine(BA_ModeSelected(aIsArcade: true, BubbleArcadeInfo));
				}
				else if (boundsMercenary == hitCollider)
				{
					yield return StartCoroutine(BA_ModeSelected(aIsArcade: false, BubbleMercenaryInfo));
				}
				break;
			case MenuState.DifficultySelect:
				if (boundsDiffBack == hitCollider)
				{
					yield return StartCoroutine(PlayButtonClickedAnimation(boundsDiffBack, soundClickBack));
					DifficultySelectMenuGroup.SetActiveRecursively(state: false);
					ShowCharacterSelectMenu();
				}
				else if (boundsHard == hitCollider)
				{
					// Hard and Easy differ only in PP_Difficulty (1 or 0) and PP_Lives (livesHard
					// 5, livesEasy 9). Both then reset the campaign through SaveManager, remove
					// the spark particles and go on: a Wi-Fi game hosts a server and waits for it,
					// character 0 sees the story slides, and the others load the level select.
					Utils.PlaySoundClip(base.audio, soundSlide);
					EPP.SetInt("PP_Difficulty", 1);
					EPP.SetInt("PP_Lives", livesHard);
					EPP.SetFloat("PP_Health", healthBob);
					EPP.SetFloat("PP_MaxHealth", healthBob);
					EPP.SetInt("PP_GameInProgress", 0);
					// PP_Arcade 0 tells SaveManager the campaign is Arcade rather than Mercenary.
					SaveManager.ResetPrefsForNewGame(multiPlayerMode == MultiPlayerMode.LocalWifi, EPP.GetInt("PP_Arcade", 0) == 0, multiPlayerMode == MultiPlayerMode.SplitScreen);
					DifficultySelectMenuGroup.SetActiveRecursively(state: false);
					Object.Destroy(particleSparks.gameObject);
					if (multiPlayerMode == MultiPlayerMode.LocalWifi)
					{
						loadingScreen.gameObject.SetActiveRecursively(state: true);
						CreateWifiServer(characterSelectClickMode);
						yield return StartCoroutine(WaitForServerToInitialize());
						StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
					}
					else if (playerOneCharacter == 0)
					{
						// Slide 0 goes onto the loading screen first; the StorySlides state then
						// shows the rest one tap at a time.
						if (storyTextures[0])
						{
							loadingScreen.renderer.material.mainTexture = storyTextures[0];
						}
						menuState = MenuState.StorySlides;
						loadingScreen.gameObject.SetActiveRecursively(state: true);
					}
					else
					{
						StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
					}
				}
				else if (boundsEasy == hitCollider)
				{
					Utils.PlaySoundClip(base.audio, soundSlide);
					EPP.SetInt("PP_Difficulty", 0);
					EPP.SetInt("PP_Lives", livesEasy);
					EPP.SetFloat("PP_Health", healthBob);
					EPP.SetFloat("PP_MaxHealth", healthBob);
					EPP.SetInt("PP_GameInProgress", 0);
					SaveManager.ResetPrefsForNewGame(multiPlayerMode == MultiPlayerMode.LocalWifi, EPP.GetInt("PP_Arcade", 0) == 0, multiPlayerMode == MultiPlayerMode.SplitScreen);
					DifficultySelectMenuGroup.SetActiveRecursively(state: false);
					Object.Destroy(particleSparks.gameObject);
					if (multiPlayerMode == MultiPlayerMode.LocalWifi)
					{
						loadingScreen.gameObject.SetActiveRecursively(state: true);
						CreateWifiServer(characterSelectClickMode);
						yield return StartCoroutine(WaitForServerToInitialize());
						StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
					}
					else if (playerOneCharacter == 0)
					{
						if (storyTextures[0])
						{
							loadingScreen.renderer.material.mainTexture = storyTextures[0];
						}
						else
						{
							Debug.LogError("story textures not set right");
						}
						menuState = MenuState.StorySlides;
						loadingScreen.gameObject.SetActiveRecursively(state: true);
					}
					else
					{
						StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
					}
				}
				break;
			case MenuState.StorySlides:
				// Each tap shows the next story texture; the tap that raises the index past 3
				// loads the level select.
				Utils.PlaySoundClip(base.audio, soundSlide);
				storySlideIndex++;
				// Example: after slides 0 to 3, the fourth tap makes the index 4, which passes
				// this test.
				if (storySlideIndex > 3)
				{
					yield return null;
					StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
				}
				else if (storyTextures[storySlideIndex])
				{
					loadingScreen.renderer.material.mainTexture = storyTextures[storySlideIndex];
				}
				else
				{
					Debug.LogError("story textures not set right");
				}
				break;
			case MenuState.ServerFull:
				// Any tap closes the server-full or disconnected panel.
				menuState = MenuState.MainMenu;
				serverFullGroup.SetActiveRecursively(state: false);
				MainMenuBlackBackground.active = false;
				break;
			case MenuState.SurvivalModeSelect:
				if (SurvivalButtonClassic == hitCollider)
				{
					yield return StartCoroutine(BA_SurvivalTypeChoosed(GameMode.SurvivalClassic));
				}
				else if (SurvivalButtonWave == hitCollider)
				{
					yield return StartCoroutine(BA_SurvivalTypeChoosed(GameMode.SurvivalWave));
				}
				else if (ArcadeMercenaryBackButton == hitCollider)
				{
					yield return StartCoroutine(BA_Survival_Back());
				}
				break;
			case MenuState.GameInProgressOverWrite:
				// Yes re-enters the remembered path: the campaign modes set PP_Arcade and open
				// character select, survival opens the classic or wave choice. No returns to mode
				// selection with focus on Arcade.
				if (GameInProgressYes == hitCollider)
				{
					Utils.PlaySoundClip(base.audio, soundClick);
					switch (gameInProgressClickMode)
					{
					case GameMode.Arcade:
						EPP.SetInt("PP_Arcade", 0);
						ArcadeMercenarySelectGroup.gameObject.SetActiveRecursively(state: false);
						BubbleArcadeInfo.gameObject.SetActiveRecursively(state: false);
						BubbleMercenaryInfo.gameObject.SetActiveRecursively(state: false);
						characterSelectClickMode = GameMode.Arcade;
						ShowCharacterSelectMenu();
						break;
					case GameMode.Mercenary:
						EPP.SetInt("PP_Arcade", 1);
						ArcadeMercenarySelectGroup.gameObject.SetActiveRecursively(state: false);
						BubbleArcadeInfo.gameObject.SetActiveRecursively(state: false);
						BubbleMercenaryInfo.gameObject.SetActiveRecursively(state: false);
						characterSelectClickMode = GameMode.Mercenary;
						ShowCharacterSelectMenu();
						break;
					case GameMode.SurvivalClassic:
					case GameMode.SurvivalWave:
						menuState = MenuState.SurvivalModeSelect;
						if (Utils.PlaystationPhone)
						{
							ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, SurvivalButtonClassicNode);
							ArcadeMercenaryBackButtonNode.SetNeighbours(SurvivalButtonClassicNode, null, null, SurvivalButtonClassicNode);
						}
						escapeColliderNode = ArcadeMercenaryBackButtonNode;
						SurvivalModeSelectGroup.SetActiveRecursively(state: true);
						break;
					}
					GameInProgressButtonsGroup.SetActiveRecursively(state: false);
				}
				else if (GameInProgressNo == hitCollider)
				{
					if (Utils.PlaystationPhone)
					{
						ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, boundsArcadeNode);
					}
					escapeColliderNode = ArcadeMercenaryBackButtonNode;
					Utils.PlaySoundClip(base.audio, soundClick);
					menuState = MenuState.ModeSelect;
					GameInProgressButtonsGroup.SetActiveRecursively(state: false);
				}
				break;
			case MenuState.CreditsMenu1:
				// Credits advance one page per tap; the third returns to the options screen.
				Utils.PlaySoundClip(base.audio, soundClick);
				CreditsMenu1Group.SetActiveRecursively(state: false);
				CreditsMenu2Group.SetActiveRecursively(state: true);
				menuState = MenuState.CreditsMenu2;
				break;
			case MenuState.CreditsMenu2:
				Utils.PlaySoundClip(base.audio, soundClick);
				CreditsMenu2Group.SetActiveRecursively(state: false);
				CreditsMenu3Group.SetActiveRecursively(state: true);
				menuState = MenuState.CreditsMenu3;
				break;
			case MenuState.CreditsMenu3:
				Utils.PlaySoundClip(base.audio, soundClickBack);
				CreditsMenu3Group.SetActiveRecursively(state: false);
				OptionsMenuGroup.SetActiveRecursively(state: true);
				StartCoroutine(ShowOptionsButtons());
				BGCredits.active = false;
				menuState = MenuState.OptionsMenu;
				break;
			case MenuState.ReadingAboutWifi:
				textMeshAboutWifi.transform.parent.gameObject.SetActiveRecursively(state: false);
				menuState = MenuState.MainMenu;
				break;
			}
		}
		InputGUI.HandleMouseHoveringEvents(mainMenuCamera, this);
		yield return null;
	}

	/// <summary>
	/// Plays the click sound and the first child's 'clicked' animation if it has one, then holds
	/// for BUTTON_CLICKED_TIME so the animation shows before the caller switches screens.
	/// </summary>
	private IEnumerator PlayButtonClickedAnimation(Collider button)
	{
		Utils.PlaySoundClip(base.audio, soundClick);
		Animation animation = button.transform.GetChild(0).animation;
		if (animation)
		{
			animation.Play("clicked");
		}
		yield return new WaitForSeconds(BUTTON_CLICKED_TIME);
	}

	/// <summary>
	/// Variant with a chosen sound; it expects the first child to carry an Animation.
	/// </summary>
	private IEnumerator PlayButtonClickedAnimation(Collider button, AudioClip soundToPlay)
	{
		Utils.PlaySoundClip(base.audio, soundToPlay);
		button.transform.GetChild(0).animation.Play("clicked");
		yield return new WaitForSeconds(BUTTON_CLICKED_TIME);
	}

	/// <summary>
	/// Draws the manual IP field only while an IP is being typed in the open lobby; the
	/// 15-character limit fits a dotted address with four three-digit parts.
	/// </summary>
	private void OnGUI()
	{
		if (enteringManualIP && menuState == MenuState.MainMenu && mainMenuMode == MainMenuMode.WifiLobby)
		{
			GUI.skin = guiSkinConnect;
			manualConnectionServerIP = GUI.TextField(textFieldIPBounds, manualConnectionServerIP, 15);
		}
	}

	/// <summary>
	/// Parses a host broadcast in the field order StartBroadCastingServerInfo writes: name,
	/// character, mode, difficulty, max level, score or money, survival time, wave, port, version.
	/// At least ten fields must be present and every numeric field must parse, with the mode in 1
	/// to 4; otherwise the entry keeps what it had. Example: 'Pad~0~4~1~3~250~95~2~25000~14' gives
	/// SurvivalWave, HARD, wave 2, port 25000 and version 14.
	/// </summary>
	private void ProcessHostData(HostInfo hostInfo, string inputString)
	{
		char[] separator = new char[1] { '~' };
		string[] fields = inputString.Split(separator);
		if (fields.Length > 9)
		{
			int character;
			int gameMode;
			int difficulty;
			int maxLevel;
			int scoreOrMoney;
			float timeSurvival;
			int wave;
			int port;
			int version;
			if (int.TryParse(fields[1], out character) && int.TryParse(fields[2], out gameMode) && Enum.IsDefined(typeof(GameMode), gameMode) && int.TryParse(fields[3], out difficulty) && int.TryParse(fields[4], out maxLevel) && int.TryParse(fields[5], out scoreOrMoney) && float.TryParse(fields[6], out timeSurvival) && int.TryParse(fields[7], out wave) && int.TryParse(fields[8], out port) && int.TryParse(fields[9], out version))
			{
				hostInfo.serverName = fields[0];
				hostInfo.serverCharacter = Utils.CharacterName(character);
				hostInfo.serverGameMode = (GameMode)gameMode;
				hostInfo.difficulty = ((difficulty == 0) ? "EASY" : "HARD");
				hostInfo.maxLevelUnlocked = maxLevel;
				hostInfo.totalScoreOrMoney = scoreOrMoney;
				hostInfo.timeSurvival = timeSurvival;
				hostInfo.currentWave = wave;
				hostInfo.serverPort = port;
				hostInfo.gameVersion = version;
			}
		}
	}

	/// <summary>
	/// Fills lobby slot i from hostInfoMessagesReceived[i]: the server name as title, then
	/// character, a mode line and score or money, and a thumbnail.
	/// </summary>
	private void ProcessHostListSlots(int i, string inputString)
	{
		hostListHeaders[i].text = hostInfoMessagesReceived[i].serverName;
		switch (hostInfoMessagesReceived[i].serverGameMode)
		{
		case GameMode.Arcade:
			hostListStats[i].text = hostInfoMessagesReceived[i].serverCharacter;
			// Campaign entries show their highest unlocked level; the thumbnail name follows it,
			// so level 3 loads Thumb_L3.
			hostListStats[i].text = hostListStats[i].text + "\nArcade L" + hostInfoMessagesReceived[i].maxLevelUnlocked + " | " + hostInfoMessagesReceived[i].difficulty + " |";
			hostListStats[i].text = hostListStats[i].text + "\n" + hostInfoMessagesReceived[i].totalScoreOrMoney;
			hostListThumbTransforms[i].renderer.material.mainTexture = (Texture)Resources.Load("Thumb_L" + hostInfoMessagesReceived[i].maxLevelUnlocked, typeof(Texture));
			break;
		case GameMode.Mercenary:
			hostListStats[i].text = hostInfoMessagesReceived[i].serverCharacter;
			hostListStats[i].text = hostListStats[i].text + "\nMercenary L" + hostInfoMessagesReceived[i].maxLevelUnlocked + " | " + hostInfoMessagesReceived[i].difficulty + " |";
			hostListStats[i].text = hostListStats[i].text + "\n$" + hostInfoMessagesReceived[i].totalScoreOrMoney;
			hostListThumbTransforms[i].renderer.material.mainTexture = (Texture)Resources.Load("Thumb_L" + hostInfoMessagesReceived[i].maxLevelUnlocked, typeof(Texture));
			break;
		case GameMode.SurvivalClassic:
			hostListStats[i].text = hostInfoMessagesReceived[i].serverCharacter;
			// Survival time is shown as minutes and seconds from its integer part: 125.7 s gives
			// 125 / 60 = 2 and 125 % 60 = 5, shown as 02:05.
			hostListStats[i].text = hostListStats[i].text + "\nClassic Survival  | " + $"{(int)hostInfoMessagesReceived[i].timeSurvival / 60:00}" + ":" + $"{(int)hostInfoMessagesReceived[i].timeSurvival % 60:00}" + "\n";
			hostListStats[i].text = hostListStats[i].text + "score: " + hostInfoMessagesReceived[i].totalScoreOrMoney;
			hostListThumbTransforms[i].renderer.material.mainTexture = (Texture)Resources.Load("Thumb_L9", typeof(Texture));
			break;
		case GameMode.SurvivalWave:
			hostListStats[i].text = hostInfoMessagesReceived[i].serverCharacter;
			hostListStats[i].text = hostListStats[i].text + "\nWave Attack | " + $"{(int)hostInfoMessagesReceived[i].timeSurvival / 60:00}" + ":" + $"{(int)hostInfoMessagesReceived[i].timeSurvival % 60:00}" + "\n";
			hostListStats[i].text = hostListStats[i].text + "Wave " + hostInfoMessagesReceived[i].currentWave + " | Money: $" + hostInfoMessagesReceived[i].totalScoreOrMoney;
			hostListThumbTransforms[i].renderer.material.mainTexture = (Texture)Resources.Load("Thumb_L9", typeof(Texture));
			break;
		}
		hostsListButtonColliders[i].gameObject.SetActiveRecursively(state: true);
	}

	/// <summary>
	/// Three states: showUI with showIPFields shows the connect button and the text field, showUI
	/// alone shows only the Manual Connect button, and neither hides both.
	/// </summary>
	private void ShowManualConnectUI(bool showUI, bool showIPFields)
	{
		if (showUI)
		{
			if (showIPFields)
			{
				enteringManualIP = true;
				buttonConnectToIpAddress.gameObject.SetActiveRecursively(state: true);
				buttonManualConnect.gameObject.SetActiveRecursively(state: false);
				return;
			}
			enteringManualIP = false;
			buttonConnectToIpAddress.gameObject.SetActiveRecursively(state: false);
			buttonManualConnect.gameObject.SetActiveRecursively(state: true);
			buttonManualConnect.transform.GetChild(0).animation.Play("appear");
		}
		else
		{
			enteringManualIP = false;
			buttonConnectToIpAddress.gameObject.SetActiveRecursively(state: false);
			buttonManualConnect.gameObject.SetActiveRecursively(state: false);
		}
	}

	/// <summary>
	/// Lobby loop, run until menuState or mainMenuMode leaves the lobby. Each pass shows 'Searching
	/// for servers...' when no hosts are known, or fills the first maxHostsToDisplay slots and
	/// hides the rest, then removes hosts silent for more than serverSlotTimeout seconds. On exit
	/// it hides the lobby UI, clears the list and stops the broadcast service.
	/// </summary>
	private IEnumerator PollHostList()
	{
		ShowManualConnectUI(showUI: true, showIPFields: false);
		while (menuState == MenuState.MainMenu && mainMenuMode == MainMenuMode.WifiLobby)
		{
			bool bLoopedAll = false;
			if (hostInfoMessagesReceived.Count == 0)
			{
				textSearchingForServers.text = "Searching for servers...";
				hostsListButtonColliders[0].transform.parent.gameObject.SetActiveRecursively(state: false);
				if (!displayingNetworkMessage)
				{
					textSearchingForServers.gameObject.active = true;
				}
			}
			else
			{
				// Example: one host with three slots hides slots 1 and 2, then fills slot 0.
				for (int j = hostInfoMessagesReceived.Count; j < maxHostsToDisplay; j++)
				{
					hostsListButtonColliders[j].gameObject.SetActiveRecursively(state: false);
				}
				for (int j = 0; j < hostInfoMessagesReceived.Count && j < maxHostsToDisplay; j++)
				{
					ProcessHostListSlots(j, hostInfoMessagesReceived[j].serverInfo);
				}
				textSearchingForServers.gameObject.active = false;
			}
			// Removing inside foreach would end the enumeration with an exception on the next
			// step, so each pass removes one stale host and starts over; a pass that reaches the
			// last entry without removing ends the loop. With three hosts and the second stale,
			// the first pass removes it and the second walks hosts one and three and stops.
			while (!bLoopedAll && hostInfoMessagesReceived.Count > 0)
			{
				foreach (HostInfo hostInfo in hostInfoMessagesReceived)
				{
					if ((DateTime.Now - hostInfo.messageReceivedTime).TotalSeconds > (double)serverSlotTimeout)
					{
						hostInfoMessagesReceived.Remove(hostInfo);
						break;
					}
					// HostInfo has no Equals override, so this compares references and marks the
					// pass that reached the final entry.
					if (hostInfoMessagesReceived[hostInfoMessagesReceived.Count - 1].Equals(hostInfo))
					{
						bLoopedAll = true;
					}
				}
			}
			yield return new WaitForSeconds(intervalHostListRefresh);
		}
		Debug.Log("stopped polling host list");
		ShowManualConnectUI(showUI: false, showIPFields: false);
		hostInfoMessagesReceived.Clear();
		lanBroadcastService.StopBroadCasting();
		hostsListButtonColliders[0].transform.parent.gameObject.SetActiveRecursively(state: false);
		textSearchingForServers.gameObject.active = false;
	}

	/// <summary>
	/// Unity callback on the client. A listed host's name, or the typed IP for a manual connection,
	/// becomes the other device's name, and a manual IP is saved under PP_LastUsedIP for Awake to
	/// prefill. The client then sends its own device name to the host.
	/// </summary>
	private void OnConnectedToServer()
	{
		if (serverConnectedTo != null)
		{
			Utils.otherNetworkDeviceName = serverConnectedTo.serverName;
		}
		else
		{
			Utils.otherNetworkDeviceName = manualConnectionServerIP;
			EPP.SetString("PP_LastUsedIP", manualConnectionServerIP);
		}
		Utils.SendDeviceNameToConnectedDevice(base.networkView);
	}

	/// <summary>
	/// Marks the server ready and announces it on the LAN in the field order ProcessHostData
	/// expects, with version 14, the number LobbyUpdate checks. Score comes from PP_TotalScore for
	/// campaign modes and from PPS_Score for survival.
	/// </summary>
	private void StartBroadCastingServerInfo()
	{
		serverInitialized = true;
		int scoreOrMoney = 0;
		switch (serverCreatedGameMode)
		{
		case GameMode.Arcade:
		case GameMode.Mercenary:
			scoreOrMoney = EPP.GetInt("PP_TotalScore", 0);
			break;
		case GameMode.SurvivalClassic:
		case GameMode.SurvivalWave:
			scoreOrMoney = EPP.GetInt("PPS_Score", 0);
			break;
		}
		int maxLevelUnlocked = 0;
		int levelRank;
		timeSurvivalLevelInProgress = EPP.GetFloat("PPS_TimeLevel", 0f);
		int currentWave = EPP.GetInt("PPS_CurrentWave", 1);
		// maxLevelUnlocked ends as the highest level from 1 to 7 whose PP_RankLevel is not 5: with
		// level 7 at rank 5 and the rest at 0 it is 6, and it is 0 only when all seven are 5.
		for (int i = 1; i <= 7; i++)
		{
			levelRank = EPP.GetInt("PP_RankLevel" + i, 0);
			if (levelRank != 5)
			{
				maxLevelUnlocked = i;
			}
		}
		int difficulty = EPP.GetInt("PP_Difficulty", 0);
		lanBroadcastService.strToSend = Utils.DeviceName + "~" + playerOneCharacter + "~" + (int)serverCreatedGameMode + "~" + difficulty + "~" + maxLevelUnlocked + "~" + scoreOrMoney + "~" + timeSurvivalLevelInProgress + "~" + currentWave + "~" + Network.player.port + "~" + 14;
		lanBroadcastService.StartAnnounceBroadCasting();
	}

	/// <summary>
	/// Unity callback after Network.InitializeServer succeeds; through StartBroadCastingServerInfo
	/// it releases WaitForServerToInitialize.
	/// </summary>
	private void OnServerInitialized()
	{
		StartBroadCastingServerInfo();
	}

	/// <summary>
	/// Handles one lobby tap. Manual Connect reveals the IP field; the connect button checks the
	/// typed address with Utils.IsValidIP and connects to listenPort. A host slot connects only
	/// when Utils.CompatibleMultiplayerVersion accepts its version; otherwise the notice names the
	/// older side by comparing with this build's 14.
	/// </summary>
	private IEnumerator LobbyUpdate()
	{
		if (buttonManualConnect == InputGUI.hitCollider)
		{
			if (Utils.PlaystationPhone)
			{
				ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, buttonConnectToIpAddressNode);
			}
			yield return StartCoroutine(PlayButtonClickedAnimation(buttonManualConnect));
			ShowManualConnectUI(showUI: true, showIPFields: true);
			StartCoroutine(DisplayNetworkRelatedMessageFor(3f, "Enter Server IP address:", inWiFiLobby: true));
			yield break;
		}
		if (buttonConnectToIpAddress == InputGUI.hitCollider)
		{
			yield return StartCoroutine(PlayButtonClickedAnimation(buttonConnectToIpAddress));
			if (Utils.IsValidIP(manualConnectionServerIP))
			{
				// A manual connection clears the chosen host so OnConnectedToServer names the
				// other device by its IP.
				serverConnectedTo = null;
				serverRequestedDisconnection = false;
				Network.Connect(manualConnectionServerIP, listenPort);
				StartCoroutine(WaitUntilClientReceivesServerPlayerType());
			}
			else
			{
				yield return StartCoroutine(DisplayNetworkRelatedMessageFor(2f, "Invalid IP address", inWiFiLobby: true));
			}
			yield break;
		}
		for (int i = 0; i < hostInfoMessagesReceived.Count && i < maxHostsToDisplay; i++)
		{
			if (!(InputGUI.hitCollider == hostsListButtonColliders[i]))
			{
				continue;
			}
			if (Utils.CompatibleMultiplayerVersion(14, hostInfoMessagesReceived[i].gameVersion))
			{
				// Searching stops before connecting; the timeout path of
				// WaitUntilClientReceivesServerPlayerType starts it again.
				lanBroadcastService.StopBroadCasting();
				Network.Connect(hostInfoMessagesReceived[i].serverIP, hostInfoMessagesReceived[i].serverPort);
				serverRequestedDisconnection = false;
				Utils.otherNetworkDeviceName = string.Empty;
				serverConnectedTo = hostInfoMessagesReceived[i];
				yield return StartCoroutine(PlayButtonClickedAnimation(hostsListButtonColliders[i]));
				StartCoroutine(WaitUntilClientReceivesServerPlayerType());
			}
			else if (14 > hostInfoMessagesReceived[i].gameVersion)
			{
				yield return StartCoroutine(DisplayNetworkRelatedMessageFor(2f, "Server should update game", inWiFiLobby: false));
			}
			else
			{
				yield return StartCoroutine(DisplayNetworkRelatedMessageFor(2f, "You need to update the game", inWiFiLobby: false));
			}
		}
	}

	/// <summary>
	/// After Network.Connect, waits up to 4 seconds for serverPlayerType to leave -1, which happens
	/// when the host's prefs RPC arrives. On success the lobby closes into character select; on
	/// timeout the client disconnects, may show the firewall hint, searches again and shows a
	/// timed-out notice.
	/// </summary>
	private IEnumerator WaitUntilClientReceivesServerPlayerType()
	{
		if (!waitingUntilClientReceivesServerPlayerType)
		{
			waitingUntilClientReceivesServerPlayerType = true;
			float connectionTimedOutTimer = 0f;
			StartCoroutine(DisplayNetworkRelatedMessageFor(3.9f, "Connecting...", inWiFiLobby: true));
			while (serverPlayerType == -1)
			{
				connectionTimedOutTimer += Time.deltaTime;
				if (connectionTimedOutTimer > 4f)
				{
					// Breaking here leaves the timer above 4, which is what sends the code below
					// into the failure branch.
					Network.Disconnect();
					break;
				}
				yield return null;
			}
			if (connectionTimedOutTimer < 4f)
			{
				menuState = MenuState.CharacterSelect;
				MainMenuParent.SetActiveRecursively(state: false);
				ShowCharacterSelectMenu();
			}
			else
			{
				if (checkFirewallText)
				{
					StartCoroutine(ShowFireWallText());
				}
				// Tapping a listed host stopped the search: the lobby searches again.
				lanBroadcastService.StartSearchBroadCasting(delegateJoinServer);
				yield return StartCoroutine(DisplayNetworkRelatedMessageFor(3f, "Server connection timed out", inWiFiLobby: true));
			}
			waitingUntilClientReceivesServerPlayerType = false;
		}
	}

	private IEnumerator ShowFireWallText()
	{
		yield return new WaitForSeconds(0.5f);
		checkFirewallText.gameObject.active = true;
		yield return new WaitForSeconds(3f);
		checkFirewallText.gameObject.active = false;
	}

	/// <summary>
	/// Finds the named children TextHeader, TextStats and Slot_Short_Thumb under each host slot
	/// plus the server-full text, and sets maxHostsToDisplay to the slot count; the lobby code
	/// indexes these arrays in step with hostsListButtonColliders.
	/// </summary>
	private void CacheReferencesWifiLocal()
	{
		textServerFullOrDisconnectedFromServer = (TextMesh)serverFullGroup.transform.Find("Text Server Full").GetComponent(typeof(TextMesh));
		hostListHeaders = new TextMesh[hostsListButtonColliders.Length];
		hostListStats = new TextMesh[hostsListButtonColliders.Length];
		hostListThumbTransforms = new Transform[hostsListButtonColliders.Length];
		maxHostsToDisplay = hostsListButtonColliders.Length;
		for (int i = 0; i < maxHostsToDisplay; i++)
		{
			hostListHeaders[i] = (TextMesh)hostsListButtonColliders[i].transform.Find("TextHeader").GetComponent(typeof(TextMesh));
			hostListStats[i] = (TextMesh)hostsListButtonColliders[i].transform.Find("TextStats").GetComponent(typeof(TextMesh));
			hostListThumbTransforms[i] = hostsListButtonColliders[i].transform.Find("Slot_Short_Thumb");
		}
	}

	/// <summary>
	/// Sent by a host that already has a client. The refused client marks the disconnect as
	/// requested, so OnDisconnectedFromServer keeps this message, then disconnects and shows the
	/// server-full panel.
	/// </summary>
	[RPC]
	public void DisconnectFromServerRPC()
	{
		serverRequestedDisconnection = true;
		textServerFullOrDisconnectedFromServer.text = "Server full,\nMaximum 2 players allowed";
		if (Utils.IsNetworkGame)
		{
			Utils.DisconnectFromServer();
			lanBroadcastService.StopBroadCasting();
		}
		serverPlayerType = -1;
		menuState = MenuState.ServerFull;
		serverFullGroup.SetActiveRecursively(state: true);
		hostsListButtonColliders[0].transform.parent.gameObject.SetActiveRecursively(state: false);
	}

	/// <summary>
	/// Stores the other player's survival character as player two.
	/// </summary>
	[RPC]
	public void SendPrefsToServerCharacterSurvivalRPC(int character)
	{
		EPP.SetInt("PPS_Character_P2", character);
	}

	/// <summary>
	/// Each of these copies one entry of the host's progress into the matching key, built from a
	/// prefix and a number, such as PPW_Weapon3 for weapon 3.
	/// </summary>
	[RPC]
	private void SendPrefsToClientPurchasedWeaponsCampaignRPC(int weaponNumber, int weaponIsPurchased)
	{
		EPP.SetInt("PPW_Weapon" + weaponNumber, weaponIsPurchased);
	}

	[RPC]
	private void SendPrefsToClientPurchasedWeaponsSurvivalRPC(int weaponNumber, int weaponIsPurchased)
	{
		EPP.SetInt("PPWS_Weapon" + weaponNumber, weaponIsPurchased);
	}

	[RPC]
	private void SendPrefsToClientLevelRankRPC(int levelNumber, int levelRank)
	{
		EPP.SetInt("PP_RankLevel" + levelNumber, levelRank);
	}

	/// <summary>
	/// Copies the host's campaign settings into this client's store. The host's character becomes
	/// player two and serverPlayerType, which ends the client's connection wait; mercenaryMode 1
	/// selects Mercenary and also copies the money earned.
	/// </summary>
	[RPC]
	public void SendPrefsToClientCampaignRPC(int mercenaryMode, int coOpModeInAutosave, int difficulty, int totalScore, int currentLevel, int characterServer, int weaponA_Client, int weaponB_Client, int weaponC_Client, int currentWeapon_Client, int totalMoneyEarned, int playerNotHit)
	{
		EPP.SetInt("PP_Arcade", mercenaryMode);
		EPP.SetInt("PP_COOP", coOpModeInAutosave);
		EPP.SetInt("PP_Difficulty", difficulty);
		EPP.SetInt("PP_TotalScore", totalScore);
		EPP.SetInt("PP_CurrentLevel", currentLevel);
		EPP.SetInt("PP_CurrentWeapon", currentWeapon_Client);
		EPP.SetInt("PP_WeaponA", weaponA_Client);
		EPP.SetInt("PP_WeaponB", weaponB_Client);
		EPP.SetInt("PP_WeaponC", weaponC_Client);
		EPP.SetInt("PP_Character_P2", characterServer);
		serverPlayerType = characterServer;
		characterSelectClickMode = GameMode.Arcade;
		if (mercenaryMode == 1)
		{
			characterSelectClickMode = GameMode.Mercenary;
			EPP.SetInt("PP_TotalMoneyEarned", totalMoneyEarned);
		}
		EPP.SetInt("PPA_PlayerNotHit", playerNotHit);
	}

	[RPC]
	public void SendPrefsToClientCampaignInLevelRPC(int currentLevel, int score, int keepScore, int gameInProgress, int currentRespawn, int damageDone, int extraSpawnedEnemies, int scoreMultiplier, float timeLevel, int powerUpsFound)
	{
	}

	[RPC]
	public void SendPrefsToClientTempStatsRPC(int temp_weaponA, int temp_weaponB, int temp_weaponC, int temp_currentWeapon, int temp_totalScore)
	{
	}

	[RPC]
	public void SendPrefsToServerCharacterCampaignRPC(int character)
	{
		Debug.LogError("Called empty RPC");
	}

	[RPC]
	public void SendPrefsToServerWeaponsCampaignRPC(int weaponA, int weaponB, int weaponC, int currentWeapon, int totalScore)
	{
		Debug.LogError("Called empty RPC");
	}

	[RPC]
	public void ShowLevelBubbleRPC(int levelIndex)
	{
	}

	[RPC]
	public void HideBubbleRPC(int bubbleNumber)
	{
	}

	/// <summary>
	/// Copies the host's survival run into this client's store; survivalWaveMode 1 means wave
	/// survival and also sets weapon 1 and the current wave. The host's character becomes player
	/// two and serverPlayerType, which ends WaitUntilClientReceivesServerPlayerType.
	/// </summary>
	[RPC]
	public void SendPrefsToClientSurvivalRPC(float survivalHealth, int coOpModeAutosave, int survivalWeaponAClient, int survivalWeaponBClient, int survivalWeaponCClient, int survivalCurrentWeaponClient, int survivalSpawnEnemiesCurrent, float survivalCurrentDifficulty, int survivalScore, int survivalInProgress, float survivalTimeLevel, int survivalScoreMultiplier, int survivalWaveMode, int survivalCurrentWave, int survivalCharacterServer)
	{
		EPP.SetFloat("PPS_Health", survivalHealth);
		EPP.SetInt("PPS_WeaponA", survivalWeaponAClient);
		EPP.SetInt("PPS_WeaponB", survivalWeaponBClient);
		EPP.SetInt("PPS_WeaponC", survivalWeaponCClient);
		EPP.SetInt("PPS_CurrentWeapon", survivalCurrentWeaponClient);
		EPP.SetInt("PPS_COOP", coOpModeAutosave);
		EPP.SetInt("PPS_SpawnEnemiesCurrent", survivalSpawnEnemiesCurrent);
		EPP.SetFloat("PPS_CurrentDifficulty", survivalCurrentDifficulty);
		EPP.SetInt("PPS_Score", survivalScore);
		EPP.SetInt("PPS_SurvivalInProgress", survivalInProgress);
		EPP.SetFloat("PPS_TimeLevel", survivalTimeLevel);
		EPP.SetInt("PP_ScoreMultiplierNew", survivalScoreMultiplier);
		EPP.SetInt("PPS_Arcade", survivalWaveMode);
		characterSelectClickMode = GameMode.SurvivalClassic;
		if (survivalWaveMode == 1)
		{
			characterSelectClickMode = GameMode.SurvivalWave;
			EPP.SetInt("PPWS_Weapon1", 1);
			EPP.SetInt("PPS_CurrentWave", survivalCurrentWave);
		}
		EPP.SetInt("PPS_Character_P2", survivalCharacterServer);
		serverPlayerType = survivalCharacterServer;
	}

	/// <summary>
	/// Receives the other peer's device name; WaitForClientDetails polls for it on the host.
	/// </summary>
	[RPC]
	public void SendDeviceNameRPC(string deviceName)
	{
		Utils.otherNetworkDeviceName = deviceName;
	}

	/// <summary>
	/// Lets the other peer start a scene load here: the loaded flag is cleared before loading, and
	/// OtherPlayerStartedLevelRPC sets it once the other side reports that its level started.
	/// </summary>
	[RPC]
	public void CS_LoadLevel(string aLevel)
	{
		LevelStatus.otherPlayerFinishedLoading = false;
		ShowLoadingScreen();
		Utils.LoadApplicationLevel(aLevel);
	}

	[RPC]
	public void OtherPlayerStartedLevelRPC()
	{
		LevelStatus.otherPlayerFinishedLoading = true;
	}

	/// <summary>
	/// Downloads the about-Wi-Fi text once at startup. On error the text last saved under
	/// PP_TextAboutWifi is shown, or the built-in default if none was saved; on success the text is
	/// shown and saved for next time.
	/// </summary>
	private IEnumerator GetInfoAboutWifiFromSiteAndConstantlyCheckForWifi()
	{
		WWW www = new WWW("http://www.studio.example/joining_info_android.txt");
		yield return www;
		if (www.error != null)
		{
			MonoBehaviour.print(www.error);
			textMeshAboutWifi.text = EPP.GetString("PP_TextAboutWifi", "You can join a game using\nan iPad, or a Mac, or even\na PC. \n\nThe server should be created\non an iPad/iPhone/iPod touch\nand be on the same Local Area\nNetwork.");
			yield break;
		}
		textMeshAboutWifi.text = www.text;
		EPP.SetString("PP_TextAboutWifi", www.text);
	}
}
