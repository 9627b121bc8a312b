/*
 * Static helpers shared across the game, covering sound playback, screen setup, network role
 * checks, save-menu display and syncing stored progress between two networked players. Sound
 * methods honour the `sfxOn` flag and play clips through throwaway GameObjects that destroy
 * themselves when the clip ends. The sync methods read stored progress values through `EPP` and
 * send them as RPC bundles. The server pushes its saved state to the client, and the client pushes
 * its character and weapon choices back, with `OtherNetworkPlayer` picking the target from the
 * current role. Each sync method does nothing unless `IsNetworkGame` is true and the caller has
 * the matching server or client role. The social-network methods turn achievement and leaderboard
 * enums into fixed ID strings and hand them to empty private posting methods.
 */
using UnityEngine;


using System;


using System.Net;

using System.Net.Sockets;

using Random = UnityEngine.Random;

using Object = UnityEngine.Object;



// Some Utility functions.

class Utils

{
	// True if device is a HTC nexus one (used to check for scroll view bug)
	public static bool isNexusOne;

	/// <summary>
	/// Six single-player boards followed by their six co-op counterparts; `PostLeaderboardResult`
	/// maps each one to its own ID string.
	/// </summary>
	public enum Leaderboard
	{
		ArcadeEasy, ArcadeHard, MercenaryEasy, MercenaryHard, SurvivalClassic, SurvivalWave, CoOpArcadeEasy, CoOpArcadeHard, CoOpMercenaryEasy, CoOpMercenaryHard, CoOpSurvivalClassic, CoOpSurvivalWave,

	}

	/// <summary>
	/// Each member has exactly one case in `PostAchievement`, which supplies its ID string and
	/// display name; a new member needs a new case there or it posts nothing.
	/// </summary>
	public enum Achievement
	{
		RockDodger, Veteran, Survivalist, Elite, Flawless, HardcoreGuerrilla, TourOfDuty, Bootcamp, Speedy, KillingSpree, Collector, Butchefeller, BubbaGun, RocketRupert, MuchoDolor, Geek, WorldCupWinner, Juggernaut, FullArsenal, Untouchable, Friends,

	}

	/// <summary>
	/// Selects which bundle of stored values `SendPrefsFromServerToClient` or
	/// `SendPrefsFromClientToServer` reads and sends; a sender ignores any mode its own switch has
	/// no case for.
	/// </summary>
	public enum PrefsMode
	{
		CampaignSaveSlot, Survival, CampaignLevelInProgress, CharacterCampaign, CharacterSurvival, WeaponsUpdateCampaign, WeaponsUpdateSurvival, WeaponPurchasedCampaign, WeaponPurchasedSurvival, CampaignEnteringLevelSelectMenu,

	}

	// Set this to true to enable multitouch
	public static bool multiTouchEnabled = true;

	/// <summary>
	/// Gates `PlayClipAtPoint`, `PlaySoundClip` and `PlayLoopingSound`; when false these start
	/// nothing, but the stop methods still act.
	/// </summary>
	public static bool sfxOn = true;

	public static bool musicOn = true;

	

	// Name of the Device other than this one
	public static string otherNetworkDeviceName = string.Empty;

	/// <summary>
	/// Cache for `LevelStatusSingleton`; starts null and is filled on first lookup.
	/// </summary>
	static private LevelStatus levelStatus;
	
	// return true if 2nd fingers allowed
	public static bool SupportsMultiTouch()
	{
		return multiTouchEnabled;
	}

	/// <summary>
	/// Lazily finds the `LevelStatus` in the loaded scene and caches it. If none exists,
	/// `FindObjectOfType` returns null, so every later access searches again until one is found.
	/// </summary>
	static public LevelStatus LevelStatusSingleton
	{
		get
		{
			// Unity's overloaded null check is also true for a destroyed object, so a cached
			// instance from an unloaded scene triggers a fresh search.
			if (levelStatus == null)
			{
				levelStatus = (LevelStatus)Object.FindObjectOfType(typeof(LevelStatus));
			}
			return levelStatus;
		}
	}

	static public bool IsNetworkGame
	{
		get
		{
			// True for any peer type other than `Disconnected`, so a server, a client and a peer
			// still connecting all count as a network game.
			return Network.peerType != NetworkPeerType.Disconnected;
		}
	}

	// Load a level by level number
	static public void LoadApplicationLevel(int levelNumber)
	{
		Application.LoadLevel(levelNumber);
	}

	// Load a level by level name
	static public void LoadApplicationLevel(string levelName)
	{
		Application.LoadLevel(levelName);
	}

	// Return true a connection to the Internet is available
	static public bool NetConnectionAvailable()
	{
		// The host comes from the `GAME_NET_ADDRESS` environment variable when set, otherwise from
		// the built-in literal.
		Ping pingSender = new Ping(Environment.GetEnvironmentVariable("GAME_NET_ADDRESS") ?? "74.125.79.99");
		
		float old_time = Time.realtimeSinceStartup;
		
		float total = 0.0f;
		float allowed_time = 2.0f;
		
		// Busy-waits on the calling thread until the ping completes or two seconds of real time
		// pass, whichever comes first. Completion alone yields true; the ping's round-trip time is
		// not inspected.
		while(!pingSender.isDone)
		{
			var new_time = Time.realtimeSinceStartup;
			var delta_time = new_time - old_time;
			
			// Elapsed real time is summed frame-independently from `realtimeSinceStartup`. For
			// example, steps of 0.5 s push `total` to 2.5 s on the fifth step, which exceeds
			// `allowed_time` and returns false.
			total = total + delta_time;
			
			old_time = Time.realtimeSinceStartup;
			
			if(total > allowed_time)
			{
				return false;
			}
		}
		
		return true;
	}

	// Force a disconnection from another network peer
	static public void DisconnectFromServer()
	{
		// The shared flag is cleared before disconnecting, so a later session does not start with
		// a stale "other player loaded" state.
		LevelStatus.otherPlayerFinishedLoading = false;
		// The argument is the disconnect timeout in milliseconds passed to Unity's legacy
		// networking.
		Network.Disconnect(200);
	}
	
	// Play a AudioClip at a defined position
	static public void PlayClipAtPoint(AudioSource audioSource, AudioClip soundClip, Vector3 position)
	{
		PlayClipAtPoint(soundClip, position);
	}

