/*
 * Runs one level: it loads the environment scene additively, collects respawn points and pooled
 * enemies, and drives enemy spawning through coroutines. Spawning works in one of two modes. In
 * area mode, respawn points are sorted by z, and each point's first child acts as an invisible
 * wall and camera limit that moves forward once an area's key enemies are gone. In survival mode
 * the enemy cap grows over time, bosses appear, and numbered waves each end with a shop pause. For
 * each pooled enemy type, an availability flag array and a spawned counter are kept in step by
 * SpawnEnemiesParam or SpawnEnemyByNetworkID on spawn and by EnemyDied on death. In network games
 * the server decides and broadcasts RPCs carrying NetworkIDs, and both peers apply them through
 * destructablesDictionary, which StartLevel fills before StartLevelSimple runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelStatus : MonoBehaviour
{
    /// <summary>
    /// Passed to SetNextRespawnPoint. true runs the branch that places the wall from the current
    /// respawn point; setCurrentRespawnPoint and DelayedStart use it.
    /// </summary>
    const bool PlayerStaysInTheSameArea = true;
    /// <summary>
    /// false runs SetNextRespawnPoint's other branch, which steps one respawn point further ahead
    /// and releases the old wall; SetAreaCleared uses it.
    /// </summary>
    const bool PlayerClearedTheAreaAndUnlockedTheNextOne = false;
    /// <summary>
    /// Result codes of SpawnEnemiesParam. NOTHING means the type's spawned counter has already
    /// reached its pool size, so SpawnEnemyNonWifiGame goes on to roll the next type.
    /// </summary>
    const int NOTHING = 0;
    /// <summary>
    /// CONTINUE means the counter is below the pool size but no slot is flagged free;
    /// SpawnEnemyNonWifiGame stops trying for this position without waiting.
    /// </summary>
    const int CONTINUE = 1;
    /// <summary>
    /// YIELD means a slot was taken, or the spawn RPC was sent; SpawnEnemyNonWifiGame waits 0.1
    /// seconds and stops.
    /// </summary>
    const int YIELD = 2;

    /// <summary>
    /// Regular enemies registered through AddEnemy. They are toggled by distance but never count
    /// toward clearing an area.
    /// </summary>
    private List<GameObject> enemiesList;
    /// <summary>
    /// Key enemies. Only these are counted by ActivateEnemiesCloseToPlayersAndInCurrentArea, so an
    /// area clears when none of them remain before the next wall.
    /// </summary>
    private List<GameObject> keyEnemiesList;
    /// <summary>
    /// Scratch copy of one of the two lists above. Loops walk the copy so that the real list can be
    /// changed inside the loop.
    /// </summary>
    private List<GameObject> tempEnemiesList;
    /// <summary>
    /// Keyed by NetworkID. StartLevel fills it only in network games, and every ID-based RPC
    /// handler looks objects up here.
    /// </summary>
    private Dictionary<int, BaseDestructable> destructablesDictionary;
    private Dictionary<int, BaseTrigger> triggersDictionary;

    protected bool survivalMode = false;

    /// <summary>
    /// Used as the default for the "PPS_Survival_Mode" pref when that pref is unset; only the value
    /// 1 turns survival on in Awake.
    /// </summary>
    public int DebugSurvivalMode = 0;

    public SimpleFollowCamera cameraMain;
    /// <summary>
    /// Activation range. ActivateEnemiesInFront compares it to how far an enemy's z lies ahead of
    /// the furthest player. The area check compares its square to the squared distance from the
    /// closest player, so 40 becomes 1600.
    /// </summary>
    public float activateDistance = 40f;
    /// <summary>
    /// Seconds between two passes of ActivateItems.
    /// </summary>
    public float enemiesCheckTime = 3f;
    /// <summary>
    /// Subtracted from the wall z to get the camera's front limit. A wall at z 115.5 gives a limit
    /// of 100.5.
    /// </summary>
    public float cameraFrontConstrain = 15f;

    /// <summary>
    /// Target completion time. DelayedStart scales it by 0.9 on hard difficulty, so 300 becomes
    /// 270.
    /// </summary>
    public float bestLevelCompleteTime = 300f;

    public Material MaterialDesertDayNight;
    public Material MaterialCharactersDayNight;
    public Color colorMaterialDay = new Color(0.5411765f, 0.5411765f, 0.5411765f); // #8A8A8AFF
    public Color colorMaterialNight = new Color(0.23529412f, 0.27450982f, 0.60784316f); // #3C469BFF

    /// <summary>
    /// Respawn points in area mode, sorted by ascending z in StartLevelSimple, so array order
    /// matches travel order.
    /// </summary>
    private Transform[] respawnPointsList;
    /// <summary>
    /// Enemy spawn positions. In area mode these are the children of the current respawn point's
    /// first child (see SetEnemySpawnPoints). In survival they are the direct children of the
    /// parent passed to StartLevelSimple.
    /// </summary>
    private Transform[] enemyRespawnPointsList;

    public Transform PoolKamikazeEnemiesParent;
    public Transform PoolShootingEnemiesParent;
    public Transform PoolBomberEnemiesParent;
    public Transform PoolFlamerEnemiesParent;
    /// <summary>
    /// StartSurvival reads its childCount to build the boss pool, so it has to be set before
    /// survival starts.
    /// </summary>
    [HideInInspector]
    public Transform PoolBossParent;

    /// <summary>
    /// Renderer that ShowIconGo blinks when an area is cleared.
    /// </summary>
    public MeshRenderer iconGo;

    /// <summary>
    /// Set by OtherPlayerFinishedShoppingRPC when the other peer leaves the shop.
    /// </summary>
    public bool otherPlayerFinishedShopping = false;

    public TextMesh waveText;

    public TextMesh visitShopText;
    /// <summary>
    /// Captured in Awake. ShowWaveText resets the text to this scale and uses it as the lower clamp
    /// while the text grows.
    /// </summary>
    protected Vector3 waveTextInitialLocalScale;

    /// <summary>
    /// Pause between two spawn passes in every spawning coroutine.
    /// </summary>
    public float spawnTimeNewEnemies = 2f;
    public float spawnTimeCheck = 1f;
    /// <summary>
    /// Highest cap that IncreaseEnemyMaxCount grows toward. StartSurvival adds 3 for high detail
    /// and 3 more for split screen, so 8 can become 14.
    /// </summary>
    public int spawnEnemiesMaxTotal = 8;
    /// <summary>
    /// Spread over the cap steps: the time per step is timeToMaxEnemies divided by
    /// (spawnEnemiesMaxTotal − initialNumberMaxEnemies). With 420, 8 and 6 that is 210 seconds;
    /// with a cap of 14 it is 52.5 seconds.
    /// </summary>
    public float timeToMaxEnemies = 420f;
    /// <summary>
    /// Wait between bosses. EndEnemyWave lowers it by 3 per wave, with a floor of
    /// minTimeBossSpawnInterval. SpawnBossesDelay reads it on every loop, so the new value applies
    /// from the next wait.
    /// </summary>
    public float timeBossSpawnInterval = 30f;
    public float minTimeBossSpawnInterval = 20f;
    /// <summary>
    /// Added to AManager.difficultyLevel every timeIncreaseDifficultyLevel seconds once the cap is
    /// full. Ten steps add 0.5.
    /// </summary>
    public float difficultyRamp = 0.05f;
    public float timeToFirstEnemies = 5f;
    public float timeToWaveStart = 2f;
    public float timeIncreaseDifficultyLevel = 30f;
    /// <summary>
    /// Delay before IncreaseEnemyMaxCount begins raising the cap.
    /// </summary>
    public float timeToIncreasingEnemiesMaxNumber = 300f;


    /// <summary>
    /// Boss transforms, copied from PoolBossParent's children in StartSurvival. Their index is the
    /// boss index passed through SpawnBoss and EnemyDied.
    /// </summary>
    protected ArrayList poolBoss;
    /// <summary>
    /// Last boss index that was spawned. The boss pickers reject this index, so the same boss is
    /// not chosen twice in a row.
    /// </summary>
    protected int currentBossIndex;
    protected int spawnedBossEnemies;
    protected int bossPoolCount;
    /// <summary>
    /// Slot i is true while boss i is free. Like the other availability arrays it holds 20 flags,
    /// so pool indexes run from 0 to 19.
    /// </summary>
    protected bool[] availableBosses = { true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true };

    protected int waveMaxEnemiesInitial = 20;
    /// <summary>
    /// Spawn budget of the current wave, set to waveMaxEnemiesInitial + 2 × waveCurrent. Wave 1
    /// gets 22 and wave 3 gets 26.
    /// </summary>
    protected int waveMaxEnemies = 20;
    protected int waveCurrent = 1;
    /// <summary>
    /// Counts regular and boss spawns in the current wave. It only rises in non-arcade survival, so
    /// in arcade mode SpawnEnemiesSurvival's loop condition stays true.
    /// </summary>
    protected int waveEnemiesSpawned;
    protected float timeCheckIncreaseEnemiesMaxNumber;
    /// <summary>
    /// Play time saved in the "PPS_TimeLevel" pref and added to timeSinceLevelLoad. Achievement
    /// thresholds and enemy type unlocks therefore carry over a reload.
    /// </summary>
    protected float timeOnLevelLoad;
    protected float timeBossSpawnIntervalInitial;
    /// <summary>
    /// In survival, PickSpawnPoint shrinks the spawn distance to this value × (1 − difficulty),
    /// clamped between 26 and 50. Difficulty 0.3 gives 35; difficulty 0.5 gives 25, which clamps to
    /// 26.
    /// </summary>
    protected float maxSpawnPointDistanceInitital = 50f;
    protected bool bossActive = false;
    protected bool achievement10minsUnlocked = false;
    protected bool achievement30minsUnlocked = false;
    /// <summary>
    /// Set by SpawnBossesDelay once per interval and cleared when a wave boss spawns, which limits
    /// wave mode to one boss per interval.
    /// </summary>
    protected bool canSpawnBosses = false;
    /// <summary>
    /// True until the enemy cap is full. While a boss is active it stops all regular spawns;
    /// afterwards at most one regular enemy is added per pass.
    /// </summary>
    protected bool bossComesSolo = true;
    /// <summary>
    /// Decides whether SetAreaCleared plays the blinking icon; SetCurrentGo sets it.
    /// </summary>
    protected bool showGoCurrent = true;

    /// <summary>
    /// Availability flags per pooled type, indexed like the matching pool ArrayList; true means the
    /// slot is free to spawn.
    /// </summary>
    protected bool[] availableKamikazes = { true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true };
    protected bool[] availableShooters = { true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true };
    protected bool[] availableFlamers = { true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true };
    protected bool[] availableBombers = { true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true };

    /// <summary>
    /// Found by tag in Awake. Every pause, shop, loading-screen and player RPC forwards to it.
    /// </summary>
    private MainController mainController;
    public MainController CachedMainController {
        get {return mainController;}
    }

    protected EnemySpawnChance spawnChance;

    /// <summary>
    /// Set at the start of DelayedStart, which runs only in area mode.
    /// </summary>
    protected bool additiveLevelLoaded = false;
    public bool AdditiveLevelLoaded {
        get {
            return additiveLevelLoaded;
        }
    }

    /// <summary>
    /// False while the current area's key enemies are still counted. SetAreaCleared sets it, and
    /// setCurrentRespawnPoint and DelayedStart clear it.
    /// </summary>
    protected bool areaCleared;
    protected Transform currentRespawnPoint;
    /// <summary>
    /// First child of the next respawn point; it holds players back until the area is cleared.
    /// </summary>
    protected Transform nextInvisibleWall;
    protected Transform nextRespawnPoint;
    protected int currentRespawnPointIndex;
    /// <summary>
    /// Index into the sorted respawnPointsList. It falls back to 0 when no point lies further
    /// ahead.
    /// </summary>
    protected int nextRespawnPointIndex = 1;

    public float BestLevelCompleteTime {
        get {
            return bestLevelCompleteTime;
        }
    }
        
    protected int waveEnemiesKilled;
    /// <summary>
    /// Index returned by the previous PickSpawnPoint call, or −1 before the first call. It stops
    /// the same position being picked twice in a row.
    /// </summary>
    protected int oldSelectedSpawnPoint = -1;
    /// <summary>
    /// Number of entries in enemyRespawnPointsList. SpawnEnemies only spawns while it is above
    /// zero.
    /// </summary>
    protected int spawnPositionsNumber = 0;
    protected int kamikazePoolCount = 0;
    protected int shootingPoolCount = 0;
    protected int bomberPoolCount = 0;
    protected int flamerPoolCount = 0;
    /// <summary>
    /// Shared loop counter for the pool and spawn point copy loops.
    /// </summary>
    protected int j;
    protected int currentKamikazeIndex;
    protected int currentShootingIndex;
    protected int currentBomberIndex;
    protected int currentFlamerIndex;
    protected int spawnedKamikazeEnemies;
    protected int spawnedShootingEnemies;
    protected int spawnedBomberEnemies;
    protected int spawnedFlamerEnemies;
    /// <summary>
    /// Live non-boss pooled enemies. Spawns raise it and EnemyDied lowers it; each pass spawns up
    /// to spawnEnemiesMaxCurrent minus this value.
    /// </summary>
    protected int totalSpawnedEnemies;
    /// <summary>
    /// Starting cap. StartSpawn sets it to 2, or 4 on hard, and doubles it in co-op, so hard co-op
    /// gives 8. StartLevelSimple sets it to 6 before survival starts.
    /// </summary>
    protected int initialNumberMaxEnemies = 1;
    protected int spawnEnemiesMaxCurrent;
    protected float nextInvisibleWallZ;
    /// <summary>
    /// Wall z is the next respawn point's z minus this offset, so a point at z 120 places the wall
    /// at 115.5.
    /// </summary>
    protected float nextInvisibleWallZOffset = 4.5f;
    protected float enemyPositionZ;
    /// <summary>
    /// Radius of the random offset around a spawn position; setSpawnChance overrides it.
    /// </summary>
    protected float spawnRadius = 1;
    /// <summary>
    /// Spawn positions closer than this to a player are rejected; 18 is compared as 324 squared.
    /// </summary>
    protected float visibleDistanceToPlayer = 18f;   
    /// <summary>
    /// Spawn positions farther than this from the relevant player are rejected; PickSpawnPoint
    /// rewrites it in survival.
    /// </summary>
    protected float maxSpawnPointDistance = 35f;
    /// <summary>
    /// Scratch list in SpawnEnemies that holds the enemy types whose random roll passed, for one
    /// spawn slot.
    /// </summary>
    protected ArrayList spawnEnemiesBestChance;
    protected ArrayList poolKamikazeEnemies;
    protected ArrayList poolShootingEnemies;
    protected ArrayList poolBomberEnemies;
    protected ArrayList poolFlamerEnemies;

    /// <summary>
    /// Set at the end of EndEnemyWave. On a client, WaveAttack waits for it, because the server's
    /// WaveEndedRPC runs EndEnemyWave there.
    /// </summary>
    private bool waveEnded;

    /// <summary>
    /// Static flag set by OtherPlayerStartedLevelRPC and polled by WaitForOtherPlayerToStartLevel.
    /// CS_LoadLevel and CS_HidePlayerCharacters clear it so the next level waits again.
    /// </summary>
    public static bool otherPlayerFinishedLoading = false;

    [RPC]
    public void ResumeControllingRemoteRPC() {
        // Remote request to give control of player two back.
        mainController.PlayerTwoController.ResumeControllingPlayer();
    }

    /// <summary>
    /// Raises both of AManager's kill counters for a destroyed damage receiver.
    /// </summary>
    public void AddKilledDamageReceiver(){
        AManager.instance.KilledDamageReceivers++;
        AManager.TotalKilledEnemies++;
    }
   
    public void AddEnemy(GameObject enemy) {
        enemiesList.Add(enemy);
    }

    public void RemoveEnemy(GameObject enemy) {
        enemiesList.Remove(enemy);
    }

    public void AddKeyEnemy(GameObject enemy) {
        keyEnemiesList.Add(enemy);
    }

    public void SetCurrentGo(bool value) {
        showGoCurrent = value;
    }

    public void RemoveKeyEnemy(GameObject enemy) {
        keyEnemiesList.Remove(enemy);
    }

    /// <summary>
    /// Removes every enemy lying below Zlimit in z. Both lists are walked through the temp copy so
    /// removal does not break the loop. In network games only the server acts: it broadcasts
    /// RemoveEnemyFromListsByNetworkIDRPC, with a flag saying which list, and calls NetworkDestroy.
    /// Clients do nothing here. Offline the enemy is removed and destroyed directly. Pooled enemies
    /// are handled afterwards by DeactivateSpawnedEnemiesParam.
    /// </summary>
    public void DestroyEnemiesBelowZ(float Zlimit) {
        tempEnemiesList.Clear();
        tempEnemiesList.AddRange(enemiesList);
        foreach (GameObject en in tempEnemiesList) {
            if (en != null) {
                if (en.transform.position.z < Zlimit) {
                    if (Utils.IsNetworkGame) {
                        if (Network.isServer) {
                            BaseDestructable tempBaseDestructable = (BaseDestructable)en.GetComponent(typeof(BaseDestructable));
                            networkView.RPC("RemoveEnemyFromListsByNetworkIDRPC", RPCMode.All, tempBaseDestructable.NetworkID, false);
                            tempBaseDestructable.NetworkDestroy();
                        }
                    } else {
                        enemiesList.Remove(en.gameObject);
                        Object.Destroy(en.gameObject);
                    }
                }
            }
        }
        tempEnemiesList.Clear();
        tempEnemiesList.AddRange(keyEnemiesList);
        foreach (GameObject en in tempEnemiesList) {
            if (en.transform.position.z < Zlimit) {
                if (Utils.IsNetworkGame) {
                    if (Network.isServer) {
                        BaseDestructable tempBaseDestructable = (BaseDestructable)en.GetComponent(typeof(BaseDestructable));
                        networkView.RPC("RemoveEnemyFromListsByNetworkIDRPC", RPCMode.All, tempBaseDestructable.NetworkID, true);
                        tempBaseDestructable.NetworkDestroy();
                    }
                } else {
                    keyEnemiesList.Remove(en.gameObject);
                    Object.Destroy(en.gameObject);
                }
            }
        }
        // Pooled enemies are not destroyed but returned to their pools. This only has an effect on
        // a network server.
        DeactivateSpawnedEnemiesParam(ref spawnedKamikazeEnemies, ref availableKamikazes, poolKamikazeEnemies, Zlimit, SpawnEnemyType.EnemyDemolition);
        DeactivateSpawnedEnemiesParam(ref spawnedShootingEnemies, ref availableShooters, poolShootingEnemies, Zlimit, SpawnEnemyType.EnemyShooting);
        DeactivateSpawnedEnemiesParam(ref spawnedBomberEnemies, ref availableBombers, poolBomberEnemies, Zlimit, SpawnEnemyType.EnemyBomber);
        DeactivateSpawnedEnemiesParam(ref spawnedFlamerEnemies, ref availableFlamers, poolFlamerEnemies, Zlimit, SpawnEnemyType.EnemyFlamer);
    }

    /// <summary>
    /// For each pool slot flagged in use whose enemy lies below minZLimit, the server broadcasts
    /// CS_DeactivateEnemyByNetworkID with the type and slot index. Each peer then deactivates the
    /// enemy and frees the slot through EnemyDied. The ref counter and flag array are not changed
    /// here; offline the method changes nothing.
    /// </summary>
    public void DeactivateSpawnedEnemiesParam(ref int spawnedEnemies, ref bool[] available, ArrayList enemiesPool, float minZLimit, SpawnEnemyType enemyType) {
        int count = enemiesPool.Count;
        for (int i = 0; i < count; i++) {
            if (!available[i]) {
                BaseDestructable tempBaseDestructable = (BaseDestructable)((Transform)enemiesPool[i]).GetComponent(typeof(BaseDestructable));
                if (tempBaseDestructable.transform.position.z < minZLimit) {
                    if (Utils.IsNetworkGame && Network.isServer) {
                        networkView.RPC("CS_DeactivateEnemyByNetworkID", RPCMode.All, tempBaseDestructable.NetworkID, (int)enemyType, i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Frees a pool slot and lowers the counters. Callers pass the pool index that was given to
    /// Activate. Kills count toward the wave only in non-arcade survival. Bosses skip
    /// totalSpawnedEnemies because SimpleBossSpawn never raised it.
    /// </summary>
    public void EnemyDied(int enemyIndex, SpawnEnemyType enemyType) {
        if(!AManager.ArcadeMode && AManager.instance.SurvivalMode){
            waveEnemiesKilled++;
        }

        if (enemyType != SpawnEnemyType.EnemyBoss) {
            totalSpawnedEnemies--;
        }
        switch (enemyType) {
            case SpawnEnemyType.EnemyBomber:
                availableBombers[enemyIndex] = true;
                spawnedBomberEnemies--;
                break;
            case SpawnEnemyType.EnemyBoss:
                availableBosses[enemyIndex] = true;
                spawnedBossEnemies--;
                // bossActive stays true until the last spawned boss has died, which keeps regular
                // spawning limited during that time.
                if(spawnedBossEnemies == 0){
                    bossActive = false;
                }
                break;
            case SpawnEnemyType.EnemyDemolition:
                availableKamikazes[enemyIndex] = true;
                spawnedKamikazeEnemies--;
                break;
            case SpawnEnemyType.EnemyFlamer:
                availableFlamers[enemyIndex] = true;
                spawnedFlamerEnemies--;
                break;
            case SpawnEnemyType.EnemyShooting:
                availableShooters[enemyIndex] = true;
                spawnedShootingEnemies--;
                break;
        }
    }

    /// <summary>
    /// Sets the type chances and spawn radius for an area. The cap becomes the smaller of the
    /// starting cap and the area limit, so a starting cap of 2 and a limit of 1 give 1.
    /// </summary>
    public void setSpawnChance(EnemySpawnChance enemySpawnChance, float spawnMaxRandomRadius, int maxEnemiesToSpawnAtRespawnPoint) {
        spawnRadius = spawnMaxRandomRadius;
        spawnChance = enemySpawnChance;
        spawnEnemiesMaxCurrent = Mathf.Min(initialNumberMaxEnemies, maxEnemiesToSpawnAtRespawnPoint);
    }

    /// <summary>
    /// Moves the checkpoint, but only when respawnPoint is one of the sorted points. The index is
    /// saved to "PP_CurrentRespawn" so DelayedStart resumes there after a reload. Spawn positions
    /// are rebuilt from the new point, enemies more than 2 units behind it are removed by
    /// non-clients, and the area reopens with a new wall ahead.
    /// </summary>
    public void setCurrentRespawnPoint(Transform respawnPoint) {
        int count = respawnPointsList.Length;
        for (int i = 0; i < count; i++) {
            if (respawnPointsList[i] == respawnPoint) {
                currentRespawnPoint = respawnPoint;
                currentRespawnPointIndex = i;
                EPP.SetInt("PP_CurrentRespawn", currentRespawnPointIndex);
                SetEnemySpawnPoints();
                // If we are not starting the game by connecting to the servers..
                if (!Utils.IsNetworkGame || !Network.isClient) {
                    DestroyEnemiesBelowZ(currentRespawnPoint.transform.position.z - 2f);
                }
                areaCleared = false;
                SetNextRespawnPoint(PlayerStaysInTheSameArea);
                break;
            }
        }
    }

	/// <summary>
	/// Tints the shared desert material for day or night, then loads the environment scene
	/// additively. Survival always loads the named survival scene with the day tint. Otherwise the
	/// level number comes from "PP_CurrentLevel", with the argument as default, and is used as the
	/// build index. Levels 2, 5, 7 and 8 get the night color. Changing the Material asset affects
	/// every renderer that shares it.
	/// </summary>
	public void LoadEnvironmentLevel (int aDebugLevelToLoad) {
        if (survivalMode) {
            if (MaterialDesertDayNight) {
                MaterialDesertDayNight.color = colorMaterialDay;
            }
            Application.LoadLevelAdditive("Desert_Survival");
        }
        else {
            int aLevelToLoad = EPP.GetInt("PP_CurrentLevel", aDebugLevelToLoad);
            switch (aLevelToLoad) {
                case 1:
                    if (MaterialDesertDayNight) {
                        MaterialDesertDayNight.color = colorMaterialDay;
                    }
                    break;
                case 2:
                    if (MaterialDesertDayNight) {
                        MaterialDesertDayNight.color = colorMaterialNight;
                    }
                    break;
                case 3:
                    if (MaterialDesertDayNight) {
                        MaterialDesertDayNight.color = colorMaterialDay;
                    }
                    break;
                case 4:
                    if (MaterialDesertDayNight) {
                        MaterialDesertDayNight.color = colorMaterialDay;
                    }
                    break;
                case 5:
                    if (MaterialDesertDayNight) {
                        MaterialDesertDayNight.color = colorMaterialNight;
                    }
                    break;
                case 6:
                    if (MaterialDesertDayNight) {
                        MaterialDesertDayNight.color = colorMaterialDay;
                    }
                    break;
                case 7:
                    if (MaterialDesertDayNight) {
                        MaterialDesertDayNight.color = colorMaterialNight;
                    }
                    break;
                case 8:
                    if (MaterialDesertDayNight) {
                        MaterialDesertDayNight.color = colorMaterialNight;
                    }
                    break;
                default:
                    if (MaterialDesertDayNight) {
                        MaterialDesertDayNight.color = colorMaterialDay;
                    }
                    break;
            }
            Application.LoadLevelAdditive(aLevelToLoad);            
        }
	}

    public Material MaterialSand;
    public Material MaterialRoadCliff;
    public Material MaterialDesertAll;
    public Material MaterialSurvivalArena;
    public Material MaterialSurvivalArenaCanyons;
    public Material MaterialSandNight;
    public Material MaterialRoadCliffNight;
    public Shader VertexColoredShader;

	/// <summary>
	/// Ends all enemies. Each non-null regular enemy gets "AutoKill". Key enemies are
	/// network-destroyed by non-clients. In each pool, active entries get "AutoKill" and inactive
	/// entries are destroyed by non-clients. StopAllCoroutines then halts every spawning,
	/// activation and wave loop running on this component.
	/// </summary>
	public void AutoKillEnemies () {
        tempEnemiesList.Clear();
        tempEnemiesList.AddRange(enemiesList);
        foreach (GameObject en in tempEnemiesList) {
            if (en != null) {
                en.SendMessage("AutoKill", SendMessageOptions.DontRequireReceiver);
            }
        }
        tempEnemiesList.Clear();
        tempEnemiesList.AddRange(keyEnemiesList);
        foreach (GameObject en in tempEnemiesList) {
            if (!Utils.IsNetworkGame || !Network.isClient) {
                en.GetComponent<BaseDestructable>().NetworkDestroy();
            }
        }
        //Bombers...
        foreach (Transform en in poolBomberEnemies) {
            if (en) {
                if (en.gameObject.active) {
                    en.SendMessage("AutoKill", SendMessageOptions.DontRequireReceiver);
                } else if (!Utils.IsNetworkGame || !Network.isClient) {
                    en.GetComponent<BaseDestructable>().NetworkDestroy();
                }
            }
        }
        //Flamers...
        foreach (Transform en in poolFlamerEnemies) {
            if (en) {
                if (en.gameObject.active) {
                    en.SendMessage("AutoKill", SendMessageOptions.DontRequireReceiver);
                } else if (!Utils.IsNetworkGame || !Network.isClient) {
                    en.GetComponent<BaseDestructable>().NetworkDestroy();
                }
            }
        }
        //Kamikazes...
        foreach (Transform en in poolKamikazeEnemies) {
            if (en) {
                if (en.gameObject.active) {
                    en.SendMessage("AutoKill", SendMessageOptions.DontRequireReceiver);
                } else if (!Utils.IsNetworkGame || !Network.isClient) {
                    en.GetComponent<BaseDestructable>().NetworkDestroy();
                }
            }
        }
        //Shooters...
        foreach (Transform en in poolShootingEnemies) {
            if (en) {
                if (en.gameObject.active) {
                    en.SendMessage("AutoKill", SendMessageOptions.DontRequireReceiver);
                } else if (!Utils.IsNetworkGame || !Network.isClient) {
                    en.GetComponent<BaseDestructable>().NetworkDestroy();
                }
            }
        }
        // Stops the spawn and wave coroutines so nothing respawns after the kill.
        StopAllCoroutines();
	}

    public Transform GetCurrentRespawnPoint() {
        return currentRespawnPoint;
    }

    /// <summary>
    /// Returns the pool transform that was chosen, or null if the caller is a network client, the
    /// type is a boss, or the pool has no free slot. On a network server the returned transform has
    /// not been moved yet; the broadcast CS_SpawnEnemyByNetworkID places it on each peer.
    /// </summary>
    public Transform SpawnEnemyAtPosition(Vector3 enemySpawnPosition, SpawnEnemyType enemyType) {
        Transform spawnedEnemy = null;
        if (!Utils.IsNetworkGame || !Network.isClient) {
            switch (enemyType) {
                case SpawnEnemyType.EnemyDemolition:
                    SpawnEnemiesParam(ref spawnedKamikazeEnemies, kamikazePoolCount, ref currentKamikazeIndex, ref availableKamikazes, poolKamikazeEnemies, enemySpawnPosition, ref spawnedEnemy, SpawnEnemyType.EnemyDemolition);
                    break;
                case SpawnEnemyType.EnemyShooting:
                    SpawnEnemiesParam(ref spawnedShootingEnemies, shootingPoolCount, ref currentShootingIndex, ref availableShooters, poolShootingEnemies, enemySpawnPosition, ref spawnedEnemy, SpawnEnemyType.EnemyShooting);
                    break;
                case SpawnEnemyType.EnemyBomber:
                    SpawnEnemiesParam(ref spawnedBomberEnemies, bomberPoolCount, ref currentBomberIndex, ref availableBombers, poolBomberEnemies, enemySpawnPosition, ref spawnedEnemy, SpawnEnemyType.EnemyBomber);
                    break;
                case SpawnEnemyType.EnemyFlamer:
                    SpawnEnemiesParam(ref spawnedFlamerEnemies, flamerPoolCount, ref currentFlamerIndex, ref availableFlamers, poolFlamerEnemies, enemySpawnPosition, ref spawnedEnemy, SpawnEnemyType.EnemyFlamer);
                    break;
            }
        }
        return spawnedEnemy;
    }

    public Dictionary<int, BaseDestructable> DestructablesDictionary
    {
        get {return destructablesDictionary;}
    }

    public Dictionary<int, BaseTrigger> TriggersDictionary
    {
        get {return triggersDictionary;}
    }
    
    /// <summary>
    /// Re-enables RPC sending on group 0, which CS_LoadLevel turns off before a scene change. It
    /// then reads the survival pref, sets default chances that spawn only shooters, and creates the
    /// lists and dictionaries every other method uses.
    /// </summary>
    protected void Awake() {
        Network.SetSendingEnabled(0, true);

        survivalMode = EPP.GetInt("PPS_Survival_Mode", DebugSurvivalMode) == 1;
        waveTextInitialLocalScale = waveText.transform.localScale;
        spawnChance = new EnemySpawnChance();
        spawnChance.Demolition = 0.0f;
        spawnChance.Shooter = 1.0f;
        spawnChance.Bomber = 0.0f;
        spawnChance.Flamer = 0.0f;
        spawnEnemiesBestChance = new ArrayList();
        enemiesList = new List<GameObject>();
        keyEnemiesList = new List<GameObject>();
        tempEnemiesList = new List<GameObject>();
        destructablesDictionary = new Dictionary<int, BaseDestructable>();
        triggersDictionary = new Dictionary<int, BaseTrigger>();       

        mainController = (MainController)GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));
        if (!mainController) {
            Debug.LogError("mainController not initialized in AManager");
        }
    }

    /// <summary>
    /// Orders the array by ascending z by swapping whenever the entry at j lies further ahead than
    /// the one at i. For example [30,10,20] becomes [10,30,20] at i=1 and [10,20,30] at i=2.
    /// </summary>
    protected void SortRespawnPointList() {
        int count = respawnPointsList.Length;
        for (int i = 0; i < count; i++) {
            for (int j = 0; j < count; j++) {
                if (respawnPointsList[j].position.z > respawnPointsList[i].position.z) {
                    Transform tempTransform = respawnPointsList[i];
                    respawnPointsList[i] = respawnPointsList[j];
                    respawnPointsList[j] = tempTransform;
                }            
            }
        }
    }

    /// <summary>
    /// Sets up survival. It raises the cap for high detail and split screen, copies all five pools,
    /// and restores the saved cap and difficulty. Arcade mode then runs continuous spawning plus
    /// timed bosses; otherwise it resumes the saved wave and runs WaveAttack. IncreaseEnemyMaxCount
    /// runs in both modes.
    /// </summary>
    protected void StartSurvival() {
        if(AManager.HighDetail){
            spawnEnemiesMaxTotal +=3;
        }

        if(AManager.instance.SplitScreen){
            spawnEnemiesMaxTotal +=3;
        }

        waveText.gameObject.active = false;

        // Saved play time; it shifts the achievement times and type unlock times.
        timeOnLevelLoad = EPP.GetFloat("PPS_TimeLevel", 0.0f);
        spawnPositionsNumber = enemyRespawnPointsList.Length;
        kamikazePoolCount = PoolKamikazeEnemiesParent.childCount;
        shootingPoolCount = PoolShootingEnemiesParent.childCount;
        flamerPoolCount = PoolFlamerEnemiesParent.childCount;
        bomberPoolCount = PoolBomberEnemiesParent.childCount;
        bossPoolCount = PoolBossParent.childCount;

        poolKamikazeEnemies = new ArrayList(kamikazePoolCount);
        for (j = 0; j < kamikazePoolCount; j++) {
            poolKamikazeEnemies.Add(PoolKamikazeEnemiesParent.GetChild(j));
        }
        poolShootingEnemies = new ArrayList(shootingPoolCount);
        for (j = 0; j < shootingPoolCount; j++) {
            poolShootingEnemies.Add(PoolShootingEnemiesParent.GetChild(j));
        }
        poolBomberEnemies = new ArrayList(bomberPoolCount);
        for (j = 0; j < bomberPoolCount; j++) {
            poolBomberEnemies.Add(PoolBomberEnemiesParent.GetChild(j));
        }
        poolFlamerEnemies = new ArrayList(flamerPoolCount);
        for (j = 0; j < flamerPoolCount; j++) {
            poolFlamerEnemies.Add(PoolFlamerEnemiesParent.GetChild(j));
        }

        poolBoss = new ArrayList(bossPoolCount);
        for (j = 0; j < bossPoolCount; j++) {
            poolBoss.Add(PoolBossParent.GetChild(j));
        }

        // Saved before waves shorten the interval, so EndEnemyWave always computes from the
        // starting value.
        timeBossSpawnIntervalInitial = timeBossSpawnInterval;
        
        // Restores the cap saved from the previous run, with the starting cap as default; a saved
        // value below the starting cap is raised to it.
        spawnEnemiesMaxCurrent = EPP.GetInt("PPS_SpawnEnemiesCurrent", initialNumberMaxEnemies);

        if (spawnEnemiesMaxCurrent < initialNumberMaxEnemies) {
            spawnEnemiesMaxCurrent = initialNumberMaxEnemies;
            AManager.enemiesMaxSpawnCurrent = spawnEnemiesMaxCurrent;
        }

        // Restored difficulty. PickSpawnPoint uses it to pull spawn positions closer.
        AManager.difficultyLevel = EPP.GetFloat("PPS_CurrentDifficulty", 0.0f);

        if (initialNumberMaxEnemies > spawnEnemiesMaxTotal) {
            Debug.LogError("SURVIVAL: initialNumberMaxEnemies > spawnEnemiesMaxTotal");
        }

        // Seconds per +1 cap step. With a cap of 8 and a start of 6 that is 420/2 = 210.
        timeCheckIncreaseEnemiesMaxNumber = timeToMaxEnemies / (spawnEnemiesMaxTotal - initialNumberMaxEnemies);

        if(AManager.ArcadeMode){
            StartCoroutine(IncreaseEnemyMaxCount());
            StartCoroutine(SpawnEnemiesSurvival());
            StartCoroutine(SpawnBosses());
        }else{
            StartCoroutine(IncreaseEnemyMaxCount());
            waveCurrent = EPP.GetInt("PPS_CurrentWave", 1);
            AManager.CurrentWave = waveCurrent;
            
            StartCoroutine(WaveAttack());
        }

    }

    /// <summary>
    /// Activates regular and key enemies whose z is less than activateDistance ahead of the
    /// furthest player; this includes every enemy behind that player. Enemies further ahead are
    /// deactivated. SetAreaCleared calls it after the wall moves.
    /// </summary>
    protected void ActivateEnemiesInFront() {
        float maxZCoord = AManager.instance.playerList.PlayerMaxZCoord();
        int count = enemiesList.Count;
        for (int i = 0; i < count; i++) {
            GameObject currentEnemy = enemiesList[i];
            if (currentEnemy != null) {
                enemyPositionZ = currentEnemy.transform.position.z;
                if (enemyPositionZ - maxZCoord < activateDistance) {
                    if (!currentEnemy.active) {
                        SetEnemyActive(currentEnemy, true);
                    }
                } else {
                    if (currentEnemy.active) {
                        SetEnemyActive(currentEnemy, false);
                    }
                }
            }
        }
        int keyCount = keyEnemiesList.Count;
        for (int i = 0; i < keyCount; i++) {
            GameObject currentKeyEnemy = keyEnemiesList[i];
            enemyPositionZ = currentKeyEnemy.transform.position.z;
            if (enemyPositionZ - maxZCoord < activateDistance) {
                if (!currentKeyEnemy.active) {
                    SetEnemyActive(currentKeyEnemy, true);
                }
            } else {
                if (currentKeyEnemy.active) {
                    SetEnemyActive(currentKeyEnemy, false);
                }
            }
        }
    }

    /// <summary>
    /// Starts area-mode spawning. currentRespawnPoint must already be set (DelayedStart does this),
    /// because SetEnemySpawnPoints reads its children. Bosses are not pooled here.
    /// </summary>
    protected void StartSpawn() {
        if(AManager.HardDifficulty){
            initialNumberMaxEnemies = 4;
        }else{
            initialNumberMaxEnemies = 2;
        }
        //Add a little more enemies (Load is heavier)
        if (AManager.instance.COOP) {
            initialNumberMaxEnemies *= 2;
        }
        spawnEnemiesMaxCurrent = initialNumberMaxEnemies;

        SetEnemySpawnPoints();

        kamikazePoolCount = PoolKamikazeEnemiesParent.childCount;
        shootingPoolCount = PoolShootingEnemiesParent.childCount;
        flamerPoolCount = PoolFlamerEnemiesParent.childCount;
        bomberPoolCount = PoolBomberEnemiesParent.childCount;

        poolKamikazeEnemies = new ArrayList(kamikazePoolCount);
        for (j = 0; j < kamikazePoolCount; j++) {
            poolKamikazeEnemies.Add(PoolKamikazeEnemiesParent.GetChild(j));
        }
        poolShootingEnemies = new ArrayList(shootingPoolCount);
        for (j = 0; j < shootingPoolCount; j++) {
            poolShootingEnemies.Add(PoolShootingEnemiesParent.GetChild(j));
        }
        poolBomberEnemies = new ArrayList(bomberPoolCount);
        for (j = 0; j < bomberPoolCount; j++) {
            poolBomberEnemies.Add(PoolBomberEnemiesParent.GetChild(j));
        }
        poolFlamerEnemies = new ArrayList(flamerPoolCount);
        for (j = 0; j < flamerPoolCount; j++) {
            poolFlamerEnemies.Add(PoolFlamerEnemiesParent.GetChild(j));
        }

        StartCoroutine(SpawnEnemies());
    }

    /// <summary>
    /// Takes the first child of the current respawn point as the holder of spawn positions. This is
    /// the same child that SetNextRespawnPoint turns on as that point's wall. Each child of the
    /// holder becomes one spawn position.
    /// </summary>
    protected void SetEnemySpawnPoints() {
        Transform headPoints = currentRespawnPoint.GetChild(0);
        enemyRespawnPointsList = new Transform[headPoints.childCount];
        for (j = 0; j < headPoints.childCount; j++) {
            enemyRespawnPointsList[j] = headPoints.GetChild(j);
        }
        spawnPositionsNumber = headPoints.childCount;
    }

    /// <summary>
    /// Returns the index of the closest respawn point strictly ahead of respawnZToCheck in z, or −1
    /// if there is none. With z values [0,50,120] and a check at 50 it returns 2; with a check at
    /// 120 it returns −1. Gaps of 10000 or more are never chosen.
    /// </summary>
    protected int FindNextRespawnPoint(float respawnZToCheck) {
        int count = respawnPointsList.Length;
        int index = -1;
        float difference = 10000f;
        for (int i = 0; i < count; i++) {
            float coord = respawnPointsList[i].position.z;
            if (coord > respawnZToCheck && (coord - respawnZToCheck) < difference) {
                difference = coord - respawnZToCheck;
                index = i;
            }
        }
        return index;
    }

    /// <summary>
    /// With two players, a position is rejected if it lies behind both players in z, within
    /// visibleDistanceToPlayer of either player, or beyond maxSpawnPointDistance from both.
    /// Otherwise the closest player decides: the position is rejected if it is too near, too far,
    /// or behind that player. All distances are compared squared.
    /// </summary>
    private bool ValidSpawnPoint(Vector3 spawnPointPosition) {
        bool result = true;
        if (AManager.instance.playerList.Count == 2) {
            Vector3 p1 = AManager.instance.playerList[0].position;
            Vector3 p2 = AManager.instance.playerList[1].position;
            if (spawnPointPosition.z < Mathf.Min(p1.z, p2.z)) {
                result = false;
            }
            if ((p1 - spawnPointPosition).sqrMagnitude < visibleDistanceToPlayer * visibleDistanceToPlayer) {
                result = false;
            }
            if ((p2 - spawnPointPosition).sqrMagnitude < visibleDistanceToPlayer * visibleDistanceToPlayer) {
                result = false;
            }            
            if ((p1 - spawnPointPosition).sqrMagnitude > maxSpawnPointDistance * maxSpawnPointDistance) {
                if ((p2 - spawnPointPosition).sqrMagnitude > maxSpawnPointDistance * maxSpawnPointDistance) {
                    result = false;
                }
            }            
        } else {
            Transform closestPlayer = AManager.instance.playerList.GetClosest(spawnPointPosition, false);
            if ((spawnPointPosition - closestPlayer.position).sqrMagnitude < visibleDistanceToPlayer * visibleDistanceToPlayer
                || (spawnPointPosition - closestPlayer.position).sqrMagnitude > maxSpawnPointDistance * maxSpawnPointDistance
                || spawnPointPosition.z < closestPlayer.position.z) {
                result = false;
            }
        }
        return result;
    }

    /// <summary>
    /// Draws random spawn indexes until one is valid and differs from the previous pick. After 21
    /// failed redraws it gives up and returns 0 in survival or −1 otherwise; callers skip −1. With
    /// a single spawn position, every call after the first ends in this fallback, because the only
    /// index always equals the previous pick.
    /// </summary>
    private int PickSpawnPoint() {
        int pickedPosition = Random.Range(0, spawnPositionsNumber);
        
        if (survivalMode) {
            // Higher difficulty lowers the maximum spawn distance; the lower bound keeps it 8
            // units above the visibility distance.
            maxSpawnPointDistance = maxSpawnPointDistanceInitital - AManager.difficultyLevel * maxSpawnPointDistanceInitital;
            maxSpawnPointDistance = Mathf.Clamp(maxSpawnPointDistance, visibleDistanceToPlayer + 8f, maxSpawnPointDistanceInitital);
        }
        
        int numberOfChecks = 0;
        Transform currentSpawnPoint = enemyRespawnPointsList[pickedPosition];
        while (!ValidSpawnPoint(currentSpawnPoint.position) || pickedPosition == oldSelectedSpawnPoint) {
            pickedPosition = Random.Range(0, spawnPositionsNumber);
            currentSpawnPoint = enemyRespawnPointsList[pickedPosition];
            numberOfChecks++;
            if (numberOfChecks > 20) {
                if (survivalMode) {
                    pickedPosition = 0;
                } else {
                    pickedPosition = -1;
                }
                break;
            }
        }
        oldSelectedSpawnPoint = pickedPosition;
        return pickedPosition;
    }

    /// <summary>
    /// Applies a server spawn on this peer. It finds the pool entry whose NetworkID matches, then
    /// places, rotates and activates it, marks its slot used and raises the counters. If no entry
    /// matches, currentIndex stays −1 and nothing changes.
    /// </summary>
    private void SpawnEnemyByNetworkID(ref int spawnedEnemies, ref bool[] available, ref int currentIndex, ArrayList enemiesPool, Vector3 enemySpawnPosition, Quaternion enemySpawnRotation, int aNetworkID) {
        BaseEnemy currentEnemy = null;
        currentIndex = -1;
        
        for (int attempts = 0; attempts < enemiesPool.Count; attempts++) {
            currentEnemy = (BaseEnemy)((Transform)enemiesPool[attempts]).GetComponent(typeof(BaseEnemy));          
            if (currentEnemy.NetworkID == aNetworkID) {
                currentIndex = attempts;
                break;
            }
        }        
        if (currentIndex != -1 && currentEnemy != null) {
            currentEnemy.transform.position = enemySpawnPosition;
            currentEnemy.transform.rotation = enemySpawnRotation;
            currentEnemy.gameObject.SetActiveRecursively(true);
            currentEnemy.Activate(currentIndex);
            available[currentIndex] = false;
            spawnedEnemies++;
            
            if(!AManager.ArcadeMode && AManager.instance.SurvivalMode){
                waveEnemiesSpawned++;
            }
            totalSpawnedEnemies++;
        }
    }
    
    /// <summary>
    /// Broadcast with RPCMode.All by SpawnEnemiesParam, so the server also runs it. On a network
    /// game the counters rise here and not in SpawnEnemiesParam. The type arrives as an int and is
    /// matched against the enum values.
    /// </summary>
    [RPC]
    public void CS_SpawnEnemyByNetworkID(int spawnEnemyType, Vector3 enemySpawnPosition, Quaternion enemySpawnRotation, int aNetworkID) {
        switch (spawnEnemyType) {
            case (int)SpawnEnemyType.EnemyDemolition:
                SpawnEnemyByNetworkID(ref spawnedKamikazeEnemies, ref availableKamikazes, ref currentKamikazeIndex, poolKamikazeEnemies, enemySpawnPosition, enemySpawnRotation, aNetworkID);
                break;
            case (int)SpawnEnemyType.EnemyShooting:
                SpawnEnemyByNetworkID(ref spawnedShootingEnemies, ref availableShooters, ref currentShootingIndex, poolShootingEnemies, enemySpawnPosition, enemySpawnRotation, aNetworkID);
                break;
            case (int)SpawnEnemyType.EnemyBomber:
                SpawnEnemyByNetworkID(ref spawnedBomberEnemies, ref availableBombers, ref currentBomberIndex, poolBomberEnemies, enemySpawnPosition, enemySpawnRotation, aNetworkID);
                break;
            case (int)SpawnEnemyType.EnemyFlamer:
                SpawnEnemyByNetworkID(ref spawnedFlamerEnemies, ref availableFlamers, ref currentFlamerIndex, poolFlamerEnemies, enemySpawnPosition, enemySpawnRotation, aNetworkID);
                break;

        }
    }

    /// <summary>
    /// Takes the lowest free slot in the pool. Offline it places and activates the enemy at once,
    /// marks the slot and raises the counters. On a network server it only broadcasts
    /// CS_SpawnEnemyByNetworkID with the pool object's current rotation. Either way the chosen
    /// transform is handed back and YIELD is returned. CONTINUE is returned when no slot is free,
    /// and NOTHING when the counter has already reached poolCount.
    /// </summary>
    private int SpawnEnemiesParam(ref int spawnedEnemies, int poolCount, ref int currentIndex, ref bool[] available, ArrayList enemiesPool, Vector3 enemySpawnPosition, ref Transform aCurrentEnemyObject,  SpawnEnemyType spawnEnemyType) {
        if (spawnedEnemies < poolCount) {
            currentIndex = -1;
            
            for (int attempts = 0; attempts < poolCount; attempts++) {
   
                if (available[attempts]) {
                    currentIndex = attempts;
                    break;
                }
            }            
            if (currentIndex != -1) {
                Transform currentEnemyObject = ((Transform)enemiesPool[currentIndex]);
                
                if (Utils.IsNetworkGame) {
                    if (Network.isServer) {
                        BaseDestructable tempBaseDestructable = (BaseDestructable)((Transform)enemiesPool[currentIndex]).GetComponent(typeof(BaseDestructable));
                        networkView.RPC("CS_SpawnEnemyByNetworkID", RPCMode.All, (int)spawnEnemyType, enemySpawnPosition, currentEnemyObject.transform.rotation, tempBaseDestructable.NetworkID);
                    }
                } else {
                    currentEnemyObject.transform.position = enemySpawnPosition;
                    currentEnemyObject.gameObject.SetActiveRecursively(true);
                    available[currentIndex] = false;
                    currentEnemyObject.GetComponent<BaseEnemy>().Activate(currentIndex);
                    spawnedEnemies++;
                    if(!AManager.ArcadeMode && AManager.instance.SurvivalMode){
                        waveEnemiesSpawned++;
                    }
                    totalSpawnedEnemies++;
                }
                aCurrentEnemyObject = currentEnemyObject;
                return YIELD;
            } else {
                return CONTINUE;
            }
        }
        return NOTHING;
    }

    /// <summary>
    /// Network-server spawning at one position. Each type gets an independent 50% roll; kamikazes
    /// unlock after 60 seconds of combined time, bombers after 120 and flamers after 180. One call
    /// may spawn none of the types or up to one of each, with a 1-second wait after each.
    /// </summary>
    private IEnumerator SpawnEnemyWifiGame(float aTimeLevel, Vector3 aEnemySpawnPosition) {
        if (aTimeLevel > 60 && Random.Range(0, 2) == 1) {
            SpawnEnemyAtPosition(aEnemySpawnPosition, SpawnEnemyType.EnemyDemolition);
            yield return new WaitForSeconds(1f);
        }
        if (Random.Range(0, 2) == 1) {
            SpawnEnemyAtPosition(aEnemySpawnPosition, SpawnEnemyType.EnemyShooting);
            yield return new WaitForSeconds(1f);
        }
        if (Random.Range(0, 2) == 1 && aTimeLevel > 120) {
            SpawnEnemyAtPosition(aEnemySpawnPosition, SpawnEnemyType.EnemyBomber);
            yield return new WaitForSeconds(1f);
        }
        if (Random.Range(0, 2) == 1 && aTimeLevel > 180) {
            SpawnEnemyAtPosition(aEnemySpawnPosition, SpawnEnemyType.EnemyFlamer);
            yield return new WaitForSeconds(1f);
        }        
    }

    /// <summary>
    /// Offline spawning at one position, with the same rolls and unlocks as SpawnEnemyWifiGame, but
    /// at most one enemy per call. The while loop runs once; its breaks end the attempt at the
    /// first type that spawned (YIELD) or had no free slot (CONTINUE). A type whose counter has
    /// reached its pool size (NOTHING) lets the next type roll. If every roll fails, nothing
    /// spawns.
    /// </summary>
    private IEnumerator SpawnEnemyNonWifiGame(float aTimeLevel, Vector3 aEnemySpawnPosition) {
        int actionToTake = NOTHING;
        Transform dummyTransform = null;

        while (true) {
            if (aTimeLevel > 60 && Random.Range(0, 2) == 1) {
                actionToTake = SpawnEnemiesParam(ref spawnedKamikazeEnemies, kamikazePoolCount, ref currentKamikazeIndex, ref availableKamikazes, poolKamikazeEnemies, aEnemySpawnPosition, ref dummyTransform, SpawnEnemyType.EnemyDemolition);
                if (actionToTake == YIELD) {
                    yield return new WaitForSeconds(0.1f);
                    break;
                } else if (actionToTake == CONTINUE) {
                    break;
                }
            }
            if (Random.Range(0, 2) == 1) {
                actionToTake = SpawnEnemiesParam(ref spawnedShootingEnemies, shootingPoolCount, ref currentShootingIndex, ref availableShooters, poolShootingEnemies, aEnemySpawnPosition, ref dummyTransform, SpawnEnemyType.EnemyShooting);
                if (actionToTake == YIELD) {
                    yield return new WaitForSeconds(0.1f);
                    break;
                } else if (actionToTake == CONTINUE) {
                    break;
                }
            }
            if (Random.Range(0, 2) == 1 && aTimeLevel > 120) {
                actionToTake = SpawnEnemiesParam(ref spawnedBomberEnemies, bomberPoolCount, ref currentBomberIndex, ref availableBombers, poolBomberEnemies, aEnemySpawnPosition, ref dummyTransform, SpawnEnemyType.EnemyBomber);
                if (actionToTake == YIELD) {
                    yield return new WaitForSeconds(0.1f);
                    break;
                } else if (actionToTake == CONTINUE) {
                    break;
                }
            }
            if (Random.Range(0, 2) == 1 && aTimeLevel > 180) {
                actionToTake = SpawnEnemiesParam(ref spawnedFlamerEnemies, flamerPoolCount, ref currentFlamerIndex, ref availableFlamers, poolFlamerEnemies, aEnemySpawnPosition, ref dummyTransform, SpawnEnemyType.EnemyFlamer);
                if (actionToTake == YIELD) {
                    yield return new WaitForSeconds(0.1f);
                    break;
                } else if (actionToTake == CONTINUE) {
                    break;
                }
            }
            break;
        }
    }

    /// <summary>
    /// Survival spawning loop. After the first delay it runs while the wave budget is not used up.
    /// In arcade mode waveEnemiesSpawned never rises, so the loop runs until the coroutines are
    /// stopped.
    /// </summary>
    protected IEnumerator SpawnEnemiesSurvival() {
        yield return new WaitForSeconds(timeToFirstEnemies);
        
        while(waveEnemiesSpawned < waveMaxEnemies) {
            float timeLevel = Time.timeSinceLevelLoad + timeOnLevelLoad;

            if(!achievement10minsUnlocked && timeLevel > 600f){
                Utils.PostAchievement(Utils.Achievement.Survivalist);
                achievement10minsUnlocked = true;
            }

            if(!achievement30minsUnlocked && timeLevel > 1800){
                Utils.PostAchievement(Utils.Achievement.Elite);
                achievement30minsUnlocked = true;
            }
           
            // Fills up to the cap. For example, a cap of 6 with 4 alive gives 2. An active boss
            // drops this to 0 while bosses come solo, or to at most 1 afterwards, and the result
            // is then limited by what is left of the wave budget.
            int enemiesToSpawn = spawnEnemiesMaxCurrent - totalSpawnedEnemies;
            if(bossActive) {
                if(bossComesSolo){
                    enemiesToSpawn = 0;
                }else {
                    enemiesToSpawn = Mathf.Clamp(enemiesToSpawn, 0, 1);
                }
            }
            enemiesToSpawn = Mathf.Clamp(enemiesToSpawn, 0, waveMaxEnemies - waveEnemiesSpawned);
            
            for (int i = 0; i < enemiesToSpawn; i++) {
            
                int randomlyPickedSpawnPoint = PickSpawnPoint();
            
                // PickSpawnPoint() returns -1 outside survival when no valid spawn position is found
                if (randomlyPickedSpawnPoint != -1) {              
                    // Random point within spawnRadius of the chosen position, flattened to ground
                    // height.
                    Vector3 enemySpawnPosition = Random.insideUnitSphere * spawnRadius + enemyRespawnPointsList[randomlyPickedSpawnPoint].position;
                    enemySpawnPosition.y = 0;
                    if (Utils.IsNetworkGame) {
                        if (Network.isServer) {
                            // Only the server spawns enemies when we are connecting...
                            yield return StartCoroutine(SpawnEnemyWifiGame(timeLevel, enemySpawnPosition));
                        }
                    } else {
                        yield return StartCoroutine(SpawnEnemyNonWifiGame(timeLevel, enemySpawnPosition));
                    }
                }
            }
            yield return new WaitForSeconds(spawnTimeNewEnemies);
        }
       
    }

    /// <summary>
    /// Area-mode spawning loop; survival delegates to SpawnEnemiesSurvival. Each pass fills up to
    /// the cap. For each slot, every type rolls against its spawnChance, and one of the types that
    /// passed is picked uniformly; if none passed, that slot spawns nothing. With the Awake
    /// defaults only shooters pass. Network clients get nothing back from SpawnEnemyAtPosition.
    /// </summary>
    protected IEnumerator SpawnEnemies() {

        if (survivalMode) {
            yield return StartCoroutine(SpawnEnemiesSurvival());
        }else{
            yield return new WaitForSeconds(timeToFirstEnemies);
            while (true) {
                if (spawnPositionsNumber > 0) {
                    int enemiesToSpawn = spawnEnemiesMaxCurrent - totalSpawnedEnemies;
                

                    for (int i = 0; i < enemiesToSpawn; i++) {
                   
                        int randomlyPickedSpawnPoint = PickSpawnPoint();
                    
                        // PickSpawnPoint() returns -1 outside survival when no valid spawn position is found
                        if (randomlyPickedSpawnPoint != -1) {  
                            Vector3 enemySpawnPosition = Random.insideUnitSphere * spawnRadius + enemyRespawnPointsList[randomlyPickedSpawnPoint].position;
                            enemySpawnPosition.y = 0;
                            spawnEnemiesBestChance.Clear();
                        
                            if (Random.Range(0f, 1f) < spawnChance.Demolition) {
                                spawnEnemiesBestChance.Add(SpawnEnemyType.EnemyDemolition);
                            }
                            if (Random.Range(0f, 1f) < spawnChance.Shooter) {
                                spawnEnemiesBestChance.Add(SpawnEnemyType.EnemyShooting);
                            }
                            if (Random.Range(0f, 1f) < spawnChance.Bomber) {
                                spawnEnemiesBestChance.Add(SpawnEnemyType.EnemyBomber);
                            }
                            if (Random.Range(0f, 1f) < spawnChance.Flamer) {
                                spawnEnemiesBestChance.Add(SpawnEnemyType.EnemyFlamer);
                            }

                            int spawnableEnemiesCount = spawnEnemiesBestChance.Count;
                            if (spawnableEnemiesCount > 0) {
                                SpawnEnemyAtPosition(enemySpawnPosition, (SpawnEnemyType)(int)spawnEnemiesBestChance[Random.Range(0, spawnableEnemiesCount)]);
                            }
                        
                            // Short pause after each picked position, whether or not an enemy came
                            // out of it.
                            yield return new WaitForSeconds(0.1f);
                        }
                    }
                }
                yield return new WaitForSeconds(spawnTimeNewEnemies);
            }
        }
    }

    /// <summary>
    /// Runs once both peers have loaded. The server gives every registered destructable that has a
    /// NetworkView a freshly allocated view ID, broadcast so both peers assign the same one. Camera
    /// collider updates start for split screen and network games. Survival then builds its spawn
    /// positions and starts with a cap of 6; area mode sorts the respawn points and continues in
    /// DelayedStart.
    /// </summary>
    void StartLevelSimple(Transform respawnPointsParent) {

        if (Utils.IsNetworkGame && Network.isServer) {
            foreach (KeyValuePair<int, BaseDestructable> pair in destructablesDictionary) {
                NetworkView tempView = pair.Value.GetComponent<NetworkView>();
                if (tempView != null) {
                    NetworkViewID tempNetworkViewID = Network.AllocateViewID();
                    networkView.RPC("SetUnityNetworkViewRPC", RPCMode.All, pair.Key, tempNetworkViewID);
                }
            }
        }

        mainController.HideLoadingScreen();

        if (AManager.instance.SplitScreen || Utils.IsNetworkGame) {
            cameraMain.StartUpdatingCollidersPositions();
        }

        if (survivalMode) {
            enemyRespawnPointsList = new Transform[respawnPointsParent.childCount];
            for (j = 0; j < respawnPointsParent.childCount; j++) {
                enemyRespawnPointsList[j] = respawnPointsParent.transform.GetChild(j);
            }
            initialNumberMaxEnemies = 6;
            StartSurvival();

        } else {
            if (respawnPointsParent) {
                int respawnCount = respawnPointsParent.childCount;
                respawnPointsList = new Transform[respawnCount];
                for (j = 0; j < respawnCount; j++) {
                    respawnPointsList[j] = respawnPointsParent.transform.GetChild(j);
                }
                SortRespawnPointList();
            } else {
                Debug.LogError("Respawn points parent not found");
            }
            StartCoroutine(DelayedStart());    

        }
    }

    [RPC]
    public void OtherPlayerStartedLevelRPC() {
        // Tells this peer that the other peer reached StartLevel.
        otherPlayerFinishedLoading = true;
    }

    [RPC]
    public void CS_TriggerActivatedByServer(int customNetworkID, bool value) {
        if (triggersDictionary.ContainsKey(customNetworkID)) {
            if (Network.isServer) {
                triggersDictionary[customNetworkID].SetActivatedByPlayer(1, value);
            } else {
                triggersDictionary[customNetworkID].SetActivatedByPlayer(2, value);
            }
        } else {
            Debug.Log("C_TriggerActivatedByServer failed on trigger with ID: (" + customNetworkID + ")");
        }
    }

    [RPC]
    public void CS_TriggerActivatedByClient(int customNetworkID, bool value) {
        if (triggersDictionary.ContainsKey(customNetworkID)) {
            if (Network.isServer) {
                triggersDictionary[customNetworkID].SetActivatedByPlayer(2, value);
            } else {
                triggersDictionary[customNetworkID].SetActivatedByPlayer(1, value);
            }
        } else {
            Debug.Log("S_TriggerActivatedByClient failed on trigger with ID: (" + customNetworkID + ")");
        }
    }
    
    [RPC]
    public void DestroyOnNetworkOnBothClientAndServerAtTheSameTime(int customNetworkID) {
        if (destructablesDictionary.ContainsKey(customNetworkID)) {
            Destroy(destructablesDictionary[customNetworkID].gameObject);
            destructablesDictionary.Remove(customNetworkID);
        } else {
            Debug.Log("Tried to Destroy BaseEnemy with NetID: (" + customNetworkID + "), but he wasn't on the destructablesDictionary");
        }
    }

    [RPC]
    public void SetUnityNetworkViewRPC(int customNetworkID, NetworkViewID aViewID) {
        if (destructablesDictionary.ContainsKey(customNetworkID)) {
            BaseDestructable destructable = destructablesDictionary[customNetworkID];
            if (destructable && destructable.networkView) {
                destructable.networkView.viewID = aViewID;
                if (Network.isClient) {
                    networkView.RPC("NetworkViewIDWasInitializedOnClientForIDRPC", Utils.OtherNetworkPlayer, customNetworkID);
                } else {
                    destructable.networkViewInitializedOnServer = true;
                    if (destructable.markedForDestruction) {
                        destructable.NetworkDestroy();
                    }
                }
            }
        }
    }

    [RPC]
    public void NetworkViewIDWasInitializedOnClientForIDRPC(int customNetworkID) {
        if (destructablesDictionary.ContainsKey(customNetworkID)) {
            BaseDestructable destructable = destructablesDictionary[customNetworkID];
            destructable.networkViewInitializedOnClient = true;
            if (destructable.markedForDestruction) {
                destructable.NetworkDestroy();
            }
        }
    }

    /// <summary>
    /// Entry point once the environment is loaded. Network games register every BaseDestructable
    /// found by FindObjectsOfTypeAll, which also returns inactive ones, under its NetworkID;
    /// Dictionary.Add throws if two share an ID. The peer is then told this side started, and
    /// StartLevelSimple waits for the same message back. Offline it starts at once.
    /// </summary>
    public void StartLevel(Transform respawnPointsParent) {
        if (Utils.IsNetworkGame) {
            
                int count = 0;
                Object[] allBaseDestructables = Resources.FindObjectsOfTypeAll(typeof(BaseDestructable));
                foreach (Object tempObject in allBaseDestructables) {
                    destructablesDictionary.Add(((BaseDestructable)tempObject).NetworkID, (BaseDestructable)tempObject);
                    count++;
                }
            
            networkView.RPC("OtherPlayerStartedLevelRPC", Utils.OtherNetworkPlayer);
            StartCoroutine(WaitForOtherPlayerToStartLevel(respawnPointsParent));
            
        } else {
            StartLevelSimple(respawnPointsParent);
        }
    }

    /// <summary>
    /// Polls the static flag every frame; StartLevelSimple runs only after the other peer's
    /// OtherPlayerStartedLevelRPC arrives.
    /// </summary>
    private IEnumerator WaitForOtherPlayerToStartLevel(Transform respawnPointsParent) {
        while(otherPlayerFinishedLoading == false) {
            yield return null;
        }
        StartLevelSimple(respawnPointsParent);
    }

    /// <summary>
    /// Area-mode startup. It resumes at the saved respawn index, places the wall ahead and starts
    /// spawning. After one second, non-clients remove enemies more than 2 units behind the
    /// checkpoint and start the ActivateItems loop.
    /// </summary>
    protected IEnumerator DelayedStart() {
        additiveLevelLoaded = true; 
      
        if (respawnPointsList[0] != null) {
            currentRespawnPointIndex = EPP.GetInt("PP_CurrentRespawn", 0);
            currentRespawnPoint = respawnPointsList[currentRespawnPointIndex];
            areaCleared = false;
            SetNextRespawnPoint(PlayerStaysInTheSameArea);
        } else {
            Debug.Log("Level Status: initial respawn point not set right");
        }

        if(AManager.HardDifficulty){
            bestLevelCompleteTime *= .9f;
        }
        
        StartSpawn();
        yield return new WaitForSeconds(1f);
     
        // If we are not starting the game by connecting to the servers..
        if (!Utils.IsNetworkGame || !Network.isClient) {
            DestroyEnemiesBelowZ(currentRespawnPoint.transform.position.z - 2f);
            StartCoroutine(ActivateItems());
        }
        
    }

    /// <summary>
    /// Moves the area boundary. The true branch turns on the current point's first child and the
    /// next point's wall, then sets the camera's back limit at the current point and its front
    /// respawn limit. The false branch finds the point after nextRespawnPoint, turns the old wall
    /// off, and takes the new wall without turning it on. Both branches set the camera front limit
    /// to wall z − cameraFrontConstrain; for example a point at z 120 gives a wall at 115.5 and a
    /// limit of 100.5.
    /// </summary>
    private void SetNextRespawnPoint(bool playerEnteringANewArea) {
        if (playerEnteringANewArea) {
            currentRespawnPoint.GetChild(0).gameObject.active = true;
            nextRespawnPointIndex = FindNextRespawnPoint(currentRespawnPoint.position.z);
            if (nextRespawnPointIndex == -1) {
                Debug.LogError("Next respawn point not set right");
            }
            // With no point ahead (-1), fall back to the first one instead of indexing -1.
            if (nextRespawnPointIndex < 0) {
                Debug.LogError("next respawn point not found");
                nextRespawnPointIndex = 0;
            }

            nextRespawnPoint = respawnPointsList[nextRespawnPointIndex];
            nextInvisibleWall = nextRespawnPoint.GetChild(0);
            if (!nextInvisibleWall) {
                Debug.LogError("next invisible wall not found");
            }
            nextInvisibleWall.gameObject.active = true;

            nextInvisibleWallZ = nextRespawnPoint.transform.position.z - nextInvisibleWallZOffset;
            cameraMain.SetCameraZBackConstraint(currentRespawnPoint.transform.position.z);           
            cameraMain.currentFrontRespawnZConstrain = nextInvisibleWallZ - cameraFrontConstrain;
        } else {
            nextRespawnPointIndex = FindNextRespawnPoint(nextRespawnPoint.position.z);
            if (nextRespawnPointIndex == -1) {
                Debug.LogError("Next respawn point not set right");
            }
            if (nextRespawnPointIndex < 0) {
                Debug.LogError("next respawn point not found");
                nextRespawnPointIndex = 0;
            }
            nextRespawnPoint = respawnPointsList[nextRespawnPointIndex];
            if (nextInvisibleWall) {
                nextInvisibleWall.gameObject.active = false;
            }
            nextInvisibleWall = nextRespawnPoint.GetChild(0);
            if (!nextInvisibleWall) {
                Debug.LogError("next invisible wall not found");
            }
            nextInvisibleWallZ = nextRespawnPoint.transform.position.z - nextInvisibleWallZOffset;            
            // Keeps the previous front limit as the respawn limit before the front limit below
            // moves ahead.
            cameraMain.currentFrontRespawnZConstrain = cameraMain.frontZConstrain;
        }
        cameraMain.frontZConstrain = nextInvisibleWallZ - cameraFrontConstrain;
    }
    
    /// <summary>
    /// Endless check loop started by DelayedStart on non-clients. It toggles enemies by distance
    /// and clears the area when no key enemy is left before the wall; the server also tells the
    /// client through SetAreaClearedRPC.
    /// </summary>
    protected IEnumerator ActivateItems() {
        while (true) {
            int remainingEnemiesInCurrentArea = ActivateEnemiesCloseToPlayersAndInCurrentArea();
            if (remainingEnemiesInCurrentArea == 0 && !areaCleared) {
                    SetAreaCleared();
                    if (Utils.IsNetworkGame && Network.isServer) {
                        networkView.RPC("SetAreaClearedRPC", Utils.OtherNetworkPlayer);
                    }
            }
            yield return new WaitForSeconds(enemiesCheckTime);
        }
    }

    /// <summary>
    /// Sets the flag first, so later passes and SetAreaClearedRPC see the area as cleared. It then
    /// blinks the icon if enabled, moves the boundary one point ahead, and lets non-clients wake
    /// enemies in front of the players.
    /// </summary>
    private void SetAreaCleared() {
        areaCleared = true;
        if (showGoCurrent) {
            StartCoroutine(ShowIconGo());
        }
        SetNextRespawnPoint(PlayerClearedTheAreaAndUnlockedTheNextOne);
        if (!Utils.IsNetworkGame || !Network.isClient) {
            ActivateEnemiesInFront();
        }
    }

    /// <summary>
    /// Enemies before the wall are activated within activateDistance of the closest player and
    /// deactivated beyond it; enemies past the wall are always deactivated. Key enemies before the
    /// wall are counted, but only while the area is not cleared, so a cleared area always returns
    /// 0.
    /// </summary>
    private int ActivateEnemiesCloseToPlayersAndInCurrentArea() {
        int remainingEnemiesInCurrentArea = 0;

        Vector3 currentEnemyPosition;
        int enemyCount = enemiesList.Count;
        for (int i = 0; i < enemyCount; i++) {
            GameObject currentEnemy = enemiesList[i];
            if (currentEnemy != null) {
                currentEnemyPosition = currentEnemy.transform.position;
                if (currentEnemyPosition.z < nextInvisibleWallZ) {
                    float distanceFromPlayer = (AManager.instance.playerList.GetClosest(currentEnemyPosition, false).position - currentEnemyPosition).sqrMagnitude;
                    if (distanceFromPlayer < activateDistance * activateDistance) {
                        if (!currentEnemy.active) {
                            SetEnemyActive(currentEnemy, true);
                        }
                    } else {
                        if (currentEnemy.active) {
                            SetEnemyActive(currentEnemy, false);
                        }
                    }
                } else {
                    if (currentEnemy.active) {
                            SetEnemyActive(currentEnemy, false);
                    }
                }
            }
        }

        int keyEnemyCount = keyEnemiesList.Count;
        for (int i = 0; i < keyEnemyCount; i++) {
            GameObject currentKeyEnemy = keyEnemiesList[i];
            if (currentKeyEnemy != null) {
                currentEnemyPosition = currentKeyEnemy.transform.position;
                if (currentEnemyPosition.z < nextInvisibleWallZ) {
                    float distanceFromPlayer = (AManager.instance.playerList.GetClosest(currentEnemyPosition, false).position - currentEnemyPosition).sqrMagnitude;
                    if (distanceFromPlayer < activateDistance * activateDistance) {
                        if (!currentKeyEnemy.active) {
                            SetEnemyActive(currentKeyEnemy, true);
                        }
                    } else {
                        if (currentKeyEnemy.active) {
                            SetEnemyActive(currentKeyEnemy, false);
                        }
                    }
                    if (!areaCleared) {
                        remainingEnemiesInCurrentArea++;
                    }
                } else {
                    if (currentKeyEnemy.active) {
                            SetEnemyActive(currentKeyEnemy, false);
                    }
                }
            }
        }

        return remainingEnemiesInCurrentArea;
    }

    /// <summary>
    /// Offline it sets the active flag directly and calls Activate when turning an enemy on. A
    /// network server broadcasts the change by NetworkID instead, passing false so that no threat
    /// message is sent; clients do nothing.
    /// </summary>
    private void SetEnemyActive(GameObject currentEnemy, bool isActive) {
        if (isActive) {
            if (Utils.IsNetworkGame) {
                if (Network.isServer) {
                    networkView.RPC("CS_SetEnemyActiveByNetworkID", RPCMode.All, ((BaseDestructable)currentEnemy.GetComponent(typeof(BaseDestructable))).NetworkID, false);
                }
            } else {
                currentEnemy.active = true;
                currentEnemy.GetComponent<BaseDestructable>().Activate();
            }
        } else {
            if (Utils.IsNetworkGame) {
                if (Network.isServer) {
                    networkView.RPC("CS_SetEnemyInactiveByNetworkID", RPCMode.All, ((BaseDestructable)currentEnemy.GetComponent(typeof(BaseDestructable))).NetworkID);
                }
            } else {
                currentEnemy.active = false;
            }
        }
    }

    /// <summary>
    /// With a 40% chance plays the area-clear voice, then shows the icon three times: 0.2 seconds
    /// visible with 0.1-second gaps, about one second in all.
    /// </summary>
    protected IEnumerator ShowIconGo() {
        if (Random.value < 0.4f) {
            VoiceManager.instance.PlayAreaClear();
        }
        iconGo.gameObject.active = true;
        iconGo.enabled = true;
        yield return new WaitForSeconds(0.2f);
        iconGo.enabled = false;
        yield return new WaitForSeconds(0.1f);
        iconGo.enabled = true;
        yield return new WaitForSeconds(0.2f);
        iconGo.enabled = false;
        yield return new WaitForSeconds(0.1f);
        iconGo.enabled = true;
        yield return new WaitForSeconds(0.2f);
        iconGo.enabled = false;
        iconGo.gameObject.active = false;
    }

    [RPC]
    public void CS_ReparentBombOnNetworkByID(int customNetworkID) {
        // Sends the bomb reparent message to the object with this ID; IDs not in the dictionary
        // are ignored.
        if (destructablesDictionary.ContainsKey(customNetworkID)) {
            destructablesDictionary[customNetworkID].SendMessage("ReparentBombAndHideIt", SendMessageOptions.DontRequireReceiver);
        }
    }

    [RPC]
    public void CS_SetActiveRecursivelyOnNetwork(int customNetworkID, bool value) {
        // Sets the active state of the object and all its children on the receiving peer.
        if (destructablesDictionary.ContainsKey(customNetworkID)) {
            destructablesDictionary[customNetworkID].gameObject.SetActiveRecursively(value);
        }
    }

    [RPC]
    public void StartWinLevelCoroutineRPC() {
        // Starts the area-mode win sequence on the receiving peer.
        mainController.WinNonSurvivalLevel();
    }

    [RPC]
    public void CS_SetGameObjectActiveOnNetwork(int customNetworkID, bool value) {
        // Sets only the root object's active flag, unlike the recursive variant above.
        if (destructablesDictionary.ContainsKey(customNetworkID)) {
            destructablesDictionary[customNetworkID].gameObject.active = value;
        }
    }

    [RPC]
    public void DropPowerUpAtPosition(int aPowerUpType, Vector3 aPosition, Vector3 aDirection, float aRandomValue) {
        Transform tempPowerUpTransform = AManager.instance.GetPoolObject((AManager.PoolObjectType)aPowerUpType);
        if (tempPowerUpTransform) {
            tempPowerUpTransform.gameObject.SetActiveRecursively(true);
            tempPowerUpTransform.position = aPosition;
            tempPowerUpTransform.rotation = Quaternion.identity;
            tempPowerUpTransform.SendMessage("Bounce", aDirection * 4f * (aRandomValue + 0.2f));
        }
    }

    [RPC]
    public void CS_LoadLevel(string aLevel) {
         // To stop sending RPCs: clientsTemp
        Network.SetSendingEnabled(0, false); 
        // Clears the static flag so the next level's StartLevel waits for the other peer again.
        otherPlayerFinishedLoading = false;
        Utils.LoadApplicationLevel(aLevel);       
    }

    [RPC]
    public void SynchronizeEnemyPosRPC(int networkID, Vector3 position, int serverSeed) {
        if (destructablesDictionary.ContainsKey(networkID)) {
            BaseDestructable tempDestructable = destructablesDictionary[networkID];
            if (tempDestructable is BaseEnemy) {
                BaseEnemy tempBaseEnemy = (BaseEnemy)tempDestructable;
                tempBaseEnemy.PersonalRandomNumber.seed = serverSeed;
            }
        } else {
            Debug.Log("Client didn't find any enemy with the ID: " + networkID);
        }
    }

    [RPC]
    public void CS_SynchronizeEnemyState(int networkID, int newEnemyState) {
        if (destructablesDictionary.ContainsKey(networkID)) {           
            if (destructablesDictionary[networkID] is BaseEnemy) {
                BaseEnemy tempEnemy = (BaseEnemy)destructablesDictionary[networkID];
                tempEnemy.CurrentState = (BaseEnemy.EnemyState)newEnemyState;
            }
        } else {
            if (Network.isServer) {
                Debug.Log("Server couldn't sync state for any enemy with the ID: " + networkID);
            } else {
                Debug.Log("Client couldn't sync state for any enemy with the ID: " + networkID);
            }
        }
    }

    [RPC]
    public void CS_SynchronizeEnemyCurrentTarget(int networkID, int currentPlayerIndex) {
        if (destructablesDictionary.ContainsKey(networkID)) {
            if (destructablesDictionary[networkID] is BaseEnemy) {
                BaseEnemy tempEnemy = (BaseEnemy)destructablesDictionary[networkID];
                tempEnemy.CurrentTarget = AManager.instance.playerList[currentPlayerIndex];
            }
        } else {
            Debug.Log("CS_SynchronizeEnemyCurrentTarget: can't find any enemy with the ID: " + networkID);
        }
    }

    [RPC]
    public void C_SyncEnemyAttackSpeed(int networkID, float newAttackSpeed) {
        if (destructablesDictionary.ContainsKey(networkID)) {
            if (destructablesDictionary[networkID] is BaseEnemy) {
                BaseEnemy tempEnemy = (BaseEnemy)destructablesDictionary[networkID];
                tempEnemy.attackSpeed = newAttackSpeed;
            }
        } else {
            Debug.Log("C_SyncEnemyAttackSpeed: can't find any enemy with the ID: " + networkID);
        }
    }

    [RPC]
    public void C_SyncEnemyAttackShootDistance(int networkID, float newAttackShootDistance) {
        if (destructablesDictionary.ContainsKey(networkID)) {
            if (destructablesDictionary[networkID] is BaseEnemy) {
                BaseEnemy tempEnemy = (BaseEnemy)destructablesDictionary[networkID];
                tempEnemy.attackShootDistance = newAttackShootDistance;
            }
        } else {
            Debug.Log("C_SyncEnemyAttackShootDistance: can't find any enemy with the ID: " + networkID);
        }
    }

    [RPC]
    public void C_SyncEnemyShootRate(int networkID, float newShootRateSeconds) {
        if (destructablesDictionary.ContainsKey(networkID)) {
            if (destructablesDictionary[networkID] is ShootingEnemy) {
                ShootingEnemy tempEnemy = (ShootingEnemy)destructablesDictionary[networkID];
                tempEnemy.shootRateSeconds = newShootRateSeconds;
            }
        } else {
            Debug.Log("C_SyncEnemyShootRate: can't find any enemy with the ID: " + networkID);
        }
    }

    /// <summary>
    /// Calls that arrive while a text is already showing are dropped, so a running animation is
    /// never restarted.
    /// </summary>
    public void ShowText(string textToShow) {
        if (!waveText.gameObject.active) {
            waveText.text = textToShow;
            StartCoroutine(ShowWaveText());
        }
    }

    /// <summary>
    /// Fades the text in by 0.15 alpha per frame, about seven frames, then holds it for 0.7
    /// seconds, then fades it out at the same rate. Throughout, the scale grows 1% per frame,
    /// clamped between the initial scale and 0.017. The object is hidden at the end, which lets
    /// ShowText accept the next text.
    /// </summary>
    private IEnumerator ShowWaveText() {
        waveText.gameObject.active = true;
        waveText.transform.localScale = waveTextInitialLocalScale;
        waveText.renderer.material.color = new Color(1f,1f,1f,0f);
        float scaleIncrement = 1.01f;
        float maxScale = .017f;
        float alphaIncrement = 0.15f;
        float newScaleX;
        float newScaleY;
        while(waveText.renderer.material.color.a < 1f) {
            waveText.renderer.material.color = new Color(1,1,1, waveText.renderer.material.color.a + alphaIncrement);
            newScaleX = waveText.transform.localScale.x * scaleIncrement;
            newScaleY = waveText.transform.localScale.y * scaleIncrement;
            newScaleX = Mathf.Clamp(newScaleX, waveTextInitialLocalScale.x, maxScale);
            newScaleY = Mathf.Clamp(newScaleY, waveTextInitialLocalScale.y, maxScale);
            waveText.transform.localScale = new Vector3(newScaleX,newScaleY, 1f);
            yield return null;
        }       
        float timerGrow = .7f;
        while(timerGrow > 0) {
            newScaleX = waveText.transform.localScale.x * scaleIncrement;
            newScaleY = waveText.transform.localScale.y * scaleIncrement;
            newScaleX = Mathf.Clamp(newScaleX, waveTextInitialLocalScale.x, maxScale);
            newScaleY = Mathf.Clamp(newScaleY, waveTextInitialLocalScale.y, maxScale);
            waveText.transform.localScale = new Vector3(newScaleX,newScaleY, 1f);
            timerGrow-= Time.deltaTime;
            yield return null;
        }
        
        while(waveText.renderer.material.color.a > 0) {
            waveText.renderer.material.color = new Color(1,1,1, waveText.renderer.material.color.a - alphaIncrement);
            newScaleX = waveText.transform.localScale.x * scaleIncrement;
            newScaleY = waveText.transform.localScale.y * scaleIncrement;
            newScaleX = Mathf.Clamp(newScaleX, waveTextInitialLocalScale.x, maxScale);
            newScaleY = Mathf.Clamp(newScaleY, waveTextInitialLocalScale.y, maxScale);
            waveText.transform.localScale = new Vector3(newScaleX,newScaleY, 1f);
            yield return null;
        }
        waveText.gameObject.active = false;        
    }


    /// <summary>
    /// Arcade boss loop. After every interval it picks a spawn position; if fewer bosses are out
    /// than the pool holds, it draws random boss indexes, waiting 0.2 seconds per draw, until one
    /// is free and differs from the previous boss.
    /// </summary>
    protected IEnumerator SpawnBosses() {
        while (true) {
            yield return new WaitForSeconds(timeBossSpawnInterval);
                
              
            int randomlyPickedSpawnPoint = PickSpawnPoint();
                
            // PickSpawnPoint() returns -1 outside survival when no valid spawn position is found
            if (randomlyPickedSpawnPoint != -1) {  
                Vector3 enemySpawnPosition = Random.insideUnitSphere * spawnRadius + enemyRespawnPointsList[randomlyPickedSpawnPoint].position;
                enemySpawnPosition.y = 0;
                    
                if(spawnedBossEnemies < bossPoolCount){
                    int randomBossNumber = Random.Range(0, bossPoolCount);
                    
                    while (availableBosses[randomBossNumber] == false || randomBossNumber == currentBossIndex) {
                        randomBossNumber = Random.Range(0, bossPoolCount);
                        yield return new WaitForSeconds(0.2f);
                    }
                    currentBossIndex = randomBossNumber;
                        
                    SpawnBoss(currentBossIndex, enemySpawnPosition); 
                }
            }
                
        }
            
    }

    [RPC]
    public void CS_SpawnBoss(int aBossIndex, Vector3 aSpawnPos) {
        SimpleBossSpawn(aBossIndex, aSpawnPos);
    }

    /// <summary>
    /// A network server broadcasts the spawn, clients wait for that broadcast, and offline play
    /// spawns directly.
    /// </summary>
    private void SpawnBoss(int aBossIndex, Vector3 spawnPos) {
        if (Utils.IsNetworkGame) {
            if (Network.isServer) {
                networkView.RPC("CS_SpawnBoss", RPCMode.All, aBossIndex, spawnPos);
            }
        } else {
            SimpleBossSpawn(aBossIndex, spawnPos);
        }
    }

    /// <summary>
    /// Places and activates the boss, marks it used, and raises the boss counter. Bosses count
    /// against the wave budget in non-arcade survival but never against totalSpawnedEnemies.
    /// </summary>
    private void SimpleBossSpawn(int aBossIndex, Vector3 spawnPos) {
        currentBossIndex = aBossIndex;
        Transform currentBoss = ((Transform)poolBoss[currentBossIndex]);
        currentBoss.transform.position = spawnPos;
        currentBoss.gameObject.SetActiveRecursively(true);
        availableBosses[currentBossIndex] = false;
        currentBoss.GetComponent<BaseEnemy>().Activate(currentBossIndex);
        bossActive = true;
        spawnedBossEnemies++;
        if(!AManager.ArcadeMode && AManager.instance.SurvivalMode){
            waveEnemiesSpawned++;
        }
    }

    /// <summary>
    /// Allows one wave boss per interval. It is started by name in StartEnemyWave so that the
    /// string form of StopCoroutine can end it when the next wave starts.
    /// </summary>
    protected IEnumerator SpawnBossesDelay() {
        while (true) {
            yield return new WaitForSeconds(timeBossSpawnInterval);
            
            canSpawnBosses = true;
        }
    }

    /// <summary>
    /// Wave-mode spawning. It runs until the wave budget is spent. When canSpawnBosses is set and
    /// the budget allows, one boss is picked the same way as in SpawnBosses; the flag is cleared
    /// before the search so only one boss comes per interval. Regular enemies then follow the same
    /// boss-solo and budget limits as SpawnEnemiesSurvival.
    /// </summary>
    protected IEnumerator SpawnEnemiesWaveAttack() {
        yield return new WaitForSeconds(timeToFirstEnemies);
        
        while(waveEnemiesSpawned < waveMaxEnemies) {
            float timeLevel = Time.timeSinceLevelLoad + timeOnLevelLoad;

            if(!achievement10minsUnlocked && timeLevel > 600f){
                Utils.PostAchievement(Utils.Achievement.Survivalist);
                achievement10minsUnlocked = true;
            }

            if(!achievement30minsUnlocked && timeLevel > 1800){
                Utils.PostAchievement(Utils.Achievement.Elite);
                achievement30minsUnlocked = true;
            }
           
                int enemiesToSpawn = spawnEnemiesMaxCurrent - totalSpawnedEnemies;


                if(canSpawnBosses){
                   
                        int randomlyPickedSpawnPoint = PickSpawnPoint();
                        
                        // PickSpawnPoint() returns -1 outside survival when no valid spawn position is found
                        if (randomlyPickedSpawnPoint != -1) {  
                            Vector3 enemySpawnPosition = Random.insideUnitSphere * spawnRadius + enemyRespawnPointsList[randomlyPickedSpawnPoint].position;
                            enemySpawnPosition.y = 0;
                            
                        
                        if(spawnedBossEnemies < bossPoolCount && waveEnemiesSpawned < waveMaxEnemies){
                            canSpawnBosses = false;
                            int randomBossNumber = Random.Range(0, bossPoolCount);
                            
                            while (availableBosses[randomBossNumber] == false || randomBossNumber == currentBossIndex) {
                                randomBossNumber = Random.Range(0, bossPoolCount);
                                yield return new WaitForSeconds(0.2f);
                            }
                            SpawnBoss(randomBossNumber, enemySpawnPosition); 
                        }
                        }
                }

                if(bossActive) {
                    if(bossComesSolo){
                        enemiesToSpawn = 0;
                    }else {
                        enemiesToSpawn = Mathf.Clamp(enemiesToSpawn, 0, 1);
                    }
                }
                enemiesToSpawn = Mathf.Clamp(enemiesToSpawn, 0, waveMaxEnemies - waveEnemiesSpawned);
            
                for (int i = 0; i < enemiesToSpawn; i++) {
                
                    int randomlyPickedSpawnPoint = PickSpawnPoint();
                
                    // PickSpawnPoint() returns -1 outside survival when no valid spawn position is found
                    if (randomlyPickedSpawnPoint != -1) {              
                        Vector3 enemySpawnPosition = Random.insideUnitSphere * spawnRadius + enemyRespawnPointsList[randomlyPickedSpawnPoint].position;
                        enemySpawnPosition.y = 0;
                        if (Utils.IsNetworkGame) {
                            if (Network.isServer) {                            
                                // Only the server spawns enemies when we are connecting...
                                yield return StartCoroutine(SpawnEnemyWifiGame(timeLevel, enemySpawnPosition));
                            }
                        } else {
                            yield return StartCoroutine(SpawnEnemyNonWifiGame(timeLevel, enemySpawnPosition));
                        }
                    }
                }
            yield return new WaitForSeconds(spawnTimeNewEnemies);
        }
       
    }


    /// <summary>
    /// After the initial delay, raises the cap by one every timeCheckIncreaseEnemiesMaxNumber
    /// seconds until it reaches spawnEnemiesMaxTotal. With 300, 210, 6 and 8 the cap becomes 7 at
    /// 510 seconds and 8 at 720. The difficulty ramp starts afterwards, or at once if the restored
    /// cap was already full.
    /// </summary>
    protected IEnumerator IncreaseEnemyMaxCount() {
        yield return new WaitForSeconds(timeToIncreasingEnemiesMaxNumber);
        while (spawnEnemiesMaxCurrent < spawnEnemiesMaxTotal) {
            yield return new WaitForSeconds(timeCheckIncreaseEnemiesMaxNumber);           
            spawnEnemiesMaxCurrent++;
            AManager.enemiesMaxSpawnCurrent = spawnEnemiesMaxCurrent;
        }
        StartCoroutine(IncreaseEnemyDifficulty());
        yield return null;
    }

    /// <summary>
    /// Once the cap is full, bosses no longer stop regular spawning. Difficulty then rises by
    /// difficultyRamp every timeIncreaseDifficultyLevel seconds, for example 0.05 every 30 seconds.
    /// </summary>
    protected IEnumerator IncreaseEnemyDifficulty() {
        bossComesSolo = false;
        while (true) {
            yield return new WaitForSeconds(timeIncreaseDifficultyLevel);
            AManager.difficultyLevel += difficultyRamp;
        }
    }

    /// <summary>
    /// Restarts the boss timer, clears the boss flag and the wave counters, and plays the wave
    /// number banner before spawning begins.
    /// </summary>
    private IEnumerator StartEnemyWave() {
        StopCoroutine("SpawnBossesDelay");
        StartCoroutine("SpawnBossesDelay");
        canSpawnBosses = false;

        waveEnded = false;        
        waveEnemiesKilled = 0;
        waveEnemiesSpawned = 0;
        waveText.text = "Wave " + waveCurrent;

        yield return StartCoroutine(ShowWaveText());
    }

    /// <summary>
    /// Runs on the server or offline, and on a client through WaveEndedRPC. It shows the clear
    /// banner and advances the wave: wave 2 gets a budget of 24 and a boss interval of 30 − 6 = 24,
    /// and wave 4 gets 18, raised to the floor of 20. It then opens the shop, waits until
    /// MainController closes it, waits timeToWaveStart and sets waveEnded.
    /// </summary>
    private IEnumerator EndEnemyWave() {

        if (Utils.IsNetworkGame && Network.isServer) {
            networkView.RPC("WaveEndedRPC", Utils.OtherNetworkPlayer);
        }
        waveText.text = "Wave clear";
        yield return StartCoroutine(ShowWaveText());
        waveCurrent++;
        waveMaxEnemies = waveMaxEnemiesInitial + 2*waveCurrent;
        AManager.CurrentWave = waveCurrent;
        timeBossSpawnInterval = timeBossSpawnIntervalInitial - 3 * waveCurrent;
        // The upper bound equals the value itself, so only the floor has any effect.
        timeBossSpawnInterval = Mathf.Clamp(timeBossSpawnInterval, minTimeBossSpawnInterval, timeBossSpawnInterval);
        mainController.ShopSetAvailable();
        // The prompt names the Select button only when both Utils.PlaystationPhone and
        // PSPhoneSlided are true.
        if (Utils.PlaystationPhone && mainController.PSPhoneSlided) {
            visitShopText.text = "Press Select to\nvisit the shop!";
        } else {
            visitShopText.text = "Visit the shop!";
        }
        visitShopText.gameObject.active = true;
        while (mainController.ShopAvailable) {
            yield return new WaitForSeconds(0.1f);
        }
        visitShopText.gameObject.active = false;
        
        yield return new WaitForSeconds(timeToWaveStart);
        waveEnded = true;

    }

    /// <summary>
    /// Returns true when no pooled object, bosses included, is active.
    /// </summary>
    private bool AllEnemiesAreDead() {
        // Stops at the first active pooled enemy. Entries in enemiesList and keyEnemiesList are
        // not checked.
        bool enemyStillActive = false;
        if (!enemyStillActive) {
            foreach (Transform en in poolBomberEnemies) {
                if (en && en.gameObject.active) {
                    enemyStillActive = true;
                    break;
                }
            }
        }
        if (!enemyStillActive) {
            foreach (Transform en in poolFlamerEnemies) {
                if (en && en.gameObject.active) {
                    enemyStillActive = true;
                    break;
                }
            }
        }
        if (!enemyStillActive) {
            foreach (Transform en in poolKamikazeEnemies) {
                if (en && en.gameObject.active) {
                    enemyStillActive = true;
                    break;
                }
            }
        }
        if (!enemyStillActive) {
            foreach (Transform en in poolShootingEnemies) {
                if (en && en.gameObject.active) {
                    enemyStillActive = true;
                    break;
                }
            }
        }
        if (!enemyStillActive) {
            foreach (Transform en in poolBoss) {
                if (en && en.gameObject.active) {
                    enemyStillActive = true;
                    break;
                }
            }
        }
        if (!enemyStillActive) {
            return true;
        }
        return false;

    }

    /// <summary>
    /// Wave loop. It sets the first wave's budget and boss interval, then repeats: start the wave,
    /// spawn until the budget is spent, and poll every 0.1 seconds until no pooled enemy is active.
    /// The server or offline peer then ends the wave itself; a client waits for the waveEnded flag
    /// set by the EndEnemyWave that the server's RPC started.
    /// </summary>
    protected IEnumerator WaveAttack() {
        waveMaxEnemies = waveMaxEnemiesInitial + 2 * waveCurrent;
        timeBossSpawnInterval = timeBossSpawnIntervalInitial;
        
        yield return new WaitForSeconds(timeToFirstEnemies);
        while (true) {
            yield return StartCoroutine(StartEnemyWave());
            yield return StartCoroutine(SpawnEnemiesWaveAttack());
            while (!AllEnemiesAreDead()) {
                yield return new WaitForSeconds(0.1f);
            }
            if (!Utils.IsNetworkGame || !Network.isClient) {
                yield return StartCoroutine(EndEnemyWave());
            }else{
                while(!waveEnded) {
                    yield return null;
                }
            }
        }
    }

    [RPC]
    public void WaveEndedRPC() {
        // Received by the client so that its banner, counters and shop follow the server's wave
        // end.
        StartCoroutine(EndEnemyWave());
    }

    [RPC]
    public void EnterPauseMenuRPC() {
        mainController.EnterPauseMenu();
    }

    /// <summary>
    /// Both branches send the pause to the other peer.
    /// </summary>
    public void StartEnterPauseMenuRPC() {
        if (Network.isClient) {
            networkView.RPC("EnterPauseMenuRPC", Utils.OtherNetworkPlayer);
        } else {
            networkView.RPC("EnterPauseMenuRPC", Utils.OtherNetworkPlayer);
        }
    }

    [RPC]
    public void ResetPrefsForLevelRestartRPC() {
        // Resets the restart prefs and unpauses on the receiving peer.
        mainController.ResetPlayerPrefsRestartLevel();
        mainController.ResumeFromPause();
    }

    [RPC]
    public void ClientRequestsLevelRestartRPC() {
        mainController.ClientRequestsLevelRestart();
    }

    [RPC]
    public void ClientRestartRequestDeniedRPC() {
        mainController.ClientRestartRequestDenied();
    }

    [RPC]
    public void ResumeGameFromPauseMenuRPC() {
        mainController.ResumeGameFromPauseMenu();
    }

    [RPC]
    public void OtherPlayerFinishedShoppingRPC() {
        otherPlayerFinishedShopping = true;
    }

    [RPC]
    public void SendPrefsToServerWeaponsSurvivalRPC(int weaponA, int weaponB, int weaponC, int currentWeapon, int totalScore) {
        EPP.SetInt("PPS_WeaponA_P2", weaponA);
        EPP.SetInt("PPS_WeaponB_P2", weaponB);
        EPP.SetInt("PPS_WeaponC_P2", weaponC);
        EPP.SetInt("PPS_CurrentWeapon_P2", currentWeapon);
        if (EPP.GetInt("PPS_Arcade", 0) == 1) {
            EPP.SetInt("PPS_Score_P2", totalScore);
        }
    }

    [RPC]
    void SendPrefsToServerPurchasedWeaponsSurvivalRPC(int weaponNumber, int weaponIsPurchased) {
        // The key ends in the weapon number, for example weapon 3 gives "PPWS_Weapon_P23".
        EPP.SetInt("PPWS_Weapon_P2" + weaponNumber.ToString(), weaponIsPurchased);
    }

    public void StartOtherPlayerFinishedShoppingRPC() {
        networkView.RPC("OtherPlayerFinishedShoppingRPC", Utils.OtherNetworkPlayer);
    }

    /// <summary>
    /// A client sends the resume to the server only; the server sends it to all other peers.
    /// </summary>
    public void StartResumeGameFromPauseMenuRPC() {
        if (Network.isClient) {
            networkView.RPC("ResumeGameFromPauseMenuRPC", RPCMode.Server);
        } else {
            networkView.RPC("ResumeGameFromPauseMenuRPC", RPCMode.Others);
        }
    }

    [RPC]
    public void CS_DeactivateEnemyByNetworkID(int aNetworkID, int enemyType, int enemyIndex) {
        if (destructablesDictionary.ContainsKey(aNetworkID)) {
            destructablesDictionary[aNetworkID].gameObject.SetActiveRecursively(false);
            EnemyDied(enemyIndex, (SpawnEnemyType)enemyType); 
        }else {
            Debug.Log("Client didn't find any enemy with the ID: "+ aNetworkID);
        }
    }

    [RPC]
    public void RemoveEnemyFromListsByNetworkIDRPC(int aNetworkID, bool keyEnemy) {
        if (destructablesDictionary.ContainsKey(aNetworkID)) {
            BaseDestructable tempDestructable = destructablesDictionary[aNetworkID];
            if(keyEnemy) {
                keyEnemiesList.Remove(tempDestructable.gameObject);
            }else {
                enemiesList.Remove(tempDestructable.gameObject);
            }
        }else {
            Debug.Log("Client didn't find any enemy with the ID: "+ aNetworkID);
        }
    }
    
    
    [RPC]
    public void CS_SetEnemyActiveByNetworkID(int aNetworkID, bool sendThreatMessage) {
        if (destructablesDictionary.ContainsKey(aNetworkID)) {            
            if (destructablesDictionary[aNetworkID].gameObject.active == false) {
            
                destructablesDictionary[aNetworkID].gameObject.active = true;
                destructablesDictionary[aNetworkID].Activate();
                if (sendThreatMessage) {
                    destructablesDictionary[aNetworkID].gameObject.SendMessage("CutSceneThreat", SendMessageOptions.DontRequireReceiver);
                }
                
            }
        }else {
            Debug.Log("Client didn't find any enemy with the ID: "+ aNetworkID);
        }
    }

    
    [RPC]
    public void CS_SetEnemyInactiveByNetworkID(int aNetworkID) {
        if (destructablesDictionary.ContainsKey(aNetworkID)) {            
            if (destructablesDictionary[aNetworkID].gameObject.active == true) {
                destructablesDictionary[aNetworkID].gameObject.active = false;
            }
        }
    }

    [RPC]
    public void SetAreaClearedRPC() {
        if (areaCleared == false) {
            SetAreaCleared();
        }
    }

    [RPC]
    public void C_TellServerTheClientKilledABaseDestructable(int networkID) {
        if (destructablesDictionary.ContainsKey(networkID)) {
            if (destructablesDictionary[networkID].gameObject.active) {
                destructablesDictionary[networkID].KillOnNetwork();
            }
        } else {
            Debug.Log("Server didn't find any enemy with the ID: [" + networkID + "] when receiving client request to kill");
        }
    }

    [RPC]
    public void S_ClientMarkedTheEnemyForDeactivation(int networkID) {
        if (destructablesDictionary.ContainsKey(networkID)) {
            destructablesDictionary[networkID].ClientMarkedForDestruction = true;
        } else {
            Debug.Log("Server didn't find any enemy with the ID: [" + networkID + "] when client tried to mark it for destruction");
        }
    }
    
    [RPC]
    public void CS_CallDieOnBaseDestructable(int networkID) {
        if (destructablesDictionary.ContainsKey(networkID)) {
            if (destructablesDictionary[networkID].gameObject && destructablesDictionary[networkID].gameObject.active) {
                destructablesDictionary[networkID].Kill();
            }
        } else {
            if (Network.isClient) {
                Debug.Log("Client didn't find any enemy with the ID: [" + networkID + "] when trying to kill it remotely");
            } else {
                Debug.Log("Server didn't find any enemy with the ID: [" + networkID + "] when trying to kill it remotely");
            }
        }
    }

    [RPC]
    public void SaveClientScoreRPC(int clientScore) {
        EPP.SetInt("PP_TotalScore_P2", clientScore);       
    }

    [RPC]
    public void C_ShowLoadingScreen() {
        // Shows the loading screen on the receiving peer.
        mainController.ShowLoadingScreen();
    }

    [RPC]
    public void CS_HidePlayerCharacters() {
        otherPlayerFinishedLoading = false;

        Debug.Log("Started Network Hide of its own PlayerOneController at time: " + Network.time);
        mainController.PlayerOneController.StopControllingPlayer();
        mainController.PlayerOneController.gameObject.active = false;
        mainController.CheckIfPlayerCharactersAreHidden();
    }

    [RPC]
    public void S_OtherDeviceFinishedHidingPlayers() {
        if (Network.isServer) {
            Debug.Log("Players are hidden on Client at time: " + Network.time);
            mainController.PlayersAreHiddenOnClient = true;            
        }
    } 

    /// <summary>
    /// Sends the client's score to the other peers, where SaveClientScoreRPC stores it.
    /// </summary>
    public void SavePPStatsFromClientToServer(int clientScore) {
        
        networkView.RPC("SaveClientScoreRPC", RPCMode.Others, clientScore);
    }
}
