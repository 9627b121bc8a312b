/*
 * Drives the level-select screen and its sub-screens (weapon shop, save slots, loading screen) by
 * switching one menuState value together with the camera culling mask, and sends every click or
 * keypad selection through the UpdateTouch coroutine. Awake reads saved preferences through EPP
 * and builds the keypad navigation graph of ColliderNodes. It then starts the scene at once, or,
 * on a network client, first waits until the server has pushed its preferences by RPC. Badges are
 * drawn from stored per-level ranks; picking an open badge shows a bubble, and clicking that
 * bubble writes the starting-level preferences and loads the GamePlay scene. In a LAN game the
 * server announces itself, keeps a single client, mirrors preferences both ways through RPCs and
 * starts play only once that client has reported ready.
 */
using System.Collections;
using UnityEngine;

public class LevelSelectMenu : MonoBehaviour {
    #region Variable declaration section

    public LanBroadcastService lanBroadcastService;
    public Collider buttonShowInfoAboutServer;
    public GameObject emptySlotSurvival;
    public GameObject emptySlotCampaign;
    public GameObject[] emptySlots;
    public Camera mainCamera;
    public GameObject achievementPopup;
    public TextMesh networkGameInfo;
    public WeaponsShop weaponsShop_1P;
    public WeaponsShop weaponsShop_2P;
    public Texture2D GuiAtlas;
    /// <summary>
    /// Passed to Utils.ShowTip with a random index from 0 to 15 when the loading screen appears.
    /// </summary>
    public Transform[] tips;
    public TextMesh LoadingText;
    public TextMesh ScoreText;
    public TextMesh LevelNameText;
    public GameObject[] levelBadges;
    public GameObject[] levelBadgesA;
    public GameObject[] levelBadgesB;
    public GameObject[] levelBadgesC;
    public GameObject[] levelBadgesLock;
    public Collider buyBubbleGroup;
    public GameObject loadingScreen;
    public Collider[] levelBadgesClickColliders;
    public Collider[] levelBubbleClickRect;
    public Collider backButton;
    public Collider saveButton;
    public Collider shopButton;
    public Collider dummyBubbleDismissButton;
    public Texture loadingExcavatorTexture;
    public AudioClip soundClick;
    public AudioClip soundBack;
    public AudioClip soundSave;
    public AudioClip soundClickError;
    public AudioClip soundClickPop;
    public AudioClip soundMenuSwitchButton;
    public GameObject saveText;
    public TextMesh autosaveSlotStoryText;
    public TextMesh autosaveSlotSurvivalText;
    public TextMesh[] saveSlotText;
    public TextMesh autosaveSlotStoryHeaderText;
    public TextMesh autosaveSlotSurvivalHeaderText;
    public TextMesh[] saveSlotHeaderText;
    public Collider autosaveSlotStoryRectangle;
    public Collider autosaveSlotSurvivalRectangle;
    public Collider[] saveSlotRectangle;
    public Collider saveBackButton;
    public Collider[] saveGameOverwriteYesSlot;
    public Collider[] saveGameOverwriteNoSlot;
    public GameObject autosaveSlotStoryThumb;
    public GameObject autosaveSlotSurvivalThumb;
    public GameObject[] saveSlotThumb;
    public Transform saveGameMenuGroup;
    public Transform saveGameOverwriteBlack;
    public Transform[] saveGameOverwriteGroupSlot;
    public GUITexture mouseCursor;

    /// <summary>
    /// Forced to false in Awake whenever the game is not running inside the Unity editor.
    /// </summary>
    public bool debugMouseMode = true;
    public float healthSurvival = 1500;

    /// <summary>
    /// Node that holds keypad selection; on PlaystationPhone InputGUI.CheckForInputActivity moves
    /// it by ref, and each screen change resets it with ColliderNode.SetCurrentNodeColliderTo or a
    /// direct assignment.
    /// </summary>
    private ColliderNode currentColliderNode;
    /// <summary>
    /// Node handed to InputGUI as the target of the escape input: saveBackButtonNode on the save
    /// screen, a slot's No node during an overwrite prompt, dummyBubbleNode while a level bubble is
    /// open, and backButtonNode otherwise.
    /// </summary>
    private ColliderNode escapeColliderNode;
    private ColliderNode buttonShowInfoAboutServerNode;
    private ColliderNode[] levelBadgesClickCollidersNode;
    private ColliderNode[] levelBubbleClickRectNode;
    private ColliderNode backButtonNode;
    private ColliderNode saveButtonNode;
    private ColliderNode shopButtonNode;
    private ColliderNode saveBackButtonNode;
    private ColliderNode dummyBubbleNode;
    private ColliderNode[] saveSlotRectangleNode;
    private ColliderNode[] saveGameOverwriteYesSlotNode;
    private ColliderNode[] saveGameOverwriteNoSlotNode;

    /// <summary>
    /// Survival play time read from PPS_TimeLevel; passed to the save screen and put into the LAN
    /// announcement.
    /// </summary>
    private float timeSurvivalLevelInProgress;
    /// <summary>
    /// Filled by Utils.ShowSavedGames. Entries 1 to 4 mark slots that already hold a save, so
    /// clicking one asks for overwrite confirmation instead of saving at once. Entry 0 is not read
    /// here.
    /// </summary>
    private bool[] saveSlotActive = new bool[5];
    /// <summary>
    /// The back-button branch in UpdateTouch requires this flag, so BackButtonActiveDelay can block
    /// that button for a second.
    /// </summary>
    private bool backLevelSelectButtonActive = true;
    /// <summary>
    /// clickingBadges and clickingBubble are flipped together: while a bubble is open, badge hits
    /// are ignored and the next level-select hit reaches the bubble branch of UpdateTouch.
    /// </summary>
    private bool clickingBadges = true;
    /// <summary>
    /// Entries 1 to 4 are true while that slot's Yes/No overwrite prompt is open; UpdateTouch tests
    /// them before any other save-screen hit.
    /// </summary>
    private bool[] overwriteSlot = new bool[5];
    private bool splitScreenMode;
    /// <summary>
    /// On the server it is set by MakeClientReady and cleared when the client leaves; on the client
    /// it is set by pressing the Ready button. In LAN games it gates every level start and the
    /// loading screen.
    /// </summary>
    private bool clientIsReady;
    /// <summary>
    /// Set in Awake to the one- or two-player shop; stays unset in arcade mode, where the shop
    /// button is hidden.
    /// </summary>
    private WeaponsShop weaponsShop;
    /// <summary>
    /// ShowBuyBubble waits while this is true; any level-select input clears it.
    /// </summary>
    private bool buyBubbleShow = false;
    /// <summary>
    /// True when PP_Arcade is 0. It hides the shop and changes which weapon keys are copied for
    /// player two.
    /// </summary>
    private bool arcadeMode = false;
    private bool saveButtonActive = false;
    private bool shopButtonActive = false;
    private bool gameInProgress = false;
    /// <summary>
    /// One-based number of the level that can be resumed. LevelBubbleClicked resumes when the
    /// clicked zero-based index equals levelInProgress - 1. It holds 100 when nothing is in
    /// progress.
    /// </summary>
    private int levelInProgress = 1;
    /// <summary>
    /// Rank codes per level, indexed from zero: 1, 2 and 3 show the A, B and C badges, 4 shows an
    /// open badge that has not been ranked, and 5 shows a lock and refuses the click.
    /// ActivateLevelSelectMenu overwrites the entries from the PP_RankLevel keys.
    /// </summary>
    private int[] levelRank = { 4, 5, 5, 5, 5, 5, 5, 5, 5 };
    private float levelNameTextInitialScale = 1;
    /// <summary>
    /// The integer value is sent in the LAN announcement; only Arcade and Mercenary are picked
    /// here.
    /// </summary>
    private enum GameMode
    {
        Arcade = 1,
        Mercenary = 2,
        SurvivalClassic = 3,
        SurvivalWave = 4
    }
    /// <summary>
    /// Each value maps to one culling mask in SwitchCameraCullingMask.
    /// </summary>
    private enum MenuState
    {
        LevelSelect = 1, WeaponShop = 2, SaveGame = 3, LoadingScreen = 4
    }
    private MenuState menuState = MenuState.LevelSelect;
    private bool clickingBubble = false;
    private bool isWifiNetworkGame;
    /// <summary>
    /// Set on a LAN client in Awake and cleared by SendPrefsToClientWhenEnteringLevelSelectMenuRPC;
    /// WaitForServerPrefs polls it.
    /// </summary>
    private bool clientStillWaitingForPlayerPrefsFromServer;
    private int totalScore = 0;
    private int totalLevels = 0;
    /// <summary>
    /// Index of the badge whose bubble is open; the bubble branch of UpdateTouch and
    /// SetPlayerPrefsForStartingLevel both read it.
    /// </summary>
    private int currentClickedLevel = 0;
    /// <summary>
    /// Last collider reported by InputGUI. OnDisconnectedFromServer compares it with backButton to
    /// tell a back-button exit from any other disconnection.
    /// </summary>
    private Collider hitCollider;
    private float timeLevelInProgress;
    private Texture WeaponSlotTempTexture;
    private Touch touch;
    /// <summary>
    /// The open bubble's collider; a hit on it starts the level, and any other hit closes the
    /// bubble.
    /// </summary>
    private Collider currentBubbleRect;
    private string rankString;

    #endregion

    #region Achievements, Sound Dispatching And Level Loading

    //************************************************************************
    //   Achievements, Sound Dispatching And Level Loading Section Begins
    //*********************************************************************
    public void ShowAchievement(string achievementName)
    {
        // Runs the popup as a coroutine, so the caller is not held for the two seconds it stays
        // visible.
        StartCoroutine(ShowAchievementCR(achievementName));
    }