	/// <summary>
	/// Plays the clip at a world position on a temporary object when `sfxOn` is set; the overload
	/// above forwards here with the same clip and position.
	/// </summary>
	static public void PlayClipAtPoint(AudioClip soundClip, Vector3 position)
	{
		if (sfxOn)
		{
			PlayOneShotDestroy(soundClip, position);
		}
	}
	
	/// <summary>
	/// Creates a one-shot 3D source at the position and schedules its GameObject for destruction
	/// after `soundClip.length` seconds, so each call leaves nothing behind once the clip has
	/// played.
	/// </summary>
	static void PlayOneShotDestroy(AudioClip soundClip, Vector3 position)
	{
		GameObject soundGameobject = new GameObject("Custom One shot audio");
		soundGameobject.transform.position = position;
		AudioSource source = (AudioSource)soundGameobject.AddComponent(typeof(AudioSource));
		source.clip = soundClip;
		source.bypassEffects = true;
		// With linear rolloff, volume falls off in a straight line and reaches silence at 40 units
		// from the source.
		source.maxDistance = 40.0f;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.Play();
		Object.Destroy(soundGameobject, soundClip.length);
	}

	// Play a sound in a 2d environment
	static public void PlaySoundClip(AudioSource audioSource, AudioClip soundClip)
	{
		// All three conditions must hold to play. If both arguments are null, only the clip
		// warning is logged because that branch is tested first. If `sfxOn` is false with valid
		// arguments, nothing is logged.
		if (sfxOn && audioSource != null && soundClip != null)
		{
			PlayOneShotDestroy(soundClip, audioSource.transform.position);
		}
		else if (soundClip == null)
		{
			Debug.LogWarning("soundclip not assigned in Unity");
		}
		else if (audioSource == null)
		{
			Debug.LogWarning("audioSource not assigned in Unity");
		}
	}
	
	// Play a looping sound
	static public void PlayLoopingSound(AudioSource audioSource, AudioClip soundClip)
	{
		if (sfxOn)
		{
			// The clip is swapped only when it differs from the current one, and the source is
			// stopped first so the old clip does not keep playing under the new assignment.
			// Looping is then forced on and playback started.
			if (audioSource.clip != soundClip)
			{
				audioSource.Stop();
				audioSource.clip = soundClip;
			}
			audioSource.loop = true;
			audioSource.Play();
		}
	}

	// Stop a looping sound
	static public void StopLoopingSound(AudioSource audioSource, AudioClip soundClip)
	{
		// Looping is always turned off. The source is stopped at once only when the given clip is
		// the one loaded; otherwise the current clip plays to the end of its pass and then halts.
		audioSource.loop = false;
		if (audioSource.clip == soundClip)
		{
			audioSource.Stop();
		}
	}

	// Stop looping sounds
	static public void StopLoopingSounds(AudioSource audioSource)
	{
		// Only clears looping, so whatever is playing finishes its current pass and stops
		// naturally.
		audioSource.loop = false;
	}
	
	// Set Screen Orientation in Lanscape Mode
	static public void SetScreenOrientation(bool inUpdate)
	{
		// All setup runs only when called with `false`; calls with `true` do nothing.
		if (!inUpdate)
		{
			TouchScreenKeyboard.autorotateToPortrait = false;
			TouchScreenKeyboard.autorotateToPortraitUpsideDown = false;
			TouchScreenKeyboard.autorotateToLandscapeRight = true;
			TouchScreenKeyboard.autorotateToLandscapeLeft = true;
			// Sleep timeout in seconds before the device screen may dim.
			Screen.sleepTimeout = 180;
			if (Screen.orientation != ScreenOrientation.LandscapeLeft)
			{
				Screen.orientation = ScreenOrientation.LandscapeLeft;
			}
		}
	}

	/// <summary>
	/// Social-network hooks are empty bodies, so calls into them, and the posting methods that
	/// reach them, currently have no effect.
	/// </summary>
	static public void SocialNetworkRefreshAchievements()
	{
	}

	static private void PostAchievementByID(string achievementID, string achievementName)
	{
	}
	
	// Post an achievement by its ID
	static public void PostAchievement(Achievement achievement)
	{
		// Each case passes a fixed ID string and a display name to `PostAchievementByID`; a value
		// without a case falls through and posts nothing.
		switch (achievement)
		{
			case Achievement.RockDodger:
				PostAchievementByID("46104", "Rock Dodger");
				break;
			case Achievement.Veteran:
				PostAchievementByID("43988", "Veteran");
				break;
			case Achievement.Survivalist:
				PostAchievementByID("45214", "Survivalist"); 
				break;
			case Achievement.Elite:
				PostAchievementByID("45215", "Elite");
				break;
			case Achievement.Flawless:
				PostAchievementByID("45212", "Flawless");
				break;
			case Achievement.HardcoreGuerrilla:
				PostAchievementByID("46018", "Hardcore Guerrilla");
				break;
			case Achievement.TourOfDuty:
				PostAchievementByID("45213", "Tour of Duty");
				break;
			case Achievement.Bootcamp:
				PostAchievementByID("46443", "Bootcamp");
				break;
			case Achievement.Speedy:
				PostAchievementByID("45270", "Speedy");
				break;
			case Achievement.KillingSpree:
				PostAchievementByID("45216", "Killing Spree");
				break;
			case Achievement.Collector:
				PostAchievementByID("45259", "Collector");
				break;
			case Achievement.Butchefeller:
				PostAchievementByID("45222", "Kill Sam Butchefeller");
				break;
			case Achievement.BubbaGun:
				PostAchievementByID("45223", "Kill Bubba Gun");
				break;
			case Achievement.RocketRupert:
				PostAchievementByID("43994", "Kill Rocket Rupert");
				break;
			case Achievement.MuchoDolor:
				PostAchievementByID("43989", "Destroy Mucho Dolor");
				break;
			case Achievement.Geek:
				PostAchievementByID("51167", "Geek");
				break;
			case Achievement.WorldCupWinner:
  				PostAchievementByID("220149665", "World Cup Winner");
  				break;
			case Achievement.Juggernaut:
				PostAchievementByID("43995", "Juggernaut");
				break;
			case Achievement.FullArsenal:
				PostAchievementByID("45211", "Full Arsenal");
				break;
			case Achievement.Untouchable:
				PostAchievementByID("45210", "Untouchable");
				break;
			case Achievement.Friends:
				PostAchievementByID("43990", "Best Friends");
				break;
		}	
	}

