/*
 * Drives an end-of-game screen sequence and keeps two local high-score tables, easy and hard, for
 * the current mode (arcade or mercenary). Awake reads settings through EPP, loads both tables, and
 * may insert the finished game's score, save it and format the tables. It then either stays on the
 * first page or jumps straight to the high-score state. Update then advances menuState each time
 * nextButton is hit, switching groups of scene objects on and off, until
 * NextButtonPressedForTheLastTime leaves the scene locally or over the network. EasyScore,
 * HardScore, newHighScoreIndex and the shared counter i carry state between the methods.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(NetworkView))]
[RequireComponent (typeof (AudioSource))]
public class StoryEnd : MonoBehaviour
{
    
	public GameObject BobBackground;

	public GameObject StoryGroup;
	public GameObject MinigoreMercyGroup;
	public GameObject MinigoreGuerrillaGroup;
	public GameObject LeaderBoardGroup;
	public GameObject MinigoreGuerrillaBackground;
    public GameObject MiniGoreGroup;
	public TextMesh easyLeaderBoard;
	public TextMesh hardLeaderBoard;
	public GameObject newHighScoreText;
	public GameObject easyText;
	public GameObject hardText;
	public GameObject johnGoreCharacterUnlockedText;
	public TextMesh mercenaryArcadeMode;
	/// <summary>
	/// Length of each table. LoadEntries fills both lists to exactly this count, and
	/// SetupHighScoreTableText reads that many rows from each, so both depend on the value staying
	/// the same during a run.
	/// </summary>
	public int maxEntryCount = 5;
	/// <summary>
	/// Set in the inspector; when true, Awake inserts the finished game's score into the table for
	/// the current difficulty and saves that table only if the score placed.
	/// </summary>
	public bool addNewScore = false;
	public Collider nextButton;
	public Collider miniGoreButton;
	public TextMesh textMeshWaitingForServer;
	public AudioClip clickSound;
	
	public enum MenuState {MinigoreMercy, MinigoreGuerrilla, Story, Leaderboard, MinigoreAd, MinigoreHighscore};
	/// <summary>
	/// Stays at its default, MinigoreMercy (the first enum value), unless Awake switches it to
	/// MinigoreHighscore.
	/// </summary>
	MenuState menuState;
	
	public GUITexture mouseCursor;

	/// <summary>
	/// Row of the just-inserted score, or -1 when it did not place; it picks the row marked "&lt;."
	/// and decides whether ShowHighScoreTexts reveals newHighScoreText.
	/// </summary>
	private int newHighScoreIndex = -1;
	/// <summary>
	/// Recorded at load so that NextButtonPressedForTheLastTime can tell a network session that
	/// ended during this scene (go to MainMenu) from a purely local game.
	/// </summary>
	private bool thisSceneBeganLikeANetworkGame;
	private bool arcadeGameMode = true;
	private ArrayList EasyScore;
	private ArrayList HardScore;
	private bool hardDifficulty;
	/// <summary>
	/// Loop counter shared by LoadEntries, SaveEntries, InsertEntry, SetupHighScoreTableText and
	/// WipeoutPrefs; none of them may call another of these from inside its own loop.
	/// </summary>
	private int i;
	private int newHighScore;
	private bool coOpMode;
	private Camera CameraRayCaster;
	private ColliderNode nodeNextButton;
	private ColliderNode currentColliderNode;

	private void Awake () {
		if (Utils.PlaystationPhone) {
			// On this platform navigation runs over ColliderNodes: the list is cleared first, then
			// the next button becomes the only node and the selected one.
			ColliderNode.ClearColliderNodesList();
			nodeNextButton = new ColliderNode (nextButton);
			
			currentColliderNode = nodeNextButton;
		}
		
		if (Utils.IsNetworkGame) { // newly added. The player might have pressed (or not) escape while loading level.
			thisSceneBeganLikeANetworkGame = true;
			Network.SetSendingEnabled (0, true);
		} else {
			thisSceneBeganLikeANetworkGame = false;
		}

		Utils.SetScreenOrientation(false);
		
		// A stored 0 means arcade; any other value selects mercenary mode, which changes both the
		// table keys and the key the new score is read from.
		arcadeGameMode = EPP.GetInt ("PP_Arcade", 0) == 0 ? true : false;

		EasyScore = new ArrayList ();
		HardScore = new ArrayList ();
		hardDifficulty = EPP.GetInt ("PP_Difficulty", 0) == 1 ? true : false;
		// Must run before InsertEntry, which expects both lists to already hold maxEntryCount
		// entries.
		LoadEntries ();

		Utils.sfxOn = EPP.GetInt ("PP_SfxOn", 1) == 1 ? true : false;
		// coOpMode only decides which online leaderboard InsertEntry posts to.
		coOpMode = (EPP.GetInt ("PP_Split_Screen", 0) == 1 || Utils.IsNetworkGame);
		CameraRayCaster = Camera.main;
		
		if (arcadeGameMode) {
			mercenaryArcadeMode.text = "Arcade Mode\nHigh Scores";
			newHighScore = EPP.GetInt ("PP_TotalScore", 0);
		} else {
			mercenaryArcadeMode.text = "Mercenary Mode\nHigh Scores";
			newHighScore = EPP.GetInt ("PP_TotalMoneyEarned", 0);
		}
		
		if (addNewScore == true) {
			newHighScoreIndex = InsertEntry (newHighScore);
			if (newHighScoreIndex != -1) {
				SaveEntries ();
			}
		}
		// Runs even without a new score, so the tables always show the loaded values.
		SetupHighScoreTableText ();

		// If the local character is 1, or in a network game player two's character is 1, the story
		// pages are skipped: the state jumps to MinigoreHighscore and the tables are revealed at
		// once.
		if ((EPP.GetInt("PP_Character", 0) == 1 || (Utils.IsNetworkGame && EPP.GetInt("PP_Character_P2", 0) == 1))) {
			menuState = MenuState.MinigoreHighscore;
			
			MinigoreMercyGroup.gameObject.SetActiveRecursively(false);
			MinigoreGuerrillaBackground.gameObject.active = true;
			
			StartCoroutine(ShowHighScoreTexts());
		}
	}
	
	/// <summary>
	/// Reveals the table texts one after another at fixed delays, 0.8 s in all. When a score
	/// placed, the new-high-score label follows 0.1 s later.
	/// </summary>
	IEnumerator ShowHighScoreTexts() {
		mercenaryArcadeMode.gameObject.active = true;
		yield return new WaitForSeconds (0.1f);
		easyText.active = true;
		yield return new WaitForSeconds (0.1f);
		easyLeaderBoard.gameObject.active = true;
		yield return new WaitForSeconds (0.5f);
		hardText.active = true;
		yield return new WaitForSeconds (0.1f);
		hardLeaderBoard.gameObject.active = true;
		
		if (newHighScoreIndex != -1) {
			yield return new WaitForSeconds (0.1f);
			newHighScoreText.active = true;
		}
	}

	private void Update () {
		Utils.SetScreenOrientation(true);

		if (Utils.PlaystationPhone) {
			// currentColliderNode is passed by ref, so this call may change which node is
			// selected.
			InputGUI.CheckForInputActivity(CameraRayCaster, ref currentColliderNode, null, null, null);
		} else {
			InputGUI.CheckForInputActivity (CameraRayCaster);
		}
		
		if (InputGUI.inputActivity) {
			Collider colliderHit = InputGUI.hitCollider;
			// Each state reacts only to the colliders listed for it, and hits on anything else are
			// ignored. The usual path runs MinigoreMercy, MinigoreGuerrilla, Story, Leaderboard,
			// then out of the scene.
			switch (menuState) {
			case MenuState.MinigoreHighscore:
				if (nextButton == colliderHit) {
					Utils.PlaySoundClip(audio, clickSound);
					NextButtonPressedForTheLastTime();
				}
				break;
			case MenuState.MinigoreMercy:
				if (nextButton == colliderHit) {
					Utils.PlaySoundClip(audio, clickSound);
					menuState = MenuState.MinigoreGuerrilla;
					
					MinigoreMercyGroup.gameObject.SetActiveRecursively(false);
					MinigoreGuerrillaGroup.gameObject.SetActiveRecursively(true);
					
					// unlock John Gore
					if (EPP.GetInt("PP_JohnGoreUnlocked", 0) == 0) {
						// The unlock text appears only on the press that flips the key from 0; the
						// Story step hides it again.
						EPP.SetInt("PP_JohnGoreUnlocked", 1);
						johnGoreCharacterUnlockedText.gameObject.active = true;
					}
				}
				break;
			case MenuState.MinigoreGuerrilla:
				if (nextButton == colliderHit) {
					Utils.PlaySoundClip(audio, clickSound);
					menuState = MenuState.Story;

					MinigoreGuerrillaGroup.gameObject.SetActiveRecursively(false);
					StoryGroup.gameObject.SetActiveRecursively(true);
					
					BobBackground.gameObject.active = true;
					johnGoreCharacterUnlockedText.gameObject.active = false;
				}
				break;
			case MenuState.MinigoreAd:
				if (nextButton == colliderHit) {
					Utils.PlaySoundClip(audio, clickSound);
					NextButtonPressedForTheLastTime();
				} else if (miniGoreButton == colliderHit) {
					Utils.PlaySoundClip(audio, clickSound);
					Application.OpenURL("http://itunes.com/apps/minigore");
				}
				break;
			case MenuState.Story:
				if (nextButton == colliderHit) {
					Utils.PlaySoundClip(audio, clickSound);
					StoryGroup.gameObject.SetActiveRecursively(false);
					
					// The tables were already filled in Awake; this only starts revealing them.
					StartCoroutine(ShowHighScoreTexts());
					
					menuState = MenuState.Leaderboard;
				}
				break;
			case MenuState.Leaderboard:
				if (nextButton == colliderHit) {
					Utils.PlaySoundClip(audio, clickSound);
					NextButtonPressedForTheLastTime();
				}
				break;
			}
		}
		
		InputGUI.HandleMouseHoveringEvents(CameraRayCaster, this);
	}
	
	/// <summary>
	/// Offline, goes to MainMenu if the scene started as a network game, otherwise to
	/// LevelSelectMenu. Online, the server moves to LevelSelectMenu through the network when
	/// Utils.IsWifiAvailable is true, and otherwise loads MainMenu locally. A client only shows a
	/// waiting message and stays in this scene.
	/// </summary>
	private void NextButtonPressedForTheLastTime() {
		if (!Utils.IsNetworkGame) {
			if (thisSceneBeganLikeANetworkGame) {
				Utils.LoadApplicationLevel("MainMenu");	
			} else {
				Utils.LoadApplicationLevel("LevelSelectMenu");
			}
		} else {
			if (Network.isServer) {
				if (Utils.IsWifiAvailable) {
					Utils.NetworkLoadLevel(networkView, "LevelSelectMenu");
				} else {
					Utils.LoadApplicationLevel("MainMenu");
				}
			} else {
				textMeshWaitingForServer.gameObject.active = true;
				textMeshWaitingForServer.text = "Waiting for server";
			}
		}
	}
	
	[RPC]
	public void CS_LoadLevel(string aLevel) {
		Debug.Log("CS_LoadLevel in StoryEnd");

		LevelStatus.otherPlayerFinishedLoading = false;
		
		Utils.LoadApplicationLevel(aLevel);
	}
	
	/// <summary>
	/// When Utils.isAppGenuine() holds, posts the score to one of eight online leaderboards chosen
	/// by difficulty, co-op and mode. It then places the score before the first local entry it
	/// strictly beats, so ties go below older scores, and trims the list to maxEntryCount. Example:
	/// easy [500,300,200,100,0] with score 250 gives [500,300,250,200,100] and returns 2; a score
	/// of 0 beats nothing and returns -1.
	/// </summary>
	private int InsertEntry (int score) {
		int index = -1;
		if (!hardDifficulty) {
			if (Utils.isAppGenuine()) {
				if (coOpMode) {
					if (arcadeGameMode) {
						Utils.PostLeaderboardResult (Utils.Leaderboard.CoOpArcadeEasy, score);
					} else {
						Utils.PostLeaderboardResult (Utils.Leaderboard.CoOpMercenaryEasy, score);
					}
				} else {
					if (arcadeGameMode) {
						Utils.PostLeaderboardResult (Utils.Leaderboard.ArcadeEasy, score);
					} else {
						Utils.PostLeaderboardResult (Utils.Leaderboard.MercenaryEasy, score);
					}
				}
			}

			for (i = 0; i < EasyScore.Count; i++) {
				if (score > (int)EasyScore[i]) {
					EasyScore.Insert (i, score);
					index = i;
					break;
				}
			}

			if (EasyScore.Count > maxEntryCount) {
				EasyScore.RemoveRange (maxEntryCount, (EasyScore.Count - maxEntryCount));
			}
		} else {
			if (Utils.isAppGenuine()) {
				if (coOpMode) {
					if (arcadeGameMode) {
						Utils.PostLeaderboardResult (Utils.Leaderboard.CoOpArcadeHard, score);
					} else {
						Utils.PostLeaderboardResult (Utils.Leaderboard.CoOpMercenaryHard, score);
					}
				} else {
					if (arcadeGameMode) {
						Utils.PostLeaderboardResult (Utils.Leaderboard.ArcadeHard, score);
					} else {
						Utils.PostLeaderboardResult (Utils.Leaderboard.MercenaryHard, score);
					}
				}
			}

			for (i = 0; i < HardScore.Count; i++) {
				if (score > (int)HardScore[i]) {
					HardScore.Insert (i, score);
					index = i;
					break;
				}
			}

			if (HardScore.Count > maxEntryCount) {
				HardScore.RemoveRange (maxEntryCount, (HardScore.Count - maxEntryCount));
			}
		}
		SetupHighScoreTableText ();

		return index;
	}

	/// <summary>
	/// Rebuilds both lists from one stored key per row, e.g. PP_HighScore_Easy0 to
	/// PP_HighScore_Easy4 at the default count. A missing key reads as 0, so each list ends up with
	/// exactly maxEntryCount entries.
	/// </summary>
	private void LoadEntries () {
		EasyScore.Clear ();
		HardScore.Clear ();

		int recordedScore;

		if (arcadeGameMode) {
			for (i = 0; i < maxEntryCount; i++) {
				recordedScore = EPP.GetInt ("PP_HighScore_Easy" + i, 0);
				EasyScore.Add (recordedScore);
			}

			for (i = 0; i < maxEntryCount; i++) {
				recordedScore = EPP.GetInt ("PP_HighScore_Hard" + i, 0);
				HardScore.Add (recordedScore);
			}
		} else {
			for (i = 0; i < maxEntryCount; i++) {
				recordedScore = EPP.GetInt ("PP_HighScoreMerc_Easy" + i, 0);
				EasyScore.Add (recordedScore);
			}
			for (i = 0; i < maxEntryCount; i++) {
				recordedScore = EPP.GetInt ("PP_HighScoreMerc_Hard" + i, 0);
				HardScore.Add (recordedScore);
			}
		}
	}

	/// <summary>
	/// Writes back only the table for the current mode and difficulty, the only one InsertEntry
	/// changes.
	/// </summary>
	private void SaveEntries () {
		if (arcadeGameMode) {
			if (!hardDifficulty) {
				for (i = 0; i < EasyScore.Count; i++) {
					EPP.SetInt ("PP_HighScore_Easy" + i, (int)EasyScore[i]);
				}
			} else {
				for (i = 0; i < HardScore.Count; i++) {
					EPP.SetInt ("PP_HighScore_Hard" + i, (int)HardScore[i]);
				}
			}
		} else {
			if (!hardDifficulty) {
				for (i = 0; i < EasyScore.Count; i++) {
					EPP.SetInt ("PP_HighScoreMerc_Easy" + i, (int)EasyScore[i]);
				}
			} else {
				for (i = 0; i < HardScore.Count; i++) {
					EPP.SetInt ("PP_HighScoreMerc_Hard" + i, (int)HardScore[i]);
				}
			}
		}
	}

	/// <summary>
	/// Builds one text line per row, such as "1. $500" in mercenary mode. At newHighScoreIndex, the
	/// current difficulty's table shows "&lt;." in place of the rank. Every row reads both
	/// EasyScore[i] and HardScore[i], so both lists need maxEntryCount items.
	/// </summary>
	private void SetupHighScoreTableText () {
		easyLeaderBoard.text = string.Empty;
		hardLeaderBoard.text = string.Empty;
		
		string dollar;
		if (arcadeGameMode) dollar = string.Empty;
		else dollar = "$";
		
		for (i = 0; i < maxEntryCount; i++) {
			if (i == newHighScoreIndex) {
				if (!hardDifficulty) {
					easyLeaderBoard.text += "<. " + dollar + (int)EasyScore[i] + "\n";
					hardLeaderBoard.text += (i+1) + ". " + dollar + (int)HardScore[i] + "\n";
				} else {
					easyLeaderBoard.text += (i+1) + ". " + dollar + (int)EasyScore[i] + "\n";
					hardLeaderBoard.text += "<. " + dollar + (int)HardScore[i] + "\n";
				}
			} else {
				easyLeaderBoard.text += (i+1) + ". " + dollar + (int)EasyScore[i] + "\n";
				hardLeaderBoard.text += (i+1) + ". " + dollar + (int)HardScore[i] + "\n";
			}
		}
	}

	/// <summary>
	/// Zeroes the arcade keys (PP_HighScore_Easy and PP_HighScore_Hard) for every row, then reloads
	/// and redraws the tables for the current mode.
	/// </summary>
	private void WipeoutPrefs () {
		for (i = 0; i < maxEntryCount; i++) {
			EPP.SetInt ("PP_HighScore_Easy" + i, 0);
			EPP.SetInt ("PP_HighScore_Hard" + i, 0);
		}
		LoadEntries ();
		SetupHighScoreTableText ();
	}
}