    /// <summary>
    /// Shows the popup with the given text and the pop sound for two seconds, then hides it. With
    /// no popup assigned it only yields once.
    /// </summary>
    private IEnumerator ShowAchievementCR(string achievementName)
    {
        if (achievementPopup)
        {
            achievementPopup.SetActiveRecursively(true);
            achievementPopup.transform.GetChild(0).GetComponent<TextMesh>().text = achievementName;
            if (soundClickPop)
            {
                Utils.PlaySoundClip(audio, soundClickPop);
            }
            yield return new WaitForSeconds(2f);
            achievementPopup.SetActiveRecursively(false);
        }
        yield return null;
    }

    /// <summary>
    /// Each state renders layer 0 plus one layer of its own, so only that screen's objects are
    /// drawn. For LevelSelect, 1 &lt;&lt; 14 | 1 &lt;&lt; 0 is 16384 + 1 = 16385.
    /// </summary>
    private void SwitchCameraCullingMask()
    {
        switch (menuState)
        {
            case MenuState.LevelSelect:
                mainCamera.cullingMask = 1 << 14 | 1 << 0;
                break;
            case MenuState.LoadingScreen:
                mainCamera.cullingMask = 1 << 25 | 1 << 0;
                break;
            case MenuState.SaveGame:
                mainCamera.cullingMask = 1 << 24 | 1 << 0;
                break;                
            case MenuState.WeaponShop:
                mainCamera.cullingMask = 1 << 26 | 1 << 0;
                break;
        }
    }