	static public void SocialNetworkShowAchievements()
	{
	}

	static public void SocialNetworkShowLeaderboards()
	{
	}
	
	static public void SocialNetworkDisplaySplashScreen()
	{
	}

	// return true if any social network is available
	static public bool SocialNetworkIsAvailable()
	{
		// Always returns false, since no platform check assigns `isAvailable`.
		bool isAvailable = false;

		return isAvailable;
	}

	static public void SocialNetworkInitialize()
	{
	}
	
	static private void PostLeaderboardResultByID(string leaderboardID, int score)
	{
	}
	
	// Post a result to the leaderboard by its ID
	static public void PostLeaderboardResult(Leaderboard leaderboard, int score)
	{
		// Maps each leaderboard to its ID string and forwards the score unchanged; unmatched
		// values post nothing.
		switch (leaderboard)
		{
		case Leaderboard.ArcadeEasy:
			PostLeaderboardResultByID("45181", score);
			break;
		case Leaderboard.ArcadeHard:
			PostLeaderboardResultByID("43946", score);
			break;
		case Leaderboard.MercenaryEasy:
			PostLeaderboardResultByID("120258769", score);
			break;
		case Leaderboard.MercenaryHard:
			PostLeaderboardResultByID("120302207", score);
			break;
		case Leaderboard.SurvivalClassic:
			PostLeaderboardResultByID("43947", score);
			break;
		case Leaderboard.SurvivalWave:
			PostLeaderboardResultByID("120316160", score);
			break;
		case Leaderboard.CoOpArcadeEasy:
			PostLeaderboardResultByID("1213821191", score);
			break;
		case Leaderboard.CoOpArcadeHard:
			PostLeaderboardResultByID("1213837080", score);
			break;
		case Leaderboard.CoOpMercenaryEasy:
			PostLeaderboardResultByID("1213846050", score);
			break;
		case Leaderboard.CoOpMercenaryHard:
			PostLeaderboardResultByID("1213752748", score);
			break;
		case Leaderboard.CoOpSurvivalClassic:
			PostLeaderboardResultByID("1213792435", score);
			break;
		case Leaderboard.CoOpSurvivalWave:
			PostLeaderboardResultByID("1213843112", score);
			break;
		}
	}
	
	static public void NetworkLoadLevel(NetworkView nv, string levelToLoad)
	{
		// Only the server broadcasts, and `RPCMode.All` includes the server itself, so every peer,
		// host included, runs `CS_LoadLevel` with the same level name. On a client the call does
		// nothing.
		if (Network.isServer)
		{
			// Tell everyone what level to load so we can stay in sync
			nv.RPC("CS_LoadLevel", RPCMode.All, levelToLoad);
		}
	}
	
	static public void ShowTip(Transform[] tips, int tipNumber)
	{
		// Tips 0 through 3 activate their own objects. Tips 4 through 16 all reuse `tips[4]` and
		// overwrite its `TextMesh` text. Any other number shows nothing. `tips` needs at least
		// five elements for any case to work.
		switch (tipNumber)
		{
		case 0:
			tips[0].gameObject.SetActiveRecursively(true);
			break;
		case 1:
			tips[1].gameObject.SetActiveRecursively(true);
			break;
		case 2:
			tips[2].gameObject.SetActiveRecursively(true);
			break;
		case 3:
			tips[3].gameObject.SetActiveRecursively(true);
			break;
		case 4:
			tips[4].gameObject.SetActiveRecursively(true);
			tips[4].GetComponent<TextMesh>().text = "Tip: The flamethrower is most effective for\nclose range and enemies hiding behind cover";
			break;
		case 5:
			// Later tips differ from tip 4 only in the text written into the same object, so the
			// text set by the last call is the one shown.
			tips[4].gameObject.SetActiveRecursively(true);
			tips[4].GetComponent<TextMesh>().text = "Tip: Try Survival Mode for non-stop action!";
			break;
		case 6:
			tips[4].gameObject.SetActiveRecursively(true);
			tips[4].GetComponent<TextMesh>().text = "Tip: In Mercenary Mode,\ncollect $ to improve your arsenal";				
			break;
		case 7:
			tips[4].gameObject.SetActiveRecursively(true);
			tips[4].GetComponent<TextMesh>().text = "Tip: Your game progress is saved\nautomatically and you can resume anytime";
			break;
		case 8:
			tips[4].gameObject.SetActiveRecursively(true);
			tips[4].GetComponent<TextMesh>().text = "Tip: If you're up to the challenge,\nwhy don’t you try the hard difficulty setting?";
			break;
		case 9:
			tips[4].gameObject.SetActiveRecursively(true);
			tips[4].GetComponent<TextMesh>().text = "Tip: The rocket launcher does\nthe most damage, over a wide area";
			break;
		case 10:
			tips[4].gameObject.SetActiveRecursively(true);
			tips[4].GetComponent<TextMesh>().text = "Tip: If you use a weapon for too long,\nit will overheat";
			break;
		case 11:
			tips[4].gameObject.SetActiveRecursively(true);
			tips[4].GetComponent<TextMesh>().text = "Tip: Upgrading your weapons\nmakes you shoot faster and do more damage";
			break;
		case 12:
			tips[4].gameObject.SetActiveRecursively(true);
			tips[4].GetComponent<TextMesh>().text = "Tip: The Chaingun is\nthe meanest weapon you can get";				
			break;
		case 13:
			tips[4].gameObject.SetActiveRecursively(true);
			tips[4].GetComponent<TextMesh>().text = "Tip: The Molotov Cocktail has no Vodka,\nbut burns everything down";
			break;
		case 14:
			tips[4].gameObject.SetActiveRecursively(true);
			tips[4].GetComponent<TextMesh>().text = "Tip: In CO-OP mode, you can kill a boss\neasier, if you shoot him from behind";
			break;
		case 15:
			tips[4].gameObject.SetActiveRecursively(true);
			tips[4].GetComponent<TextMesh>().text = "Tip: In CO-OP mode, you can use\nyour dead body to shield your friend";
			break;
		case 16:
			tips[4].gameObject.SetActiveRecursively(true);
			tips[4].GetComponent<TextMesh>().text = "Tip: You can use any saved slot to load\na multiplayer game, or a singleplayer one";
			break;
	
		}
	}
	
	
	// Return true if device is a Playstaion Mobile System
	static private bool playstationPhone;
	
