using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game manager of a play scene: the modes the menus saved, the score with its multiplier,
/// the player and enemy lists, the damage-receiver counts, the effect pools and a few sounds.
/// </summary>
public class AManager : MonoBehaviour
{
	public enum PoolObjectType
	{
		ExplosionSmoke = 0,
		ExplosionKamikaze = 1,
		PowerUpBoost = 2
	}
	
	private static AManager s_Instance = null;
	
	public static AManager instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof (AManager)) as AManager;
				if (s_Instance == null)
					Debug.Log("Could not locate an AManager object. You have to have exactly one AManager in the scene.");
			}
			return s_Instance;
		}
	}
	
	#region Modes
	public static int enemiesMaxSpawnCurrent = 0;
	public static float difficultyLevel = 0f;
	public static int CurrentWave = 1;
	public static int TotalKilledEnemies = 0;
	public static bool HighDetail = true;
	
	// In survival arcade means the classic mode (PPS_Arcade 0), in the story the arcade campaign (PP_Arcade 0).
	public static bool ArcadeMode {
		get {
			if (EPP.GetInt("PPS_Survival_Mode", 0) == 1)
				return EPP.GetInt("PPS_Arcade", 0) == 0;
			return EPP.GetInt("PP_Arcade", 0) == 0;
		}
	}
	
	public static bool HardDifficulty {
		get { return EPP.GetInt("PP_Difficulty", 0) == 1; }
	}
	
	public bool SurvivalMode {
		get { return EPP.GetInt("PPS_Survival_Mode", 0) == 1; }
	}
	
	public bool SplitScreen {
		get { return EPP.GetInt("PP_Split_Screen", 0) == 1; }
	}
	
	public bool COOP {
		get { return SplitScreen || Utils.IsNetworkGame; }
	}
	#endregion
	
	#region Score
	public TextMesh scoreText;
	public Transform scoreParent;
	public GameObject scoreMultiplier2X, scoreMultiplier4X, scoreMultiplier6X, scoreMultiplier8X, scoreMultiplier10X;
	
	public TextMesh SplitScreenScoreText;
	public Transform SplitScreenScoreParent;
	public GameObject SplitScreenScoreMultiplier2X, SplitScreenScoreMultiplier4X, SplitScreenScoreMultiplier6X,
		SplitScreenScoreMultiplier8X, SplitScreenScoreMultiplier10X;
	
	public int killsPerMultiplierStep = 10;
	
	private static int[] multiplierSteps = {1, 2, 4, 6, 8, 10};
	private int multiplierStep = 0;
	private int killsInStep = 0;
	private int score = 0;
	
	public int Score {
		get { return score; }
	}
	
	public int ScoreMultiplier {
		get { return multiplierSteps[multiplierStep]; }
	}
	#endregion
	
	#region Lists and counts
	public TargetList playerList = new TargetList();
	public TargetList enemyList = new TargetList();
	
	private int killedDamageReceivers = 0;
	private int extraSpawnedDamageReceivers = 0;
	private int totalDamageReceivers = 0;
	
	public int KilledDamageReceivers {
		get { return killedDamageReceivers; }
		set { killedDamageReceivers = value; }
	}
	
	public int ExtraSpawnedDamageReceivers {
		get { return extraSpawnedDamageReceivers; }
		set { extraSpawnedDamageReceivers = value; }
	}
	
	public int TotalDamageReceivers {
		get { return totalDamageReceivers; }
	}
	#endregion
	
	#region Pools and sounds
	/// <summary>
	/// One parent per PoolObjectType, indexed by its value; the children are used as a ring.
	/// </summary>
	public Transform[] poolParents = new Transform[0];
	private int[] poolIndices;
	
	public float soundDelay = 0.1f;
	private float nextDelayedSoundTime = 0f;
	private Dictionary<AudioClip, float> clipEndTimes = new Dictionary<AudioClip, float>();
	#endregion
	
	void Awake()
	{
		s_Instance = this;
		poolIndices = new int[poolParents.Length];
		
		TotalKilledEnemies = EPP.GetInt("PPA_TotalEnemiesKilled", 0);
		difficultyLevel = 0f;
		
		if (SurvivalMode)
		{
			score = EPP.GetInt("PPS_Score", 0);
			enemiesMaxSpawnCurrent = EPP.GetInt("PPS_SpawnEnemiesCurrent", 0);
			CurrentWave = EPP.GetInt("PPS_CurrentWave", 1);
		}
		else
		{
			score = ArcadeMode ? EPP.GetInt("PP_Score", 0) : EPP.GetInt("PP_TotalScore", 0);
			killedDamageReceivers = EPP.GetInt("PP_DamageDone", 0);
			extraSpawnedDamageReceivers = EPP.GetInt("PP_ExtraSpawnedEnemies", 0);
		}
		
		int savedMultiplier = EPP.GetInt("PP_ScoreMultiplierNew", 1);
		for (int i = 0; i < multiplierSteps.Length; i++)
		{
			if (multiplierSteps[i] <= savedMultiplier)
				multiplierStep = i;
		}
	}
	
	// MainController.Awake may swap in the split-screen score objects, so they are filled here.
	void Start()
	{
		UpdateScoreText(score);
		ShowScoreMultiplier();
	}
	
	public void ScoreAdd(int points, bool useMultiplier)
	{
		if (useMultiplier)
			points *= ScoreMultiplier;
		UpdateScoreText(score + points);
	}
	
	/// <summary>
	/// A kill: it counts towards the next multiplier step before its points are added.
	/// </summary>
	public void ScoreAdd(int points, Vector3 position, bool useMultiplier, AttackerInfo attacker)
	{
		killsInStep++;
		if (killsInStep >= killsPerMultiplierStep && multiplierStep < multiplierSteps.Length - 1)
		{
			killsInStep = 0;
			multiplierStep++;
			ShowScoreMultiplier();
		}
		ScoreAdd(points, useMultiplier);
	}
	
	public void ResetScoreMultiplier()
	{
		multiplierStep = 0;
		killsInStep = 0;
		ShowScoreMultiplier();
	}
	
	/// <summary>
	/// Sets the running score (survival money is spent from it) and shows it: arcade as points,
	/// the other modes as money.
	/// </summary>
	public void UpdateScoreText(int newScore)
	{
		score = newScore;
		if (scoreText)
		{
			if (ArcadeMode)
				scoreText.text = score.ToString("000000");
			else
				scoreText.text = "$" + score;
		}
	}
	
	void ShowScoreMultiplier()
	{
		GameObject[] displays = {null, scoreMultiplier2X, scoreMultiplier4X, scoreMultiplier6X, scoreMultiplier8X, scoreMultiplier10X};
		for (int i = 1; i < displays.Length; i++)
		{
			if (displays[i])
				displays[i].SetActiveRecursively(i == multiplierStep);
		}
	}
	
	public void AddDamageReceiver()
	{
		totalDamageReceivers++;
	}
	
	/// <summary>
	/// Takes the next object of the type's pool, active, or null when there is none.
	/// </summary>
	public Transform GetPoolObject(PoolObjectType type)
	{
		int index = (int)type;
		if (index >= poolParents.Length || !poolParents[index] || poolParents[index].childCount == 0)
			return null;
		
		Transform pooled = poolParents[index].GetChild(poolIndices[index]);
		poolIndices[index] = (poolIndices[index] + 1) % poolParents[index].childCount;
		pooled.gameObject.SetActiveRecursively(true);
		return pooled;
	}
	
	/// <summary>
	/// Plays at most one such sound every soundDelay seconds, so a burst of calls makes one sound.
	/// </summary>
	public void PlayClipAtPointAndAddDelay(AudioClip soundClip, Vector3 position)
	{
		if (Time.time >= nextDelayedSoundTime)
		{
			Utils.PlayClipAtPoint(soundClip, position);
			nextDelayedSoundTime = Time.time + soundDelay;
		}
	}
	
	/// <summary>
	/// Does not start a clip again while it is still playing.
	/// </summary>
	public void PlayClipAtPointNotLooping(AudioClip soundClip, Vector3 position)
	{
		if (!soundClip)
			return;
		
		float endTime;
		if (!clipEndTimes.TryGetValue(soundClip, out endTime) || Time.time >= endTime)
		{
			Utils.PlayClipAtPoint(soundClip, position);
			clipEndTimes[soundClip] = Time.time + soundClip.length;
		}
	}
}