    /// <summary>
    /// Unity callback when this peer's server connection ends. Unless the last hit was the back
    /// button, whose branch already disconnects, it sets MainMenu.mustDisconnectFromServer before
    /// returning to the main menu. The stored peer name is cleared in both cases.
    /// </summary>
    private void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        if (Network.isServer)
            Debug.Log("Local server connection disconnected");
        else if (info == NetworkDisconnection.LostConnection)
            Debug.Log("Lost connection to the server");
        else
            Debug.Log("Successfully diconnected from the server");
        if (hitCollider != backButton)
        {
            MainMenu.mustDisconnectFromServer = true;
        }
        Utils.otherNetworkDeviceName = string.Empty;
        Utils.LoadApplicationLevel("MainMenu");
    }

    /// <summary>
    /// Server callback for a new client. Only one client is kept: when more than one connection
    /// exists, the newcomer is told by RPC to disconnect. For the first client the LAN announcement
    /// stops, the campaign save-slot preferences are pushed, and WaitForClientDetails updates the
    /// status once the client's device name arrives.
    /// </summary>
    private void OnPlayerConnected(NetworkPlayer player)
    {
        Debug.Log("Network.connections.Length = " + Network.connections.Length);
        if (Network.connections.Length > 1)
        {
            networkView.RPC("DisconnectFromServerRPC", player);
        }
        else
        {
            lanBroadcastService.StopBroadCasting();
            Utils.SendPrefsFromServerToClient(networkView, Utils.PrefsMode.CampaignSaveSlot);
            Utils.PlaySoundClip(audio, soundClickPop);
            StartCoroutine(WaitForClientDetails());
        }
    }

    /// <summary>
    /// Checks every frame until SendDeviceNameRPC has stored a non-empty peer name, then shows that
    /// name and hides the server-info button.
    /// </summary>
    private IEnumerator WaitForClientDetails()
    {
        while (Utils.otherNetworkDeviceName.Equals(string.Empty))
        {
            yield return null;
        }
        networkGameInfo.gameObject.active = true;
        networkGameInfo.text = Utils.otherNetworkDeviceName + " connected";
        buttonShowInfoAboutServer.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Run on the peers by a network level load. It marks the other player as not yet loaded, shows
    /// the loading screen and loads the named scene.
    /// </summary>
    [RPC]
    public void CS_LoadLevel(string aLevel)
    {
        LevelStatus.otherPlayerFinishedLoading = false;
        ShowLoadingScreen();
        Utils.LoadApplicationLevel(aLevel);
    }

    /// <summary>
    /// Records that the other player has finished loading.
    /// </summary>
    [RPC]
    public void OtherPlayerStartedLevelRPC()
    {
        LevelStatus.otherPlayerFinishedLoading = true;
    }

    [RPC]
    public void DisconnectFromServerRPC()
    {
        Debug.LogError("DisconnectFromServerRPC should not be called in Level Select Menu??? or should it??");
    }

    /// <summary>
    /// Server callback when a client leaves: its buffered RPCs and network objects are removed.
    /// When the connection count is 1, the status text, the ready flag and the server-info button
    /// are reset and the LAN announcement restarts. The level-name line and the stored peer name
    /// are reset in every case.
    /// </summary>
    private void OnPlayerDisconnected(NetworkPlayer player)
    {
        Network.RemoveRPCs(player);
        Network.DestroyPlayerObjects(player);
        Debug.Log("client left, remaining connections = " + Network.connections.Length);
        if (Network.connections.Length == 1)
        {
            networkGameInfo.text = "Client disconnected";
            clientIsReady = false;
            Utils.PlaySoundClip(audio, soundClickPop);
            if (Network.isServer)
            {
                buttonShowInfoAboutServer.gameObject.SetActiveRecursively(true);

            }
            StartBroadcastingServerInfo();
        }
        LevelNameText.text = "Waiting For Client";

        Utils.otherNetworkDeviceName = string.Empty;
    }

    #endregion
    #region Synchronization of PlayerPrefs For Multiplayer

    ////********************************************************************************************************
    //   Synchronization Of PlayerPrefs Section
    //*********************************************************************************************************

    [RPC]
    public void SendPrefsToClientCampaignRPC(int arcadeMode, int coOpModeInAutosave, int difficulty,
        int totalScore,
        int currentLevel, int characterServer,
        int weaponA_Client, int weaponB_Client, int weaponC_Client,
        int currentWeapon_Client, int totalMoneyEarned, int playerNotHit)
    {
        Debug.LogError("SendPrefsToClientCampaignRPC should not be called in Level Select Menu");
    }

    /// <summary>
    /// Client side: stores one level rank from the server under PP_RankLevel plus the number (level
    /// 3 goes to PP_RankLevel3), so ActivateLevelSelectMenu draws the server's badges.
    /// </summary>
    [RPC]
    private void SendPrefsToClientLevelRankRPC(int levelNumber, int levelRank)
    {
        EPP.SetInt("PP_RankLevel" + levelNumber, levelRank);
    }

    [RPC]
    private void SendPrefsToClientWhenEnteringLevelSelectMenuRPC(int mercenaryMode, int totalScore, int currentLevel, int weaponA_Server,
                                                                    int weaponB_Server, int weaponC_Server, int allPowerUpsFound)
    {
        // In mercenary mode (mercenaryMode not 0) the client keeps its own total score and
        // weapons. The current level and the power-up flag are always taken from the server.
        if (mercenaryMode == 0)
        {
            EPP.SetInt("PP_TotalScore", totalScore);
            EPP.SetInt("PP_WeaponA", weaponA_Server);
            EPP.SetInt("PP_WeaponB", weaponB_Server);
            EPP.SetInt("PP_WeaponC", weaponC_Server);            
        }        
        EPP.SetInt("PP_CurrentLevel", currentLevel);
        EPP.SetInt("PPA_AllPowerUpsFound", allPowerUpsFound);        
        // Clearing this flag lets WaitForServerPrefs go on with ContinueAwaking and StartScene on
        // the client.
        clientStillWaitingForPlayerPrefsFromServer = false;
    }

    [RPC]
    private void SendPrefsToClientPurchasedWeaponsCampaignRPC(int weaponNumber, int weaponIsPurchased)
    {
        // Client side: stores whether the server's weapon of that number is purchased.
        EPP.SetInt("PPW_Weapon" + weaponNumber, weaponIsPurchased);
    }

    [RPC]
    private void SendPrefsToServerPurchasedWeaponsCampaignRPC(int weaponNumber, int weaponIsPurchased)
    {
        // Server side: the client's purchases go under their own key. The number is appended
        // directly, so weapon 5 becomes PPW_Weapon_P25.
        EPP.SetInt("PPW_Weapon_P2" + weaponNumber, weaponIsPurchased);
    }

    [RPC]
    public void SendPrefsToClientCampaignInLevelRPC(int currentLevel, int score, int keepScore,
                                int gameInProgress, int currentRespawn, 
                                int damageDone, int extraSpawnedEnemies,
                                int scoreMultiplier, float timeLevel, int powerUpsFound)
    {
        
        // Client copy of the server's in-level progress. A PP_TimeLevel above zero is what
        // ContinueAwaking later reads as a level that can be resumed.
        EPP.SetInt("PP_CurrentLevel", currentLevel);
        EPP.SetInt("PP_Score", score);
        EPP.SetInt("PP_KeepScore", keepScore);
        EPP.SetInt("PP_GameInProgress", gameInProgress);
        EPP.SetInt("PP_CurrentRespawn", currentRespawn);        
        EPP.SetInt("PP_DamageDone", damageDone);
        EPP.SetInt("PP_ExtraSpawnedEnemies", extraSpawnedEnemies);
        EPP.SetInt("PP_ScoreMultiplierNew", scoreMultiplier);        
        EPP.SetFloat("PP_TimeLevel", timeLevel);        
        EPP.SetInt("PP_PowerUpsNumberPicked", powerUpsFound);        
    }
    [RPC]
    public void SendPrefsToClientTempStatsRPC(int temp_weaponA, int temp_weaponB, int temp_weaponC, int temp_currentWeapon, int temp_totalScore)
    {

        // Client copy of the loadout and score the level starts from; these are the same PPT_ keys
        // that SetPlayerPrefsForStartingLevel writes for a new level.
        EPP.SetInt("PPT_WeaponA", temp_weaponA);
        EPP.SetInt("PPT_WeaponB", temp_weaponB);
        EPP.SetInt("PPT_WeaponC", temp_weaponC);
        EPP.SetInt("PPT_CurrentWeapon", temp_currentWeapon);
        EPP.SetInt("PPT_TotalScore", temp_totalScore);
    }
    [RPC]
    public void SendPrefsToServerCharacterCampaignRPC(int character)
    {
        // Server stores the client's character as player two.
        EPP.SetInt("PP_Character_P2", character);

    }

    [RPC]
    public void SendPrefsToServerWeaponsCampaignRPC(int weaponA, int weaponB, int weaponC, int currentWeapon, int totalScore)
    {
        // In arcade mode the sent weapons and score are ignored, and player two gets the server's
        // own PP_Weapon keys (A defaults to 1, B and C to 0). The current weapon is taken from the
        // client in both modes.
        if (arcadeMode)
        {
            EPP.SetInt("PP_WeaponA_P2", EPP.GetInt("PP_WeaponA", 1));
            EPP.SetInt("PP_WeaponB_P2", EPP.GetInt("PP_WeaponB", 0));
            EPP.SetInt("PP_WeaponC_P2", EPP.GetInt("PP_WeaponC", 0));
        }
        else
        {
            EPP.SetInt("PP_TotalScore_P2", totalScore);
            EPP.SetInt("PP_WeaponA_P2", weaponA);
            EPP.SetInt("PP_WeaponB_P2", weaponB);
            EPP.SetInt("PP_WeaponC_P2", weaponC);
        }
        EPP.SetInt("PP_CurrentWeapon_P2", currentWeapon);

    }
    [RPC]
    public void ClientEnteredLevelSelectMenuRPC()
    {
        // Server reaction to a client entering this menu: a sound, a status refresh, and a push of
        // the preferences that SendPrefsToClientWhenEnteringLevelSelectMenuRPC applies on the
        // client.
        Utils.PlaySoundClip(audio, soundClickPop);
        UpdateClientConnectedStatus();
        Utils.SendPrefsFromServerToClient(networkView, Utils.PrefsMode.CampaignEnteringLevelSelectMenu);
    }

    [RPC]
    public void ClientIsReadyRPC()
    {
        // Ignored once the client is ready. Otherwise MakeClientReady is stopped and restarted by
        // name, so a repeat call within half a second restarts the delay instead of running it
        // twice.
        if (!clientIsReady)
        {
            StopCoroutine("MakeClientReady");
            StartCoroutine("MakeClientReady");
        }
    }

    private IEnumerator MakeClientReady()
    {
        // After 0.5 s the client counts as ready; the save sound plays and the status line is
        // refreshed.
        yield return new WaitForSeconds(0.5f);
        clientIsReady = true;
        Utils.PlaySoundClip(audio, soundSave);
        UpdateClientConnectedStatus();
    }

    private IEnumerator WaitForServerPrefs()
    {
        // Client-only start: waits one frame at a time until the server's entry preferences have
        // been applied, so ContinueAwaking reads the server's values and not stale local ones.
        while (clientStillWaitingForPlayerPrefsFromServer)
        {
            yield return null;
        }
        ContinueAwaking();
        StartScene();
    }


    private void ContinueAwaking()
    {
        // Second half of start-up, run once the preferences are final. A saved game with
        // PP_GameInProgress 1, or being a LAN client, enables the save button. Otherwise the save
        // button and the buy bubble are hidden and the badges are reset for a new game.
        gameInProgress = (EPP.GetInt("PP_GameInProgress", 0) == 1);
        if (gameInProgress || (isWifiNetworkGame && Network.isClient))
        {
            saveButtonActive = true;
            timeLevelInProgress = EPP.GetFloat("PP_TimeLevel", 0);
            // A stored level time above zero means a level can be resumed: PP_CurrentLevel 3 gives
            // levelInProgress 3, resumed from badge index 2. Otherwise 100 is used, so the resume
            // test would need index 99, beyond the nine levelRank entries every clicked badge is
            // checked against.
            if (timeLevelInProgress > 0)
                levelInProgress = EPP.GetInt("PP_CurrentLevel", 1);
            else
                levelInProgress = 100;
            if (isWifiNetworkGame && Network.isClient)
            {
                // The LAN client sends its current weapons to the server, which stores them as
                // player two.
                Utils.SendPrefsFromClientToServer(networkView, Utils.PrefsMode.WeaponsUpdateCampaign);
            }
        }
        else
        {
            // The save button stays only for a non-arcade LAN client, which uses it as its Ready
            // button.
            if (!(isWifiNetworkGame && Network.isClient) || arcadeMode)
                saveButton.gameObject.SetActiveRecursively(false);
            buyBubbleGroup.gameObject.SetActiveRecursively(false);
            SetLevelBadgesForNewGame();
        }
        // The total score is shown only in arcade mode, and only when it is above zero.
        totalScore = EPP.GetInt("PP_TotalScore", 0);
        if (totalScore > 0)
        {
            if (arcadeMode)
            {
                ScoreText.gameObject.active = true;
                ScoreText.text = "score: " + totalScore.ToString("00000");
            }
        }
        else
        {
            ScoreText.gameObject.active = false;
        }
    }
    #endregion
    #region Awake And Start

    //**************************************************************
    // Awake And Start Function Section
    //***********************************************************

    private void Awake()
    {
        // Navigation nodes are built first, because later start-up steps such as
        // ActivateLevelSelectMenu move the selection onto them.
        InitButtonKeysNavigation();
        timeSurvivalLevelInProgress = EPP.GetFloat("PPS_TimeLevel", 0);
        Network.SetSendingEnabled(0, true);
        buttonShowInfoAboutServer.gameObject.SetActiveRecursively(false);
        // True when PP_Arcade is 0; StartBroadcastingServerInfo announces the same case as
        // GameMode.Arcade.
        arcadeMode = EPP.GetInt("PP_Arcade", 0) == 0;
        Utils.SetScreenOrientation(false);
        Utils.SocialNetworkRefreshAchievements();
        if (!Application.isEditor)
        {
            debugMouseMode = false;
        }
        // The level-name text's starting x scale is the base size for its pulse in
        // UpdateClientConnectedStatus.
        levelNameTextInitialScale = LevelNameText.transform.localScale.x;        
        splitScreenMode =  EPP.GetInt("PP_Split_Screen", 0) == 1;
        // Arcade mode has no shop. Otherwise PP_Split_Screen picks the one- or two-player shop. In
        // split screen both players' head icons are also copied into the GUI atlas, and Apply
        // uploads the changed pixels.
        if (arcadeMode)
        {

            shopButton.gameObject.active = false;
            shopButtonActive = false;
        }
        else
        {
            if(EPP.GetInt("PP_Split_Screen", 0) == 0)
                weaponsShop = weaponsShop_1P;
            else
            {
                weaponsShop = weaponsShop_2P;
                InitPlayerIcons(EPP.GetInt("PP_Character", 0), 1);
                InitPlayerIcons(EPP.GetInt("PP_Character_P2", 1), 2);
                GuiAtlas.Apply();
            }
            weaponsShop.SetWeaponStats();
            shopButton.gameObject.active = true;
            StartCoroutine(ShowBuyBubble());
            shopButtonActive = true;
            ScoreText.gameObject.active = false;
        }
        ScoreText.gameObject.active = false;
        // Every badge group starts hidden; ActivateLevelSelectMenu shows the ones that apply.
        totalLevels = levelBadges.Length;
        for (int i = 0; i < totalLevels; i++)
        {
            levelBadges[i].transform.parent.gameObject.SetActiveRecursively(false);
        }
        // A LAN client announces itself and waits for the server's preferences before
        // ContinueAwaking and StartScene. A server with no connection yet starts its announcement.
        // A local game starts at once.
        isWifiNetworkGame = Utils.IsNetworkGame;
        if (isWifiNetworkGame)
        {
            if (Network.isClient)
            {
                networkGameInfo.gameObject.active = true;
                networkGameInfo.text = "Server: " + Utils.otherNetworkDeviceName;
                networkView.RPC("ClientEnteredLevelSelectMenuRPC", RPCMode.Server);
                // A non-arcade client shows the save button as a Not Ready toggle; an arcade
                // client reports ready straight away.
                if (!arcadeMode)
                {
                    saveButton.gameObject.SetActiveRecursively(true);
                    ((TextMesh)saveButton.transform.GetChild(0).gameObject.GetComponent(typeof(TextMesh))).text = "Not\nReady";
                }
                else
                {
                    networkView.RPC("ClientIsReadyRPC", RPCMode.Server);
                }
                clientStillWaitingForPlayerPrefsFromServer = true;
                StartCoroutine(WaitForServerPrefs());
            }
            else if (Network.isServer)
            {
                if (Network.connections.Length < 1)
                {
                    StartBroadcastingServerInfo();
                    buttonShowInfoAboutServer.gameObject.SetActiveRecursively(true);
                }
                networkGameInfo.gameObject.active = false;
                ContinueAwaking();
                StartScene();
            }
        }
        else
        {
            networkGameInfo.gameObject.active = false;
            ContinueAwaking();
            StartScene();
            buttonShowInfoAboutServer.gameObject.SetActiveRecursively(false);
        }

    }

    /// <summary>
    /// Builds the graph that keypad input walks on PlaystationPhone. The shared node list is
    /// cleared, each button and badge gets a ColliderNode, and neighbours are linked by hand,
    /// mostly in matching pairs so that moving one way and back returns to the start. Badge nodes
    /// scale their parent on selection and reset it on deselection; a bubble node dismisses its
    /// level on deselection.
    /// </summary>
    private void InitButtonKeysNavigation()
    {
        ColliderNode.ClearColliderNodesList();
        buttonShowInfoAboutServerNode = new ColliderNode(buttonShowInfoAboutServer);
        levelBadgesClickCollidersNode = new ColliderNode[levelBadgesClickColliders.Length];
        levelBubbleClickRectNode = new ColliderNode[levelBubbleClickRect.Length];
        backButtonNode = new ColliderNode(backButton);
        saveButtonNode = new ColliderNode(saveButton);
        shopButtonNode = new ColliderNode(shopButton);
        dummyBubbleNode = new ColliderNode(dummyBubbleDismissButton);
        saveBackButtonNode = new ColliderNode(saveBackButton);
        saveSlotRectangleNode = new ColliderNode[saveSlotRectangle.Length];
        saveGameOverwriteYesSlotNode = new ColliderNode[saveGameOverwriteYesSlot.Length];
        saveGameOverwriteNoSlotNode = new ColliderNode[saveGameOverwriteNoSlot.Length];
        // Save-slot node arrays are used from index 1 to 4. Index 0 gets no node, and the links
        // below touch only 1 to 4.
        for (int i = 1; i < saveSlotRectangle.Length; i++)
        {
            saveSlotRectangleNode[i] = new ColliderNode(saveSlotRectangle[i]);
            saveGameOverwriteNoSlotNode[i] = new ColliderNode(saveGameOverwriteNoSlot[i]);
            saveGameOverwriteYesSlotNode[i] = new ColliderNode(saveGameOverwriteYesSlot[i]);
        }
        for (int i = 0; i < levelBadgesClickCollidersNode.Length; i++)
        {
            levelBadgesClickCollidersNode[i] = new ColliderNode(levelBadgesClickColliders[i]);
            levelBubbleClickRectNode[i] = new ColliderNode(levelBubbleClickRect[i]);
            levelBadgesClickCollidersNode[i].SetDelegateWhenSelectionOccurs(levelBadgesClickCollidersNode[i].GrowParentScale);
            levelBadgesClickCollidersNode[i].SetDelegateWhenDeselectionOccurs(levelBadgesClickCollidersNode[i].ResetParentScale);
            levelBubbleClickRectNode[i].SetDelegateWhenSelectionOccurs(levelBubbleClickRectNode[i].DoNothing);
            levelBubbleClickRectNode[i].SetDelegateWhenDeselectionOccurs(HideColliderBubble);
        }        
        // Selection starts on the first badge.
        currentColliderNode = levelBadgesClickCollidersNode[0];
        saveBackButtonNode.SetNeighbours(null, saveSlotRectangleNode[1], null, saveSlotRectangleNode[2]);
        saveGameOverwriteNoSlotNode[1].SetNeighbours(null, null, saveGameOverwriteYesSlotNode[1], null);
        saveGameOverwriteNoSlotNode[2].SetNeighbours(null, null, saveGameOverwriteYesSlotNode[2], null);
        saveGameOverwriteNoSlotNode[3].SetNeighbours(null, null, saveGameOverwriteYesSlotNode[3], null);
        saveGameOverwriteNoSlotNode[4].SetNeighbours(null, null, saveGameOverwriteYesSlotNode[4], null);
        saveGameOverwriteYesSlotNode[1].SetNeighbours(null, null, null, saveGameOverwriteNoSlotNode[1]);
        saveGameOverwriteYesSlotNode[2].SetNeighbours(null, null, null, saveGameOverwriteNoSlotNode[2]);
        saveGameOverwriteYesSlotNode[3].SetNeighbours(null, null, null, saveGameOverwriteNoSlotNode[3]);
        saveGameOverwriteYesSlotNode[4].SetNeighbours(null, null, null, saveGameOverwriteNoSlotNode[4]);
        saveSlotRectangleNode[1].SetNeighbours(saveBackButtonNode, saveSlotRectangleNode[3], null, saveSlotRectangleNode[2]);
        saveSlotRectangleNode[2].SetNeighbours(saveBackButtonNode, saveSlotRectangleNode[4], saveSlotRectangleNode[1], null);
        saveSlotRectangleNode[3].SetNeighbours(saveSlotRectangleNode[1], null, null, saveSlotRectangleNode[4]);
        saveSlotRectangleNode[4].SetNeighbours(saveSlotRectangleNode[2], null, saveSlotRectangleNode[3], null);
        saveSlotRectangleNode[1].SetDelegateWhenSelectionOccurs(saveSlotRectangleNode[1].GrowScaleByLittle);
        saveSlotRectangleNode[2].SetDelegateWhenSelectionOccurs(saveSlotRectangleNode[2].GrowScaleByLittle);
        saveSlotRectangleNode[3].SetDelegateWhenSelectionOccurs(saveSlotRectangleNode[3].GrowScaleByLittle);
        saveSlotRectangleNode[4].SetDelegateWhenSelectionOccurs(saveSlotRectangleNode[4].GrowScaleByLittle);
        backButtonNode.SetNeighbours(null, levelBadgesClickCollidersNode[3], null, buttonShowInfoAboutServerNode);
        saveButtonNode.SetNeighbours(null, levelBadgesClickCollidersNode[5], buttonShowInfoAboutServerNode, null);
        levelBadgesClickCollidersNode[0].SetNeighbours(levelBadgesClickCollidersNode[2], null, null, levelBadgesClickCollidersNode[1]);
        levelBadgesClickCollidersNode[1].SetNeighbours(levelBadgesClickCollidersNode[7], null, levelBadgesClickCollidersNode[0], levelBadgesClickCollidersNode[6]);
        levelBadgesClickCollidersNode[2].SetNeighbours(levelBadgesClickCollidersNode[3], levelBadgesClickCollidersNode[0], null, levelBadgesClickCollidersNode[7]);
        levelBadgesClickCollidersNode[3].SetNeighbours(backButtonNode, levelBadgesClickCollidersNode[2], null, levelBadgesClickCollidersNode[4]);
        levelBadgesClickCollidersNode[4].SetNeighbours(buttonShowInfoAboutServerNode, levelBadgesClickCollidersNode[7], levelBadgesClickCollidersNode[3], levelBadgesClickCollidersNode[5]);
        levelBadgesClickCollidersNode[5].SetNeighbours(saveButtonNode, levelBadgesClickCollidersNode[6], levelBadgesClickCollidersNode[4], null);
        levelBadgesClickCollidersNode[6].SetNeighbours(levelBadgesClickCollidersNode[5], shopButtonNode, levelBadgesClickCollidersNode[1], shopButtonNode);
        levelBadgesClickCollidersNode[7].SetNeighbours(levelBadgesClickCollidersNode[4], levelBadgesClickCollidersNode[1], levelBadgesClickCollidersNode[2], levelBadgesClickCollidersNode[6]);
        shopButtonNode.SetNeighbours(levelBadgesClickCollidersNode[5], null, levelBadgesClickCollidersNode[6], levelBadgesClickCollidersNode[5]);
        buttonShowInfoAboutServerNode.SetNeighbours(null, levelBadgesClickCollidersNode[4], backButtonNode, saveButtonNode);
        for (int i = 0; i < levelBadgesClickCollidersNode.Length; i++)
        {
            // Each bubble node is linked to the badge node with the same index.
            levelBubbleClickRectNode[i].SetNeighbours(levelBadgesClickCollidersNode[i]);
        }
        // Escape starts on the back button.
        escapeColliderNode = backButtonNode;
    }
    /// <summary>
    /// Checks every frame; when Wi-Fi is unavailable it sets a forced disconnect and returns to the
    /// main menu.
    /// </summary>
    private IEnumerator ConstantlyCheckForWifi()
    {
        while (true)
        {
            if (!Utils.IsWifiAvailable)
            {
                MainMenu.mustDisconnectFromServer = true;
                Utils.LoadApplicationLevel("MainMenu");
            }
            yield return null;
        }
    }

    private void StartScene()
    {
        // Shows the badges, starts the input loop and reads the sound-effects setting, which
        // defaults to on.
        ActivateLevelSelectMenu();
        StartCoroutine(UpdateTouch());
        Utils.sfxOn = (EPP.GetInt("PP_SfxOn", 1) == 1);
    }

    private void SetLevelBadgesForNewGame()
    {
        // Sets levelInProgress to 100, levelRank[0] to open (4), and the entries from index 2 up
        // to totalLevels to locked (5).
        levelInProgress = 100;
        levelRank[0] = 4;
        for (int i = 2; i <= totalLevels; i++)
        {
            levelRank[i] = 5;
        }
    }

    /// <summary>
    /// Loads the head texture for character 0, 1 or 2 (any other value falls back to the first).
    /// Its pixels go into a 64 by 64 block of the GUI atlas at x 192, at y 0 for player one and y
    /// 64 for player two. The caller applies the atlas afterwards.
    /// </summary>
    private void InitPlayerIcons(int currentCharacter, int playerNumber)
    {
        Texture2D tex;
        switch (currentCharacter)
        {
            case 0:
                tex = (Texture2D)Resources.Load("Head_Bob", typeof(Texture2D));
                break;
            case 1:
                tex = (Texture2D)Resources.Load("Head_JohnGore", typeof(Texture2D));
                break;
            case 2:
                tex = (Texture2D)Resources.Load("Head_Scotish", typeof(Texture2D));
                break;
            default:
                tex = (Texture2D)Resources.Load("Head_Bob", typeof(Texture2D));
                break;
        }
        if (tex)
        {
            Color[] colors = tex.GetPixels();
            switch (playerNumber)
            {
                case 1:
                    GuiAtlas.SetPixels(192, 0, 64, 64, colors);
                    break;
                case 2:
                    GuiAtlas.SetPixels(192, 64, 64, 64, colors);
                    break;
            }
        }
    }

    private void UpdateClientConnectedStatus()
    {
        // Sets the level-name line to the LAN state. On the server it shows ready or not ready
        // when the connection count is 1, and Waiting For Client otherwise; on the client it
        // always shows Server Picks The Level. The text then pulses, growing by 10% over 0.2 s and
        // shrinking back over 0.4 s.
        if (Network.isServer)
        {
            if (Network.connections.Length == 1)
            {
                if (clientIsReady)
                {
                    LevelNameText.text = "Client Ready";
                }
                else
                {
                    LevelNameText.text = "Client Not Ready";
                }
            }
            else
            {
                LevelNameText.text = "Waiting For Client";
            }
        }
        else
        {
            LevelNameText.text = "Server Picks The Level";
        }
        StartCoroutine(ShowGrowingTextAnimation(LevelNameText, levelNameTextInitialScale, levelNameTextInitialScale * 1.1f, 0.2f, 0.4f, false));
    }

    #endregion

    #region Menu Activation And Loading Results From Game Play Menus 

    //********************************************************************
    //   Menu Activation And Loading Results From Game Play Menus Section
    //******************************************************************

    private void ActivateLevelSelectMenu()
    {
        // Rebuilds the level-select view from stored data. Each badge group is hidden, then the
        // one child that matches its PP_RankLevel value (default 5, locked) is shown, and rank 1
        // also counts as completed. The loop skips the last badge index; SetupFootballLevel then
        // sets up index 7.
        backButton.gameObject.SetActiveRecursively(true);
        levelBadges[0].transform.parent.parent.gameObject.SetActiveRecursively(true);
        if (isWifiNetworkGame && Network.isServer)
        {
            UpdateClientConnectedStatus();
        }
        else
        {
            LevelNameText.gameObject.active = false;
        }
        int aLevelRank;
        int nbCompleted = 0;
        if (arcadeMode)
        {
            shopButton.gameObject.SetActiveRecursively(false);
            buyBubbleGroup.transform.parent.gameObject.SetActiveRecursively(false);
        }
        else
        {
            ScoreText.gameObject.active = false;
        }
        for (int i = 0; i < totalLevels - 1; i++)
        {
            levelBadges[i].transform.parent.gameObject.SetActiveRecursively(false);
            levelBadgesClickColliders[i].gameObject.active = true;
            // Keys are one-based: badge index 0 reads PP_RankLevel1.
            rankString = "PP_RankLevel" + (i + 1);
            aLevelRank = EPP.GetInt(rankString, 5);
            levelRank[i] = aLevelRank;
            if (aLevelRank == 1)
            {
                levelBadgesA[i].active = true;
                nbCompleted++;
            }
            else if (aLevelRank == 2)
            {
                levelBadgesB[i].active = true;
            }
            else if (aLevelRank == 3)
            {
                levelBadgesC[i].active = true;
            }
            else if (aLevelRank == 4)
            {
                levelBadges[i].active = true;
                // On PlaystationPhone the selection moves to each rank-4 badge in turn, so it ends
                // on the last one in index order.
                if (Utils.PlaystationPhone)
                {
                    ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, levelBadgesClickCollidersNode[i]);
                }
            }
            else if (aLevelRank == 5)
            {
                levelBadgesLock[i].active = true;
            }

        }
        SetupFootballLevel();
        // The achievement is posted when exactly seven levels hold rank 1.
        if (nbCompleted == 7)
        {
            Utils.PostAchievement(Utils.Achievement.Geek);
        }

        // With no game in progress the save button is hidden. A LAN client then gets it back as
        // its Ready button, except in arcade mode.
        if (gameInProgress)
        {
            saveButtonActive = true;
        }
        else
        {
            saveButton.gameObject.SetActiveRecursively(false);
        }
        if (isWifiNetworkGame && Network.isClient)
        {
            if (arcadeMode)
                saveButton.gameObject.SetActiveRecursively(false);
            else
                saveButton.gameObject.SetActiveRecursively(true);
        }
    }

    private void SetupFootballLevel()
    {
        // The football badge at index 7 is offered only in single-device, non-LAN play. With
        // PP_Character 1 it is locked; otherwise it opens once PP_FootballLevelUnlocked is 1. In
        // any other case its group stays hidden.
        levelBadges[7].transform.parent.gameObject.SetActiveRecursively(false);
        if (!splitScreenMode && !isWifiNetworkGame)
        {
            if (EPP.GetInt("PP_Character", 0) == 1)
            {
                levelRank[7] = 5;
                levelBadgesLock[7].active = true;
                levelBadgesClickColliders[7].gameObject.active = true;
            }
            else if (EPP.GetInt("PP_FootballLevelUnlocked", 0) == 1)
            {
                levelRank[7] = 4;
                levelBadges[7].active = true;
                levelBadgesClickColliders[7].gameObject.active = true;
            }
        }
    }

    /// <summary>
    /// Pulses a text mesh from minScale up to maxScale over timeGrow, then back to minScale over
    /// timeShrink, one step per frame. With useAlpha the text fades from half to full opacity while
    /// growing. It then holds full opacity for the first half of the shrink, fades out in the
    /// second half and is hidden.
    /// </summary>
    private IEnumerator ShowGrowingTextAnimation(TextMesh textMesh, float minScale, float maxScale, float timeGrow, float timeShrink, bool useAlpha)
    {
        textMesh.gameObject.active = true;
        textMesh.transform.localScale = Vector3.one * minScale;
        if (useAlpha)
        {
            textMesh.renderer.material.color = new Color(1, 1, 1, 0);
        }
        float timer = timeGrow;
        float alphaValue;
        float newScale;
        while (timer > 0)
        {
            if (useAlpha)
            {
                alphaValue = Mathf.Lerp(1, 0, (timer / timeGrow) / 2);
                textMesh.renderer.material.color = new Color(1, 1, 1, alphaValue);
            }
            // Lerp's t falls from 1 to 0, so the scale moves from minScale to maxScale. For
            // example, with minScale 1, maxScale 1.1 and timeGrow 0.2, halfway through (timer 0.1)
            // the scale is 1.05.
            newScale = Mathf.Lerp(maxScale, minScale, timer / timeGrow);
            textMesh.transform.localScale = new Vector3(newScale, newScale, 1);
            timer -= Time.deltaTime;
            yield return null;
        }
        timer = timeShrink;
        while (timer > 0)
        {
            if (useAlpha)
            {
                // t starts at 2 and Mathf.Lerp clamps it to 1, so alpha stays 1 until the timer
                // drops below half of timeShrink.
                alphaValue = Mathf.Lerp(0, 1, (timer * 2f) / timeShrink);
                textMesh.renderer.material.color = new Color(1, 1, 1, alphaValue);
            }
            // Here t also falls from 1 to 0, so the scale returns from maxScale to minScale.
            newScale = Mathf.Lerp(minScale, maxScale, timer / timeShrink);
            textMesh.transform.localScale = new Vector3(newScale, newScale, 1);
            timer -= Time.deltaTime;
            yield return null;
        }
        if (useAlpha)
        {
            textMesh.gameObject.active = false;
        }
    }

    public void HideWeaponsShop(bool forcedExit)
    {
        // Leaves the shop. In a LAN game, unless forcedExit is set, the server refreshes its
        // status line. The client sends its loadout and the purchase state of weapons 2 to 24 (23
        // RPCs), which the server stores under its PPW_Weapon_P2 keys.
        if (isWifiNetworkGame && !forcedExit)
        {
            if (Network.isServer)
            {
                UpdateClientConnectedStatus();
            }
            else
            {
                Utils.SendPrefsFromClientToServer(networkView, Utils.PrefsMode.WeaponsUpdateCampaign);
                for(int i = 2; i < 25; i++)
                {
                    networkView.RPC("SendPrefsToServerPurchasedWeaponsCampaignRPC", RPCMode.Others, i, EPP.GetInt("PPW_Weapon" + i, 0));
                }
            }
            networkGameInfo.gameObject.active = true;
        }
        Utils.PlaySoundClip(audio, soundBack);
        weaponsShop.gameObject.SetActiveRecursively(false);
        menuState = MenuState.LevelSelect;
        SwitchCameraCullingMask();
        ActivateLevelSelectMenu();
        // Once the view is rebuilt, the back button ignores hits for one second.
        StartCoroutine(BackButtonActiveDelay());
    }

    private void ShowSaveMenu()
    {
        // Opens the save screen: keypad selection goes to slot 1 and escape to the save back
        // button. Utils.ShowSavedGames fills the slot texts and thumbnails, and writes
        // saveSlotActive by ref.
        if (Utils.PlaystationPhone)
        {
            ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, saveSlotRectangleNode[1]);
        }
        escapeColliderNode = saveBackButtonNode;
        Utils.ShowSavedGames(saveGameMenuGroup, emptySlotCampaign, timeLevelInProgress,
            autosaveSlotStoryHeaderText, autosaveSlotStoryText, autosaveSlotStoryThumb,
            emptySlotSurvival, autosaveSlotSurvivalHeaderText, autosaveSlotSurvivalText, timeSurvivalLevelInProgress, autosaveSlotSurvivalThumb,
            ref saveSlotActive, saveSlotHeaderText, saveSlotText, saveSlotThumb, emptySlots,
            saveGameOverwriteGroupSlot, saveGameOverwriteBlack);
    }

    private void LoadLevelGameplay()
    {
        // In a LAN game only the server starts the load, through Utils.NetworkLoadLevel, and only
        // when the client is ready. A ready client does nothing here, and a non-ready state gives
        // the error sound and a status refresh. A local game shows the loading screen and loads
        // GamePlay directly.
        if (isWifiNetworkGame)
        {
            if (clientIsReady)
            {
                if (Network.isServer)
                {
                    Utils.NetworkLoadLevel(networkView, "GamePlay");
                }

            }
            else
            {
                Utils.PlaySoundClip(audio, soundClickError);
                UpdateClientConnectedStatus();
            }
        }
        else
        {
            ShowLoadingScreen();
            Utils.LoadApplicationLevel("GamePlay");
        }
    }
    #endregion
    #region Buying and Contributions bubble

    private IEnumerator ShowBuyBubble()
    {
        // Shows the buy bubble for at least one second, then waits until level-select input clears
        // buyBubbleShow. It then plays the disappear animation and hides the bubble 0.5 s later.
        buyBubbleGroup.gameObject.SetActiveRecursively(true);
        buyBubbleShow = true;
        yield return new WaitForSeconds(1f);
        while (buyBubbleShow)
        {
            yield return null;
        }
        buyBubbleGroup.animation.Play("disappear");
        yield return new WaitForSeconds(0.5f);
        buyBubbleGroup.gameObject.SetActiveRecursively(false);
    }

    private IEnumerator DeactivateBuyBubble()
    {
        // Runs the same disappear-and-hide sequence at once, but only while the bubble is active.
        if (buyBubbleGroup.gameObject.active)
        {
            buyBubbleGroup.animation.Play("disappear");
            yield return new WaitForSeconds(0.5f);
            buyBubbleGroup.gameObject.SetActiveRecursively(false);
        }
    }
    #endregion
    #region Saving and overwritting

    ////********************************************************************************************************
    //   Slot Save and "Are you sure you want to overwrite this slot" functions section
    //*********************************************************************************************************
    private IEnumerator SaveGamePrefs(int slot)
    {
        // Writes the save, then redraws the save screen so the slot shows its new contents for 0.3
        // s before returning to level select.
        Utils.PlaySoundClip(audio, soundSave);
        SaveManager.SaveOnSlot(slot, isWifiNetworkGame, arcadeMode, splitScreenMode);
        ShowSaveMenu();
        yield return new WaitForSeconds(0.3f);
        saveGameMenuGroup.gameObject.SetActiveRecursively(false);
        menuState = MenuState.LevelSelect;
        SwitchCameraCullingMask();
        if (Utils.PlaystationPhone)
        {
            ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, levelBadgesClickCollidersNode[0]);
        }
        // Escape goes back to the bubble's dismiss node if a bubble is still open; afterwards all
        // four overwrite prompts are closed.
        escapeColliderNode = clickingBubble ? dummyBubbleNode : backButtonNode;
        saveGameOverwriteGroupSlot[1].gameObject.SetActiveRecursively(false);
        saveGameOverwriteGroupSlot[2].gameObject.SetActiveRecursively(false);
        saveGameOverwriteGroupSlot[3].gameObject.SetActiveRecursively(false);
        saveGameOverwriteGroupSlot[4].gameObject.SetActiveRecursively(false);
    }

    #endregion

    #region Level Debriefing Bubble

    //**********************
    //Level Debriefing Bubble Functions Section
    //********************************

    private void HideColliderBubble(Collider aCollider)
    {
        // Deselection handler for bubble nodes: a bubble's grandparent is the same transform as
        // its badge's parent, which tells which level to dismiss.
        for (int i = 0; i < totalLevels; i++)
        {
            if (levelBadges[i].transform.parent == aCollider.transform.parent.parent)
            {
                LevelBubbleDismissed(i);
            }
        }
    }

    private IEnumerator HideBubble(int bubbleNumber)
    {
        // Plays the bubble's disappear animation and deactivates it 0.166 s later.
        levelBubbleClickRect[bubbleNumber].animation.Play("disappear");
        yield return new WaitForSeconds(0.166f);
        levelBubbleClickRect[bubbleNumber].gameObject.SetActiveRecursively(false);
    }
    #endregion 
    #region Network Methods
    //*************************
    // Network Methods Section
    //*********************
    private IEnumerator BackButtonActiveDelay()
    {
        // For one second the back-button branch in UpdateTouch ignores hits, because it requires
        // this flag.
        backLevelSelectButtonActive = false;
        yield return new WaitForSeconds(1f);
        backLevelSelectButtonActive = true;
    }

    private void StartBroadcastingServerInfo()
    {
        // Builds the LAN announcement as fields joined by '~': device name, character, game mode
        // number, difficulty, highest level reached, total score, survival time, survival wave,
        // network port and a fixed final field. It then starts broadcasting.
        GameMode gameMode = GameMode.Arcade;
        if (EPP.GetInt("PP_Arcade", 0) == 1)
        {
            gameMode = GameMode.Mercenary;
        }
        //campaign specific
        int totalScore = EPP.GetInt("PP_TotalScore", 0);
        int maxLevelCompleted = 0;
        int aRank;
        timeSurvivalLevelInProgress = EPP.GetFloat("PPS_TimeLevel", 0);
        int currentWaveMaxCompleted = EPP.GetInt("PPS_CurrentWave", 1);
        // The highest level reached is the last of levels 1 to 7 whose rank is not 5. A missing
        // key reads as 0, so it counts as reached. For example, ranks 1, 2, 4, 5, 5, 5, 5 give 3.
        for(int i = 1; i <= 7; i++)
        {
            aRank = EPP.GetInt("PP_RankLevel" + i, 0);
            if (aRank != 5)
                maxLevelCompleted = i;
        }


        int difficulty = EPP.GetInt("PP_Difficulty", 0);
        int character = EPP.GetInt("PP_Character", 0);
        lanBroadcastService.strToSend = Utils.DeviceName + "~" + character + "~" + ((int)gameMode) + "~" + difficulty + "~" + maxLevelCompleted + "~"
             + totalScore + "~" + timeSurvivalLevelInProgress + "~" + currentWaveMaxCompleted + "~" + Network.player.port + "~" + 14;
        lanBroadcastService.StartAnnounceBroadCasting();
    }

    private void ShowLoadingScreen()
    {
        // A LAN server shows the loading screen only when its client is ready; a client or a local
        // game always shows it. Showing it hides the menu buttons and switches the camera to the
        // loading layer.
        bool loadingScreenAllowed;
        if (isWifiNetworkGame)
        {
            if (Network.isClient || (Network.isServer && clientIsReady))
            {
                loadingScreenAllowed = true;
            }
            else
            {
                loadingScreenAllowed = false;
            }
        }
        else
        {
            loadingScreenAllowed = true;
        }
        if (loadingScreenAllowed)
        {
            backButton.gameObject.SetActiveRecursively(false);
            saveButton.gameObject.SetActiveRecursively(false);
            networkGameInfo.gameObject.active = false;
            shopButton.transform.parent.gameObject.SetActiveRecursively(false);
            loadingScreen.gameObject.SetActiveRecursively(true);
            menuState = MenuState.LoadingScreen;
            SwitchCameraCullingMask();
            LoadingText.gameObject.active = true;
            // Random.Range with integers excludes the upper bound, so the tip index is 0 to 15.
            Utils.ShowTip(tips, Random.Range(0, 16));
        }
    }

    [RPC]
    public void SendDeviceNameRPC(string deviceName)
    {
        // Stores the peer's device name; WaitForClientDetails waits for it.
        Utils.otherNetworkDeviceName = deviceName;
    }

    [RPC]
    public void ShowLevelBubbleRPC(int levelIndex)
    {
        // Lets the server open the same level bubble on the client.
        ShowLevelBubble(levelIndex);
    }

    [RPC]
    public void HideBubbleRPC(int bubbleNumber)
    {
        // Lets the server close the same level bubble on the client.
        StartCoroutine(HideBubble(bubbleNumber));
    }

    #endregion
    #region Mouse And Screen Touch functions


    private IEnumerator PlayButtonClickedAnimation(Collider button)
    {
        // Plays the click sound and the clicked animation on the button's first child; the wait
        // only delays the end of the coroutine.
        Utils.PlaySoundClip(audio, soundClick);
        button.transform.GetChild(0).animation.Play("clicked");
        yield return new WaitForSeconds(0.3f);
    }
    private IEnumerator UpdateTouch()
    {
        // Main input loop for the life of the scene, started after 1.5 s. While the shop is open,
        // the shop reads its own input. Otherwise InputGUI reports a hit, with keypad navigation
        // on PlaystationPhone, and the hit is handled for the save or level-select screen. Saving
        // is awaited with yield return StartCoroutine, so no input is read until the save sequence
        // ends.
        yield return new WaitForSeconds(1.5f);
        while (true)
        {
            Utils.SetScreenOrientation(true);
            if (menuState == MenuState.WeaponShop)
            {
                if (weaponsShop)
                {
                    weaponsShop.UpdateTouch();
                }
            }
            else
            {
                if (Utils.PlaystationPhone)
                {
                    InputGUI.CheckForInputActivity(Camera.mainCamera, ref currentColliderNode, escapeColliderNode, audio, soundMenuSwitchButton);
                }
                else
                {
                    InputGUI.CheckForInputActivity(Camera.mainCamera, escapeColliderNode);
                }

                if (InputGUI.inputActivity)
                {
                    hitCollider = InputGUI.hitCollider;
                    switch (menuState)
                    {
                        case MenuState.SaveGame:
                            // While any slot's overwrite prompt is open, only that slot's Yes or
                            // No counts. Any other hit has no effect, because overwriteSlotFound
                            // is still set and the break skips the remaining tests.
                            bool overwriteSlotFound = false;
                            for (int i = 1; i <= 4; i++)
                            {
                                if (overwriteSlot[i])
                                {
                                    // No closes the prompt and returns selection and escape to the
                                    // slot.
                                    if (saveGameOverwriteNoSlot[i] == hitCollider)
                                    {
                                        Utils.PlaySoundClip(audio, soundBack);
                                        yield return null;
                                        saveSlotText[i].gameObject.active = true;
                                        saveGameOverwriteGroupSlot[i].gameObject.SetActiveRecursively(false);
                                        saveGameOverwriteBlack.gameObject.SetActiveRecursively(false);
                                        overwriteSlot[i] = false;
                                        if (Utils.PlaystationPhone)
                                        {
                                            ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, saveSlotRectangleNode[i]);
                                        }
                                        escapeColliderNode = saveBackButtonNode;
                                    }
                                    else if (saveGameOverwriteYesSlot[i] == hitCollider)
                                    {                                        
                                        // Yes closes the prompt and saves over the slot.
                                        overwriteSlot[i] = false;
                                        saveGameOverwriteGroupSlot[i].gameObject.SetActiveRecursively(false);
                                        saveGameOverwriteBlack.gameObject.SetActiveRecursively(false);
                                        yield return StartCoroutine(SaveGamePrefs(i));
                                    }
                                    overwriteSlotFound = true;
                                    break;
                                }
                            }
                            if (!overwriteSlotFound)
                            {
                                // Back closes the save screen, closes every prompt and blocks the
                                // level-select back button for a second.
                                if (saveBackButton == hitCollider)
                                {
                                    Utils.PlaySoundClip(audio, soundBack);
                                    yield return null;
                                    saveGameMenuGroup.gameObject.SetActiveRecursively(false);
                                    menuState = MenuState.LevelSelect;
                                    SwitchCameraCullingMask();
                                    for (int i = 1; i <= 4; i++)
                                    {
                                        overwriteSlot[i] = false;
                                        saveGameOverwriteGroupSlot[i].gameObject.SetActiveRecursively(false);
                                    }
                                    if (Utils.PlaystationPhone)
                                    {
                                        ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, levelBadgesClickCollidersNode[0]);
                                    }
                                    escapeColliderNode = clickingBubble ? dummyBubbleNode : backButtonNode;
                                    saveGameOverwriteBlack.gameObject.SetActiveRecursively(false);
                                    StartCoroutine(BackButtonActiveDelay());
                                }
                                else if (autosaveSlotStoryRectangle == hitCollider ||
                                    autosaveSlotSurvivalRectangle == hitCollider)
                                {
                                    // Autosave slots cannot be written from here; a click only
                                    // plays the error sound.
                                    Utils.PlaySoundClip(audio, soundClickError);
                                    yield return null;
                                }
                                else
                                {
                                    // A slot that holds a save opens its Yes/No prompt, with
                                    // selection on Yes and escape on No. An empty slot is saved at
                                    // once.
                                    for (int i = 1; i <= 4; i++)
                                    {
                                        if (saveSlotRectangle[i] == hitCollider)
                                        {
                                            if (saveSlotActive[i])
                                            {
                                                Utils.PlaySoundClip(audio, soundClick);
                                                yield return null;
                                                saveSlotText[i].gameObject.active = false;
                                                saveGameOverwriteGroupSlot[i].gameObject.SetActiveRecursively(true);
                                                saveGameOverwriteBlack.gameObject.SetActiveRecursively(true);
                                                overwriteSlot[i] = true;
                                                if (Utils.PlaystationPhone)
                                                {
                                                    ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, saveGameOverwriteYesSlotNode[i]);
                                                }
                                                escapeColliderNode = saveGameOverwriteNoSlotNode[i];
                                            }
                                            else
                                            {
                                                yield return StartCoroutine(SaveGamePrefs(i));
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case MenuState.LevelSelect:
                            // Any level-select input ends the buy bubble's wait. Hits are then
                            // tested in order: server-info button, buy bubble, back, save, shop,
                            // badges, then the open bubble, so one branch runs per hit.
                            buyBubbleShow = false;
                            if (buttonShowInfoAboutServer == hitCollider)
                            {
                                // Shows this device's IP address on the server-info button.
                                buttonShowInfoAboutServer.GetComponentInChildren<TextMesh>().text = "IP: " + Network.player.ipAddress;
                            }
                            else if (buyBubbleGroup == hitCollider)
                            {
                                StartCoroutine(DeactivateBuyBubble());
                            }
                            else if (backButton == hitCollider && backLevelSelectButtonActive)
                            {
                                Utils.PlaySoundClip(audio, soundBack);
                                yield return null;
                                // Leaving a LAN game disconnects and stops the announcement before
                                // returning to the main menu.
                                if (isWifiNetworkGame)
                                {
                                    Utils.DisconnectFromServer();
                                    lanBroadcastService.StopBroadCasting();
                                }
                                Utils.LoadApplicationLevel("MainMenu");
                            }
                            else if (saveButton == hitCollider)
                            {
                                // On a LAN client the save button is the Ready button. It relabels
                                // itself, turns green and tells the server, which marks the client
                                // ready after MakeClientReady's delay.
                                if (isWifiNetworkGame && Network.isClient)
                                {
                                    Utils.PlaySoundClip(audio, soundClick);
                                    yield return null;
                                    ((TextMesh)saveButton.transform.GetChild(0).gameObject.GetComponent(typeof(TextMesh))).text = "Ready";
                                    clientIsReady = true;
                                    networkView.RPC("ClientIsReadyRPC", RPCMode.Server);
                                    saveButton.renderer.material.color = Color.green;
                                }
                                else if (saveButtonActive)
                                {
                                    Utils.PlaySoundClip(audio, soundClick);
                                    yield return null;
                                    menuState = MenuState.SaveGame;
                                    SwitchCameraCullingMask();
                                    ShowSaveMenu();
                                }
                            }
                            else if (shopButton == hitCollider && shopButtonActive)
                            {
                                Utils.PlaySoundClip(audio, soundClick);
                                yield return null;
                                menuState = MenuState.WeaponShop;
                                SwitchCameraCullingMask();
                                backButton.gameObject.SetActiveRecursively(false);
                                networkGameInfo.gameObject.active = false;
                                // The badge group is hidden while the shop is open;
                                // HideWeaponsShop brings it back through ActivateLevelSelectMenu.
                                weaponsShop.EnterShop();
                                levelBadges[0].transform.parent.parent.gameObject.SetActiveRecursively(false);
                            }
                            else if (clickingBadges)
                            {
                                bool badgeClicked = false;
                                for (int j = 0; j < totalLevels; j++)
                                {
                                    if (levelBadgesClickColliders[j] == hitCollider)
                                    {
                                        badgeClicked = true;
                                        // A LAN client cannot pick levels; it gets the error sound
                                        // and the status line.
                                        if (isWifiNetworkGame && Network.isClient)
                                        {
                                            Utils.PlaySoundClip(audio, soundClickError);
                                            UpdateClientConnectedStatus();
                                        }
                                        else
                                        {
                                            // Any rank except 5 opens the level's bubble. A local
                                            // game shows the level name from Cnst.LEVEL_NAMES, and
                                            // a server whose connection count is 1 opens the same
                                            // bubble on the client. A locked badge plays its click
                                            // animation with the error sound.
                                            if (levelRank[j] != 5)
                                            {
                                                Utils.PlaySoundClip(audio, soundClick);
                                                clickingBadges = false;
                                                clickingBubble = true;
                                                ShowLevelBubble(j);
                                                if (!isWifiNetworkGame)
                                                {
                                                    LevelNameText.gameObject.active = true;
                                                    LevelNameText.text = Cnst.LEVEL_NAMES[j];
                                                }
                                                else if (Network.isServer && Network.connections.Length == 1)
                                                {
                                                    networkView.RPC("ShowLevelBubbleRPC", RPCMode.Others, j);
                                                }

                                                currentClickedLevel = j;
                                                switch (levelRank[j])
                                                {
                                                    case 1:
                                                        levelBadgesA[j].animation.Play("click");
                                                        break;
                                                    case 2:
                                                        levelBadgesB[j].animation.Play("click");
                                                        break;
                                                    case 3:
                                                        levelBadgesC[j].animation.Play("click");
                                                        break;
                                                    case 4:
                                                        levelBadges[j].animation.Play("click");
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                Utils.PlaySoundClip(audio, soundClickError);
                                                levelBadgesLock[j].animation.Play("click");
                                            }
                                        }
                                    }
                                }
                                // A badge hit also closes the buy bubble.
                                if (badgeClicked)
                                {
                                    StartCoroutine(DeactivateBuyBubble());    
                                }
                            }
                            else if (clickingBubble)
                            {
                                // Only a local game or the server acts on the bubble. A hit on the
                                // bubble starts the level; any other hit, the dismiss button
                                // included, closes it.
                                if (!isWifiNetworkGame || !Network.isClient)
                                {
                                    if (!isWifiNetworkGame)
                                    {
                                        LevelNameText.gameObject.active = false;
                                    }
                                    if (currentBubbleRect == hitCollider)
                                    {
                                        LevelBubbleClicked(currentClickedLevel);
                                    }
                                    else if (dummyBubbleDismissButton == hitCollider)
                                    {
                                        LevelBubbleDismissed(currentClickedLevel);
                                    }
                                    else
                                    {
                                        LevelBubbleDismissed(currentClickedLevel);
                                    }
                                }
                            }

                            break;
                    }
                }
            }
            InputGUI.HandleMouseHoveringEvents(Camera.mainCamera, this);
            yield return null;
        }
    }

    private void LevelBubbleDismissed(int levelBubbleSelected)
    {
        // Closes a level bubble: on PlaystationPhone the selection returns to its badge, escape
        // goes to the back button and badge clicks work again. The server also closes it on a
        // connected client, and an open (rank 4) badge resumes its pulse.
        if (Utils.PlaystationPhone)
        {
            currentColliderNode = levelBadgesClickCollidersNode[levelBubbleSelected];
        }
        escapeColliderNode = backButtonNode;
        Utils.PlaySoundClip(audio, soundClickPop);

        clickingBadges = true;
        clickingBubble = false;
        StartCoroutine(HideBubble(levelBubbleSelected));
        if (isWifiNetworkGame && Network.isServer && Network.connections.Length == 1)
        {
            networkView.RPC("HideBubbleRPC", RPCMode.Others, levelBubbleSelected);
        }
        if (levelRank[levelBubbleSelected] == 4)
        {
            levelBadges[levelBubbleSelected].animation.Play("pulse");
        }

    }

    private void LevelBubbleClicked(int clickedLevel)
    {

        // Three cases are checked in order: resuming the level in progress (index equals
        // levelInProgress - 1, e.g. index 2 when levelInProgress is 3), starting an open level
        // (rank 4), or replaying a ranked level (rank below 4). In a LAN game each case needs a
        // ready client; otherwise it plays the error sound.
        if (clickedLevel == (levelInProgress - 1))
        {
            if (isWifiNetworkGame && !clientIsReady)
            {
                Utils.PlaySoundClip(audio, soundClickError);
                UpdateClientConnectedStatus();
            }
            else
            {
                Utils.PlaySoundClip(audio, soundClick);
                // When resuming a LAN game, the saved progress is not rewritten. The client gets
                // its starting loadout: player-two keys in non-arcade mode, each falling back to
                // the matching player-one key. The server then pushes the in-level progress.
                if (isWifiNetworkGame)
                {
                    if (!arcadeMode)
                    {
                        EPP.SetInt("PPT_TotalScore", EPP.GetInt("PP_TotalScore_P2", 0));
                        networkView.RPC("SendPrefsToClientTempStatsRPC", RPCMode.Others, EPP.GetInt("PP_WeaponA_P2", EPP.GetInt("PP_WeaponA", 1)),
                                                                                    EPP.GetInt("PP_WeaponB_P2", EPP.GetInt("PP_WeaponB", 0)),
                                                                                    EPP.GetInt("PP_WeaponC_P2", EPP.GetInt("PP_WeaponC", 0)),
                                                                                    EPP.GetInt("PP_CurrentWeapon_P2", 1),
                                                                                    EPP.GetInt("PP_TotalScore_P2", EPP.GetInt("PP_TotalScore", 0)));

                    }
                    else
                    {
                        networkView.RPC("SendPrefsToClientTempStatsRPC", RPCMode.Others, EPP.GetInt("PP_WeaponA", 0),
                                                                            EPP.GetInt("PP_WeaponB", 0),
                                                                            EPP.GetInt("PP_WeaponC", 0),
                                                                            EPP.GetInt("PP_CurrentWeapon", 1),
                                                                            EPP.GetInt("PP_TotalScore", 0));
                    }
                    if (Network.isServer)
                    {
                        Utils.SendPrefsFromServerToClient(networkView, Utils.PrefsMode.CampaignLevelInProgress);
                    }
                }
                ScoreText.gameObject.active = false;
                StartCoroutine(LoadLevelGameplayDelayed());
            }
        }
        else if (levelRank[clickedLevel] == 4)
        {
            if (isWifiNetworkGame && !clientIsReady)
            {
                Utils.PlaySoundClip(audio, soundClickError);
                UpdateClientConnectedStatus();
            }
            else
            {
                Utils.PlaySoundClip(audio, soundClick);
                SetPlayerPrefsForStartingLevel(false, clickedLevel);
                ScoreText.gameObject.active = false;
                // Level index 0 loads without the Utils.isAppGenuine check. Other levels load
                // GamePlay only when that check returns true, and load the GameOver scene
                // otherwise.
                if (clickedLevel == 0)
                {
                    StartCoroutine(LoadLevelGameplayDelayed());
                }
                else
                {
                    if (Utils.isAppGenuine())
                    {
                        StartCoroutine(LoadLevelGameplayDelayed());
                    }
                    else
                    {
                        Utils.LoadApplicationLevel("GameOver");
                    }
                }
            }
        }
        else if (levelRank[clickedLevel] < 4)
        {
            if (isWifiNetworkGame && !clientIsReady)
            {
                Utils.PlaySoundClip(audio, soundClickError);
                UpdateClientConnectedStatus();
            }
            else
            {
                Utils.PlaySoundClip(audio, soundClick);
                SetPlayerPrefsForStartingLevel(true, clickedLevel);
                ScoreText.gameObject.active = false;
                if (Utils.isAppGenuine())
                {
                    StartCoroutine(LoadLevelGameplayDelayed());
                }
                else
                {
                    Utils.LoadApplicationLevel("GameOver");
                }
            }
        }
    }

    private IEnumerator LoadLevelGameplayDelayed()
    {
        // Delays LoadLevelGameplay by one frame after the click that called it.
        yield return null;
        LoadLevelGameplay();
    }

    private void ShowLevelBubble(int levelIndex)
    {
        // Closes the buy bubble and opens the level's bubble with its appear animation. It records
        // the bubble as the one UpdateTouch compares hits with, and points selection and escape at
        // it.
        StartCoroutine(DeactivateBuyBubble());
        currentBubbleRect = levelBubbleClickRect[levelIndex];
        levelBubbleClickRect[levelIndex].gameObject.SetActiveRecursively(true);
        levelBubbleClickRect[levelIndex].animation.Play("appear");
        if (Utils.PlaystationPhone)
        {
            ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, levelBubbleClickRectNode[levelIndex]);
        }
        escapeColliderNode = dummyBubbleNode;
    }

    private void SetPlayerPrefsForStartingLevel(bool levelAlreadyPlayed, int clickedLevel)
    {
        // In a LAN game, starting the level that is already in progress (a positive level time and
        // PP_CurrentLevel equal to index + 1) keeps the saved progress and sends nothing.
        if (isWifiNetworkGame && EPP.GetInt("PP_GameInProgress", 0) == 1 &&
            timeLevelInProgress > 0 && EPP.GetInt("PP_CurrentLevel", 1) == clickedLevel + 1)
        {
            return;
        }
        // A replayed level sets PP_KeepScore to 0; a first play sets it to 1.
        if (levelAlreadyPlayed)
        {
            EPP.SetInt("PP_KeepScore", 0);
        }
        else
        {
            EPP.SetInt("PP_KeepScore", 1);
        }
        // Level numbers are stored one-based, so badge index 2 becomes PP_CurrentLevel 3. The
        // level time 0.001 is above zero, so ContinueAwaking treats this level as resumable on the
        // next visit.
        EPP.SetInt("PP_CurrentLevel", clickedLevel + 1);
        EPP.SetInt("PP_Score", 0);
        EPP.SetInt("PP_GameInProgress", 1);
        EPP.SetInt("PP_CurrentRespawn", 0);
        EPP.SetFloat("PP_TimeLevel", 0.001f);
        EPP.SetInt("PP_PowerUpsNumberPicked", 0);
        EPP.SetInt("PP_DamageDone", 0);
        EPP.SetInt("PP_ExtraSpawnedEnemies", 0);
        EPP.SetInt("PP_LivesLost", 0);
        EPP.SetInt("PPA_PlayerNotHit", 1);
        // The PPT_ keys copy the current loadout and lives as the state the level starts from.
        EPP.SetInt("PPT_WeaponA", EPP.GetInt("PP_WeaponA", 0));
        EPP.SetInt("PPT_WeaponB", EPP.GetInt("PP_WeaponB", 0));
        EPP.SetInt("PPT_WeaponC", EPP.GetInt("PP_WeaponC", 0));
        EPP.SetInt("PPT_Lives", EPP.GetInt("PP_Lives", 0));
        EPP.SetInt("PPT_CurrentWeapon", EPP.GetInt("PP_CurrentWeapon", 0));
        EPP.SetInt("PP_ScoreMultiplierNew", 1);
        //multiplayer       
        if(splitScreenMode || isWifiNetworkGame)
        {
            // Outside arcade mode player two starts from its own P2 keys, each falling back to
            // player one's key. In arcade mode player two starts from player one's loadout.
            if (!arcadeMode)
            {                
                EPP.SetInt("PPT_WeaponA_P2", EPP.GetInt("PP_WeaponA_P2", EPP.GetInt("PP_WeaponA", 1)));
                EPP.SetInt("PPT_WeaponB_P2", EPP.GetInt("PP_WeaponB_P2", EPP.GetInt("PP_WeaponB", 0)));
                EPP.SetInt("PPT_WeaponC_P2", EPP.GetInt("PP_WeaponC_P2", EPP.GetInt("PP_WeaponC", 0)));
                EPP.SetInt("PPT_CurrentWeapon_P2", EPP.GetInt("PP_CurrentWeapon_P2", 1));
            }
            else
            {
                EPP.SetInt("PPT_WeaponA_P2", EPP.GetInt("PP_WeaponA", 0));
                EPP.SetInt("PPT_WeaponB_P2", EPP.GetInt("PP_WeaponB", 0));
                EPP.SetInt("PPT_WeaponC_P2", EPP.GetInt("PP_WeaponC", 0));
                EPP.SetInt("PPT_CurrentWeapon_P2", EPP.GetInt("PP_CurrentWeapon", 1));
            }
        }
        if (!arcadeMode)
        {
            EPP.SetInt("PPT_TotalScore", EPP.GetInt("PP_TotalScore", 0));
        }
        // A LAN game then pushes player two's temporary stats to the client, and the server
        // follows with the in-level progress. In non-arcade mode PPT_TotalScore is overwritten
        // with player two's total, replacing the value written just above.
        if (isWifiNetworkGame)
        {
            if (!arcadeMode)
            {

                EPP.SetInt("PPT_TotalScore", EPP.GetInt("PP_TotalScore_P2", 0));
                networkView.RPC("SendPrefsToClientTempStatsRPC", RPCMode.Others, EPP.GetInt("PP_WeaponA_P2", EPP.GetInt("PP_WeaponA", 1)),
                                                                            EPP.GetInt("PP_WeaponB_P2", EPP.GetInt("PP_WeaponB", 0)),
                                                                            EPP.GetInt("PP_WeaponC_P2", EPP.GetInt("PP_WeaponC", 0)),
                                                                            EPP.GetInt("PP_CurrentWeapon_P2", 1),
                                                                            EPP.GetInt("PP_TotalScore_P2", EPP.GetInt("PP_TotalScore", 0)));

            }
            else
            {
                networkView.RPC("SendPrefsToClientTempStatsRPC", RPCMode.Others, EPP.GetInt("PP_WeaponA", 0),
                                                                    EPP.GetInt("PP_WeaponB", 0),
                                                                    EPP.GetInt("PP_WeaponC", 0),
                                                                    EPP.GetInt("PP_CurrentWeapon", 1),
                                                                    EPP.GetInt("PP_TotalScore", 0));
            }
            if (Network.isServer)
            {
                Utils.SendPrefsFromServerToClient(networkView, Utils.PrefsMode.CampaignLevelInProgress);
            }
        }
        // These checks read the field currentClickedLevel, set when the badge was clicked. Index 3
        // switches the loading-screen texture when one is assigned, and index 7 resets the
        // football scores.
        if (currentClickedLevel == 3 && loadingExcavatorTexture)
        {
            loadingScreen.renderer.material.mainTexture = loadingExcavatorTexture;
        }
        if (currentClickedLevel == 7)
        {
            EPP.SetInt("PP_FootballPlayerScore", 0);
            EPP.SetInt("PP_FootballEnemyScore", 0);
        }
    }
	#endregion
}