	/// <summary>
	/// Maps character numbers 0, 1, 2 and 6 to names. Every other number, including negative ones,
	/// gets the same name as 0 through `default`.
	/// </summary>
	static public string CharacterName(int characterNumber)
	{
			string aName;
			switch (characterNumber)
			{
			case 0:
				aName = "Bob";
				break;
			case 1:
				aName = "John";				
				break;
			case 2:
				aName = "Rob";				
				break;				
			case 6:
				aName = "Santa";
				break;			
			default:
				aName = "Bob";
				break;
			}
		
		return aName;
	}
	
	static public bool isAppGenuine()
	{
		// When the platform offers no genuineness check, the app is treated as genuine; otherwise
		// the result is `Application.genuine` itself.
		if (Application.genuineCheckAvailable)
		{
			if (Application.genuine)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		return true;
	}


	// Send Network Weapon Purchased for Survival Mode
	static public void SendPrefsFromServerToClientWeaponPurchased(NetworkView nv, int WeaponNumber, int WeaponIsPurchased, bool survivalMode)
	{
		// Sends one weapon's purchase state to every other peer. The RPC name, survival or
		// campaign, is chosen by `survivalMode`. No role check is made, so the caller must ensure
		// it is the server.
		if (survivalMode == true)
		{
			nv.RPC("SendPrefsToClientPurchasedWeaponsSurvivalRPC", RPCMode.Others, WeaponNumber, WeaponIsPurchased);
		}
		else
		{
			nv.RPC("SendPrefsToClientPurchasedWeaponsCampaignRPC", RPCMode.Others, WeaponNumber, WeaponIsPurchased);
		}
	}
	

	static public void SendPrefsFromServerToClient(NetworkView nv, PrefsMode prefsMode)
	{
		// Requires both a network game and the server role; a client or an offline call returns
		// without reading or sending anything.
		if (IsNetworkGame && Network.isServer)
		{
			switch (prefsMode)
			{
			// Gathers the host's stored survival state and sends it to the client in one RPC,
			// after any per-weapon purchase RPCs.
			case PrefsMode.Survival:
				float Health = EPP.GetFloat("PPS_Health", 1500);
				int WeaponA = EPP.GetInt("PPS_WeaponA", 1);
				int WeaponB = EPP.GetInt("PPS_WeaponB", 0);
				int WeaponC = EPP.GetInt("PPS_WeaponC", 0);
				int CurrentWeapon = EPP.GetInt("PPS_CurrentWeapon", 1);
				int COOP = EPP.GetInt("PPS_COOP", 0);
					// Player-two weapons start as copies of the host's. They are replaced from the
					// `_P2` keys only in co-op with `survivalArcadeMode` equal to 1, the mode the
					// save menu labels "Wave Attack".
					int WeaponA_P2 = WeaponA;
					int WeaponB_P2 = WeaponB;
					int WeaponC_P2 = WeaponC;
				int CurrentWeapon_P2 = CurrentWeapon;
				int survivalArcadeMode = EPP.GetInt("PPS_Arcade", 0);
				
				int P2_Score = 0;
				// Without co-op, `P2_Score` stays 0. In co-op classic survival, player two shares
				// the host's score. In co-op wave mode, player two's own score is used, falling
				// back to the host's score as the nested default.
				if (COOP == 1)
					{			
					if (survivalArcadeMode == 1)
						{
						P2_Score = EPP.GetInt("PPS_Score_P2", EPP.GetInt("PPS_Score", 0));
						WeaponA_P2 = EPP.GetInt("PPS_WeaponA_P2", 1);
						WeaponB_P2 = EPP.GetInt("PPS_WeaponB_P2", 0);
						WeaponC_P2 = EPP.GetInt("PPS_WeaponC_P2", 0);
						}
					else
						{
						P2_Score = EPP.GetInt("PPS_Score", 0);
						}
					CurrentWeapon_P2 = EPP.GetInt("PPS_CurrentWeapon_P2", 1);
					}
				int SpawnEnemiesCurrent = EPP.GetInt("PPS_SpawnEnemiesCurrent", 0);
				
				float CurrentDifficulty = EPP.GetFloat("PPS_CurrentDifficulty", 0);
				
				int survivalInProgress = EPP.GetInt("PPS_SurvivalInProgress", 1);
				
				float timeLevel = EPP.GetFloat("PPS_TimeLevel", 0.001f);
					
				int scoreMultiplierNew = EPP.GetInt("PP_ScoreMultiplierNew", 1);
					
				// Send weapons purchased for survival arcade mode
				int[] revStageWeaponPurchased = new int[25];
				// Stays 1 unless wave mode reads the stored wave below.
				int currentWaveNumber = 1;
				
					if (survivalArcadeMode == 1)
					{
					revStageWeaponPurchased[1] = EPP.GetInt("PPWS_Weapon_P21", 1);
					for (int i = 2; i < 25; i++)
					{
						// Key names are built by appending the index with no separator. For i = 2
						// the player-two key is "PPWS_Weapon_P22" and its fallback is
						// "PPWS_Weapon2". One RPC is sent per index from 2 to 24, giving 23
						// messages before the bundle.
						revStageWeaponPurchased[i] = EPP.GetInt("PPWS_Weapon_P2" + i, EPP.GetInt("PPWS_Weapon" + i, 0));
						nv.RPC("SendPrefsToClientPurchasedWeaponsSurvivalRPC", RPCMode.Others, i, revStageWeaponPurchased[i]);
					}
						currentWaveNumber = EPP.GetInt("PPS_CurrentWave", 1);
					}
					
				// Character: PPS_Character
				int aCharacter = EPP.GetInt("PPS_Character", 0);
					
				
				// Fifteen values go out in a fixed order. The receiving
				// `SendPrefsToClientSurvivalRPC` must declare parameters of the same types in the
				// same order, so any change here has to be mirrored there.
				nv.RPC("SendPrefsToClientSurvivalRPC", RPCMode.Others, Health, COOP, WeaponA_P2, WeaponB_P2, WeaponC_P2, CurrentWeapon_P2, SpawnEnemiesCurrent, CurrentDifficulty, P2_Score, survivalInProgress, timeLevel, scoreMultiplierNew, survivalArcadeMode, currentWaveNumber, aCharacter);					
				break;
			case PrefsMode.CampaignSaveSlot:
				// The arcade flag 0 is the mode the save menu labels "Arcade", and 1 is
				// "Mercenary". It controls the score source, player-two weapons and money below.
				int player2Arcade = EPP.GetInt("PP_Arcade", 0);
				int player2Mode = EPP.GetInt("PP_COOP", 0);
				int player2Difficulty = EPP.GetInt("PP_Difficulty", 0);
				int player2TotalScore = 0;
					// In arcade, the shared total score is sent. In mercenary, player two's own
					// total is used, with the host's total as the fallback default.
					if (player2Arcade == 0)
					{
						player2TotalScore = EPP.GetInt("PP_TotalScore", 0);
					}
					else
					{
						player2TotalScore = EPP.GetInt("PP_TotalScore_P2", EPP.GetInt("PP_TotalScore", 0));
					}	
				int player2CurrentLevel = EPP.GetInt("PP_CurrentLevel", 1);
				int player2WeaponGiven = EPP.GetInt("PP_CurrentWeapon", 1);
				int player2WeaponA = EPP.GetInt("PP_WeaponA", 0);
				int player2WeaponB = EPP.GetInt("PP_WeaponB", 0);
				int player2WeaponC = EPP.GetInt("PP_WeaponC", 0);
				int player2Character = EPP.GetInt("PP_Character", 0);
				
					int player2WeaponA_new = player2WeaponA;
					int player2WeaponB_new = player2WeaponB;
					int player2WeaponC_new = player2WeaponC;
					int player2WeaponGiven_new = player2WeaponGiven;
					// Player-two weapon slots come from the `_P2` keys only in co-op mercenary.
					// The current weapon comes from `PP_CurrentWeapon_P2` in any co-op game.
					// Otherwise the host's values are sent.
					if (player2Mode == 1)
						{
						if (player2Arcade == 1)
							{
							player2WeaponA_new = EPP.GetInt("PP_WeaponA_P2", EPP.GetInt("PP_WeaponA", 1));
							player2WeaponB_new = EPP.GetInt("PP_WeaponB_P2", EPP.GetInt("PP_WeaponB", 0));
							player2WeaponC_new = EPP.GetInt("PP_WeaponC_P2", EPP.GetInt("PP_WeaponC", 0));
							}
						player2WeaponGiven_new = EPP.GetInt("PP_CurrentWeapon_P2", 1);
						}	
			
				int player2TotalMoneyEarned = 0;
					// Money and purchase flags are sent only in mercenary mode; in arcade, the
					// money earned is sent as 0.
					if (player2Arcade == 1)
					{
						int[] revStageWeaponPurchasedCampaign = new int[25];
						player2TotalMoneyEarned = EPP.GetInt("PP_TotalMoneyEarned", 0);
						// Weapon 1 is always sent as purchased, and indices 2 through 24 are read
						// from per-player keys with the host's keys as fallback, one RPC each.
						nv.RPC("SendPrefsToClientPurchasedWeaponsCampaignRPC", RPCMode.Others, 1, 1);
						for (int i = 2; i < 25; i++)
						{
							revStageWeaponPurchasedCampaign[i] = EPP.GetInt("PPW_Weapon_P2" + i, EPP.GetInt("PPW_Weapon" + i, 0));
							nv.RPC("SendPrefsToClientPurchasedWeaponsCampaignRPC", RPCMode.Others, i, revStageWeaponPurchasedCampaign[i]);
						}
					}
				
				int aPlayerNotHit = EPP.GetInt("PPA_PlayerNotHit", 1);
				
				// Twelve values in fixed order, matched positionally by
				// `SendPrefsToClientCampaignRPC` on the receiving side.
				nv.RPC("SendPrefsToClientCampaignRPC", RPCMode.Others, player2Arcade, player2Mode, player2Difficulty, player2TotalScore, player2CurrentLevel, player2Character, player2WeaponA_new, player2WeaponB_new, player2WeaponC_new, player2WeaponGiven_new, player2TotalMoneyEarned, aPlayerNotHit);					
				
				
				
				break;
			case PrefsMode.CampaignEnteringLevelSelectMenu:
				// Only in arcade (flag 0) does the host's total score go out; the mercenary branch
				// sends -1 instead.
				int enteringLevelSelectArcade = EPP.GetInt("PP_Arcade", 0);
				int enteringLevelSelectScore = 0;
					if (enteringLevelSelectArcade == 0)
					{
						enteringLevelSelectScore = EPP.GetInt("PP_TotalScore", 0);
					}
					else
					{
						enteringLevelSelectScore = -1; // Signals the client to use their own settings/circumvent cheaters
					}
				int enteringLevelSelect = EPP.GetInt("PP_CurrentLevel", 1);
				int enteringWeaponA = EPP.GetInt("PP_WeaponA", 0);
				int enteringWeaponB = EPP.GetInt("PP_WeaponB", 0);
				int enteringWeaponC = EPP.GetInt("PP_WeaponC", 0);
				
				// Sized 8 so indices 1 through 7 can match the level numbers used in the rank
				// keys; index 0 is never filled. Each rank goes out in its own RPC before the
				// summary.
				int[] enteringLevelSelect_levelRank = new int[8];
				for (int i = 1; i <= 7; i++)
				{
					enteringLevelSelect_levelRank[i] = EPP.GetInt("PP_RankLevel" + i.ToString(), 0);
					nv.RPC("SendPrefsToClientLevelRankRPC", RPCMode.Others, i, enteringLevelSelect_levelRank[i]);					
				}
						
				int enteringLevelAll_powerUps = EPP.GetInt("PPA_AllPowerUpsFound", 1);
				
				
				// Seven values, sent after all seven level-rank RPCs.
				nv.RPC("SendPrefsToClientWhenEnteringLevelSelectMenuRPC", RPCMode.Others, enteringLevelSelectArcade, enteringLevelSelectScore, enteringLevelSelect, enteringWeaponA, enteringWeaponB, enteringWeaponC, enteringLevelAll_powerUps);
				break;
			case PrefsMode.CampaignLevelInProgress:
				// Snapshot of the level currently being played, sent as ten values to
				// `SendPrefsToClientCampaignInLevelRPC` in the order listed.
				int levelInProgressNumber = EPP.GetInt("PP_CurrentLevel", 1);
				int levelInProgressScore = EPP.GetInt("PP_Score", 0);
				int levelInProgressKeepScore = EPP.GetInt("PP_KeepScore", 1);
				int levelInProgress = EPP.GetInt("PP_GameInProgress", 0);
				
				int levelInProgressSpawnCurrent = EPP.GetInt("PP_CurrentRespawn", 0);
				int levelInProgress_damageDone = EPP.GetInt("PP_DamageDone", 0);
				int levelInProgress_extraSpawnedEnemies = EPP.GetInt("PP_ExtraSpawnedEnemies", 0);
					
				int scoreMultiplierNewCampaign = EPP.GetInt("PP_ScoreMultiplierNew", 1);
					
				float timeLevelInProgress = EPP.GetFloat("PP_TimeLevel", 0.0f);
					
				int powerUpsNumberPicked = EPP.GetInt("PP_PowerUpsNumberPicked", 0);

				
				
				nv.RPC("SendPrefsToClientCampaignInLevelRPC", RPCMode.Others, levelInProgressNumber, levelInProgressScore, levelInProgressKeepScore, levelInProgress, levelInProgressSpawnCurrent, levelInProgress_damageDone, levelInProgress_extraSpawnedEnemies, scoreMultiplierNewCampaign, timeLevelInProgress, powerUpsNumberPicked);					
				break;
			// These two modes send nothing from this method.
			case PrefsMode.WeaponPurchasedCampaign:
				break;
			case PrefsMode.WeaponPurchasedSurvival:
				break;
			}
		}
	}
	
	static public void SendPrefsFromClientToServer(NetworkView nv, PrefsMode prefsMode)
	{
		// Mirror of the server sender: requires a network game and the client role, and it handles
		// only character and weapon-update modes.
		if (IsNetworkGame && Network.isClient)
		{
			switch (prefsMode)
			{
			case PrefsMode.CharacterCampaign:
				int aCharacter = EPP.GetInt("PP_Character", 0);
				// On a client, `OtherNetworkPlayer` resolves to `RPCMode.Server`, so these updates
				// go to the host alone.
				nv.RPC("SendPrefsToServerCharacterCampaignRPC", OtherNetworkPlayer, aCharacter);					
				break;			
			case PrefsMode.CharacterSurvival:
				int pp_CharacterSurvival = EPP.GetInt("PPS_Character", 0);
				nv.RPC("SendPrefsToServerCharacterSurvivalRPC", OtherNetworkPlayer, pp_CharacterSurvival);					
				break;
			case PrefsMode.WeaponsUpdateCampaign:
				int pp_WeaponA = EPP.GetInt("PP_WeaponA", 0);
				int pp_WeaponB = EPP.GetInt("PP_WeaponB", 0);
				int pp_WeaponC = EPP.GetInt("PP_WeaponC", 0);
				int pp_CurrentWeapon = EPP.GetInt("PP_CurrentWeapon", 1);	
				int TotalScore = EPP.GetInt("PP_TotalScore", 0);
				nv.RPC("SendPrefsToServerWeaponsCampaignRPC", OtherNetworkPlayer, pp_WeaponA, pp_WeaponB, pp_WeaponC, pp_CurrentWeapon, TotalScore);					
				break;
			case PrefsMode.WeaponsUpdateSurvival:
				int pp_WeaponASurvival = EPP.GetInt("PPS_WeaponA", 0);
				int pp_WeaponBSurvival = EPP.GetInt("PPS_WeaponB", 0);
				int pp_WeaponCSurvival = EPP.GetInt("PPS_WeaponC", 0);
				int pp_CurrentWeaponSurvival = EPP.GetInt("PPS_CurrentWeapon", 1);	
				int Score = EPP.GetInt("PPS_Score", 0);
				nv.RPC("SendPrefsToServerWeaponsSurvivalRPC", OtherNetworkPlayer, pp_WeaponASurvival, pp_WeaponBSurvival, pp_WeaponCSurvival, pp_CurrentWeaponSurvival, Score);										
				break;
			}
		}
	}
	
	static public void SendDeviceNameToConnectedDevice(NetworkView nv)
	{
		// Sends this device's system name to the other peer, routed by the current role through
		// `OtherNetworkPlayer`.
		nv.RPC("SendDeviceNameRPC", OtherNetworkPlayer, DeviceName);
	}
	
	/// <summary>
	/// Plain accessor over `playstationPhone`; nothing in this class sets the field except this
	/// setter.
	/// </summary>
	static public bool PlaystationPhone
	{
		get { return playstationPhone; }
		set { playstationPhone = value; }
	}

	// Return name of device
	static public string DeviceName
	{
		get
		{
			return SystemInfo.deviceName;
		}
	}
	
	// Return true if Wifi is available
	static public bool IsWifiAvailable
	{
		// Returns true unconditionally; no device query is made.
		get
		{
			return true;
		}
	}
	
	/// <summary>
	/// Picks the RPC target that reaches the other player in a two-peer game: `Others` from the
	/// server and `Server` from a client.
	/// </summary>
	static public RPCMode OtherNetworkPlayer
	{
		get
		{
			if (IsNetworkGame)
			{
				if (Network.isServer)
				{
					return RPCMode.Others;				
				}
				else
				{
					return RPCMode.Server;
				}
			}
			else
			{
				// Should not happen, just return Others anyways
				Debug.LogError("This should not be called unless there is a network game");
				// Outside a network game, an error is logged and `Others` is still returned, so
				// callers get a usable value instead of an exception.
				return RPCMode.Others;
			}
		}
	}
	
	static public void ShowSavedGames(Transform aSaveGameMenuGroup, GameObject aEmptySlotStory, float aTimeLevelInProgress, TextMesh autosaveSlotStoryHeaderText, TextMesh autosaveSlotStoryText, GameObject autosaveSlotStoryThumb, GameObject aEmptySlotSurvival, TextMesh autosaveSlotSurvivalHeaderText, TextMesh autosaveSlotSurvivalText, float timeSurvivalLevelInProgress, GameObject autosaveSlotSurvivalThumb, ref bool[] saveSlotActive, TextMesh[] saveSlotHeaderText, TextMesh[] saveSlotText, GameObject[] saveSlotThumb, GameObject[] aEmptySlots, Transform[] saveGameOverwriteGroupSlot, Transform saveGameOverwriteGroupBlack)
	{
			// Fills the save-game menu from stored keys in three parts: the story autosave slot,
			// the survival autosave slot, then manual slots 1 to 4. It shows each filled slot and
			// hides each empty slot's texts and thumbnail.
			aSaveGameMenuGroup.gameObject.SetActiveRecursively(true);		
			string difficultyMode, campaignArcade, characterText, levelModeText;
			int totalScore, lives, levelNumber;

			// The story autosave appears only when a campaign game is stored as in progress;
			// otherwise its header group, text and thumbnail are hidden.
			if (EPP.GetInt("PP_GameInProgress", 0) == 1)
					{
							aEmptySlotStory.SetActiveRecursively(false);
							totalScore = EPP.GetInt("PP_TotalScore", 0);
							if (EPP.GetInt("PP_Difficulty", 0) == 0) { difficultyMode = "Easy | "; } else { difficultyMode = "Hard | "; }
							characterText = CharacterName(EPP.GetInt("PP_Character", 0));
							lives = EPP.GetInt("PP_Lives", 0);
							// A zero in-progress time means no level is mid-play, so the shown
							// level is derived from the stored ranks and not from
							// `PP_CurrentLevel`.
							if (aTimeLevelInProgress == 0.0f)
								{
									int CurrentLevel = 0;
									int levelRank;
									// The level is the last of levels 1 to 7 whose rank is not 5.
									// For example, ranks 3,5,5,5,5,5,5 give level 1, because only
									// level 1 differs from 5.
									for (int i_a = 1; i_a <= 7; i_a++)
									{
										levelRank = EPP.GetInt("PP_RankLevel" + (i_a),0);
										if (levelRank != 5)
										{
											CurrentLevel = i_a;
										}
									}
									levelNumber = CurrentLevel;
									if (EPP.GetInt("PP_Arcade", 0) == 0) 
										{ 
												campaignArcade = "Arcade | ";
												// Arcade scores are padded to six digits, so 4213
												// shows as "004213". Mercenary shows the same total
												// as dollars, for example "$4213".
												levelModeText = (totalScore).ToString("000000"); 
										} 
									else 
										{ 
												campaignArcade = "Mercenary | "; 
												levelModeText = "$" + totalScore.ToString();
										}
												autosaveSlotStoryHeaderText.text = Cnst.LEVEL_NAMES[levelNumber - 1] + " - AutoSave";
												
												// Single-player text includes lives. Co-op text
												// names both characters and leaves lives out.
												if (EPP.GetInt("PP_COOP", 0) == 0)
												{autosaveSlotStoryText.text = characterText + "\n" + campaignArcade + difficultyMode + "\n" + lives.ToString() + " Lives | " + levelModeText;}
												else {autosaveSlotStoryText.text =  characterText + " & " + CharacterName(EPP.GetInt("PP_Character_P2", 0)) + "\n" + campaignArcade + difficultyMode + "\n" +  levelModeText;}
												// Thumbnails are resource names built from the level
												// number, for example "Thumb_L3" for level 3.
												autosaveSlotStoryThumb.renderer.material.mainTexture = (Texture)Resources.Load("Thumb_L"+(levelNumber), typeof(Texture));
								}
								else if (aTimeLevelInProgress != 0.0f)
								{
									// Mid-level, the stored current level is shown, and the
									// displayed score adds the level's running score to the banked
									// total.
									levelNumber = EPP.GetInt("PP_CurrentLevel", 1);
									int levelInProgressGameModeScore = EPP.GetInt("PP_Score", 0);
									if (EPP.GetInt("PP_Arcade", 0) == 0)
									{
										campaignArcade = "Arcade | ";
										// This branch pads arcade scores to five digits, so 420
										// plus 80 shows as "00500".
										levelModeText = (totalScore+levelInProgressGameModeScore).ToString("00000");
									}
									else
									{
										campaignArcade = "Mercenary | "; 
										levelModeText = "$" + (totalScore+levelInProgressGameModeScore).ToString();
									}	
										autosaveSlotStoryHeaderText.text = Cnst.LEVEL_NAMES[levelNumber - 1] + " - AutoSave";
									    if (EPP.GetInt("PP_COOP", 0) == 0)
											{
												// The elapsed time is shown as minutes:seconds. The
												// cast happens before the division, so 125.7 seconds
												// becomes 125, giving 2 and 5, shown as "02:05".
												autosaveSlotStoryText.text =  characterText + "\n" + campaignArcade + difficultyMode + string.Format("{0:00}:{1:00}\n", (int)aTimeLevelInProgress/60 , (int)aTimeLevelInProgress % 60) + lives.ToString() + " Lives " + levelModeText;
											}
											else
											{
												autosaveSlotStoryText.text =  characterText + " & " + CharacterName(EPP.GetInt("PP_Character_P2", 0)) + "\n" + campaignArcade + difficultyMode + string.Format("{0:00}:{1:00}\n", (int)aTimeLevelInProgress/60 , (int)aTimeLevelInProgress % 60) + levelModeText;
											}
										autosaveSlotStoryThumb.renderer.material.mainTexture = (Texture)Resources.Load("Thumb_L"+(EPP.GetInt("PP_CurrentLevel", 1)), typeof(Texture)); 
								}
							}
							else
								{
									// Hiding the header's parent removes the whole slot group, and
									// the text and thumbnail are switched off directly as well.
									autosaveSlotStoryHeaderText.transform.parent.gameObject.SetActiveRecursively(false);
									autosaveSlotStoryText.gameObject.active = false;
									autosaveSlotStoryThumb.gameObject.active = false;
								}

				// The survival autosave appears only when a survival run is stored as in progress.
				// Flag `PPS_Arcade` 0 is shown as "Classic Survival" with a score, and any other
				// value as "Wave Attack" with money and the wave number.
				if (EPP.GetInt("PPS_SurvivalInProgress", 0) == 1)
				{
									totalScore = EPP.GetInt("PPS_Score", 0);
											aEmptySlotSurvival.SetActiveRecursively(false);
											
											
										characterText = CharacterName(EPP.GetInt("PPS_Character", 0));
														if (EPP.GetInt("PPS_Arcade", 0) == 0) 
															{
																levelModeText = (totalScore).ToString("00000");
																	autosaveSlotSurvivalHeaderText.text = "Classic Survival - AutoSave";
																	if (EPP.GetInt("PPS_COOP", 0) == 0)
																		{
																		// The score text is appended into the format string
																		// itself, leaving only the two time placeholders for
																		// `string.Format` to fill.
																		autosaveSlotSurvivalText.text = characterText + "\n" + string.Format("{0:00}:{1:00}\nscore: " + levelModeText, (int)timeSurvivalLevelInProgress/60 , (int)timeSurvivalLevelInProgress % 60);
																		}
																	else
																		{
																		autosaveSlotSurvivalText.text = characterText + " & " + CharacterName(EPP.GetInt("PPS_Character_P2", 0)) + "\n" + string.Format("{0:00}:{1:00}\nscore: " + levelModeText, (int)timeSurvivalLevelInProgress/60 , (int)timeSurvivalLevelInProgress % 60);
																		}
															} 
														else 
															{ 
																int currentWave = EPP.GetInt("PPS_CurrentWave", 1);
																levelModeText = "$" + (totalScore).ToString(); 
																autosaveSlotSurvivalHeaderText.text = "Wave Attack - AutoSave";
																if (EPP.GetInt("PPS_COOP", 0) == 0)
																		{
																		autosaveSlotSurvivalText.text = characterText + "\n" + string.Format("{0:00}:{1:00}\nWave " + currentWave + " | Money: " + levelModeText, (int)timeSurvivalLevelInProgress/60 , (int)timeSurvivalLevelInProgress % 60);
																		}
																	else
																		{
																		autosaveSlotSurvivalText.text = characterText + " & " + CharacterName(EPP.GetInt("PPS_Character_P2", 0)) + "\n" + string.Format("{0:00}:{1:00}\nWave " + currentWave + " | Money: " + levelModeText, (int)timeSurvivalLevelInProgress/60 , (int)timeSurvivalLevelInProgress % 60);
																		}
															}
										// Both survival variants share the single thumbnail
										// resource "Thumb_L9".
										autosaveSlotSurvivalThumb.renderer.material.mainTexture = (Texture)Resources.Load("Thumb_L9", typeof(Texture)); 
								}
								else
								{
									autosaveSlotSurvivalHeaderText.transform.parent.gameObject.SetActiveRecursively(false);
									autosaveSlotSurvivalText.gameObject.active = false;
									autosaveSlotSurvivalThumb.gameObject.active = false;
								}
						
						
							
 
			             // Slots are numbered 1 to 4 and index the passed arrays directly, so each
			             // array needs at least five elements, with index 0 unused.
			             for (int i = 1; i <= 4; i++)
                              {
                                 // Per-slot keys add the slot number to the base name, for example
                                 // "PP_TotalScore3" for slot 3. A slot counts as filled only when
                                 // "PP_SaveSlot" plus its number equals 1.
                                 if (EPP.GetInt("PP_SaveSlot" + i, 0) == 1)
                                 {
											saveSlotActive[i] = true;
                                           	totalScore = EPP.GetInt("PP_TotalScore" + i, 0);
											if (EPP.GetInt("PP_Arcade" + i, 0) == 0) { campaignArcade = "Arcade | "; levelModeText = (totalScore).ToString("000000"); } else { campaignArcade = "Mercenary | "; levelModeText = "$" + totalScore.ToString(); }
											if (EPP.GetInt("PP_Difficulty" + i, 0) == 0) { difficultyMode = "Easy | "; } else { difficultyMode = "Hard | "; }
											characterText = CharacterName(EPP.GetInt("PP_Character" + i, 0));
											lives = EPP.GetInt("PP_Lives" + i, 0);
											
											// Every saved game has a level number for pausemenu, the game, and so on
											levelNumber = EPP.GetInt("PP_CurrentLevel" + i, 0);
											
                                            // The header is looked up by the slot's stored level,
                                            // counted from 1, so level 1 maps to
                                            // `Cnst.LEVEL_NAMES[0]`.
                                            saveSlotHeaderText[i].text = Cnst.LEVEL_NAMES[levelNumber - 1];
											if (EPP.GetInt("PP_COOP"+i, 0) == 0)
											{
												saveSlotText[i].text = characterText + "\n" + campaignArcade + difficultyMode + "\n" + lives.ToString() + " Lives | " + levelModeText;
											}
											else
											{
												saveSlotText[i].text = characterText + " & " + CharacterName(EPP.GetInt("PP_Character_P2" + i, 0)) + "\n" + campaignArcade + difficultyMode + "\n" + levelModeText;
											}
											saveSlotThumb[i].renderer.material.mainTexture = (Texture)Resources.Load("Thumb_L"+ (levelNumber), typeof(Texture));
                                            aEmptySlots[i].SetActiveRecursively(false);
                                 }
                                 else
                                 {
                                           // An empty slot hides its texts and thumbnail, is
                                           // marked inactive in `saveSlotActive`, and shows its
                                           // empty-slot placeholder.
                                           saveSlotHeaderText[i].transform.parent.gameObject.SetActiveRecursively(false);
                                           saveSlotText[i].gameObject.active = false;
                                           saveSlotThumb[i].gameObject.active = false;
                                           saveSlotActive[i] = false;
                                           aEmptySlots[i].SetActiveRecursively(true);
                                 }
								// Every overwrite confirmation group starts hidden whenever the
								// menu is rebuilt, whether its slot is filled or not.
								saveGameOverwriteGroupSlot[i].gameObject.SetActiveRecursively(false);
                              }
							  
						// The dark overlay used with the overwrite prompt is also hidden, so the
						// menu opens with no prompt showing.
						saveGameOverwriteGroupBlack.gameObject.SetActiveRecursively(false);
							  

	}
	
	// Checks if IP address is valid or not
	static public bool IsValidIP(string addr)
	{
		// Validity means `IPAddress.Parse` accepts the string, so any IPv4 or IPv6 form it
		// understands passes.
		try
		{
			IPAddress address = IPAddress.Parse(addr);
			return true;
	    }
	    catch (Exception e)
	    {
			Debug.Log("Source : " + e.Source );
			Debug.Log("Message : " + e.Message );
			// Any exception, including the one thrown for a null string, is logged with its source
			// and message and reported as false.
			return false;
	    }
	}
	
	// return true if both client and service are compatible versions
	static public bool CompatibleMultiplayerVersion(int clientVersion, int serverVersion)
	{
		// Versions are compatible only when the two numbers are exactly equal; no range or
		// ordering is allowed.
		if (clientVersion == serverVersion)
			return true;
		else
			return false;
	}
}
