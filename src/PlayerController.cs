/*
 * Drives one player character: Update and LateUpdate read the moveVector and lookingDirection set
 * through MovementDirection and LookingDirection, move the CharacterController, turn the body and
 * pick animation clips from the weapon type and crawl state. StartShooting and StopShooting lead
 * into WeaponStartShooting and WeaponStop, which drive particle emitters, round-robin projectile
 * pools and melee overlap checks according to currentWeaponType, while per-slot overheat
 * coroutines share overheatPercentSlot and can force a stop. ApplyDamage lowers health and leads
 * to a knock-down, co-op crawling and revive, or the death coroutines that update saved stats and
 * restart or end the level. In network games the owning instance sends RPCs that only the copy
 * flagged isRemote applies, and HUD calls are skipped on that copy. Awake must run first: it
 * caches the transform, controllers and tint materials, reads saved health and lives, and sets up
 * animation layers.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Weapon slots 1 to 3 hold weapon type codes in weaponA, weaponB and weaponC, and slot 0 stands
/// for no weapon; currentWeapon is the slot index and currentWeaponType the code taken from that
/// slot, and most switches in this class branch on the code, from 0 to 24.
/// </summary>
public class PlayerController : MonoBehaviour {
	
	#region constants
	private const float fallCrawlAnimDuration = 0.6666667f; 
	#endregion
	
	#region public variables
	/// <summary>
	/// Overwritten in Awake: set from networkView.isMine when a NetworkView exists and forced to
	/// false otherwise. When true, HUD and target-triangle updates are skipped, health is not
	/// reduced here, and the RPC handlers take effect.
	/// </summary>
	public bool isRemote;
	/// <summary>
	/// Chooses between the blinking MuzzleFlash coroutine, which also ejects shells, and a muzzle
	/// flash that simply stays on while the machine guns and the chain gun fire.
	/// </summary>
	public bool highDetail = true;
	
	/// <summary>
	/// Inspector default only: Awake replaces both health and maxHealth with saved values, using
	/// this number as the fallback when nothing is stored.
	/// </summary>
	public float health = 600;
	/// <summary>
	/// Replaced in Awake by the saved PP_Lives value, which defaults to 4; Die decrements it and
	/// loads the game-over level once it goes below zero.
	/// </summary>
	public int lives = 4;
	
	/// <summary>
	/// Bones passed to AddMixingTransform in Awake so the bow, bat and throw clips move only these
	/// parts while the legs keep their own clip; mixLowerArm_R is null-checked there, the other
	/// four are used as they are.
	/// </summary>
	public Transform mixUpperArm_R, mixLowerArm_R, mixArm_L, mixSpine, mixHead;
	
	public TriangleTarget triangleTarget;
	public ParticleEmitter flamesBeastParticles;
	public Transform particlePositionL, particlePositionR;
	/// <summary>
	/// Search radius of FindClosestMeleeTarget; its square also scales the distance term of that
	/// method's score, so an enemy at the edge adds 1 to its score.
	/// </summary>
	public float baseballBatCheckRadius = 8f;
	/// <summary>
	/// Lunge speed in units per second; over the 0.1333 / 1.5 ≈ 0.089 s lunge of each swing the
	/// player moves about 7 × 0.089 ≈ 0.62 units.
	/// </summary>
	public float speedBaseballBatAttack = 7f;
	public float speedBaseballBatDash = 12f;
	/// <summary>
	/// Playback speed of the two swing clips and the divisor of the lunge and pause times in
	/// BaseballBatAttack, so raising it makes swings both faster and shorter.
	/// </summary>
	public float speedBaseballBatAnim = 1.5f;
	/// <summary>
	/// Radii of the overlap spheres used for melee hits, centred on baseballOffset and
	/// chainsawOffset in the player's local space; OnDrawGizmosSelected draws both.
	/// </summary>
	public float baseballDamageRadius = 1.23f;
	public float chainsawDamageRadius = 1f;
	/// <summary>
	/// Scaled in place by DamagePowerUpCR and divided back when it ends; each hit is then
	/// multiplied by 0.2, 1 or 3 (bat) or 1 or 1.5 (chainsaw) depending on the layer of the
	/// collider hit.
	/// </summary>
	public float baseballDamageL1 = 40f;
	public float baseballDamageL2 = 70f;
	public float chainSawDamageL1 = 10f;
	public float chainSawDamageL2 = 15f;
	
	/// <summary>
	/// Bullet and flame emitters; InitWeapons reads their BulletParticle and FireParticle
	/// components, whose hitPoints carry the damage that DamagePowerUpCR raises and restores.
	/// </summary>
	public ParticleEmitter particleShotGunEmitterL1, particleShotGunEmitterL2, particleUziEmitter, 
		particleMachineGunEmitterL1, particleMachineGunEmitterL2, particleChainGunEmitter,
		particleFlameThrowerEmitterL1, particleFlameThrowerEmitterL2, particleFlameThrowerEmitterL3, particleFallingBullet;
	/// <summary>
	/// Each parent's children form a round-robin projectile pool. InitWeapons reads base damage
	/// from child 0 of each parent and builds the pool lists, and DamagePowerUpCR rewrites the
	/// damage on every child of every parent.
	/// </summary>
	public Transform rocketPoolParentL1, rocketPoolParentL2, rocketPoolParentL3, arrowsPoolParentL1, arrowsPoolParentL2,
		grenadePoolParent, bombPoolParentL1, bombPoolParentL2, molotovPoolParent;
	/// <summary>
	/// Template copied in Awake into the hurt, defense, damage and speed tint materials, and the
	/// material put back when a tint ends.
	/// </summary>
	public Material playerMaterialOriginal;
	public GameObject playerMesh;
	public GameObject W_BaseballBat, W_Bow, W_ChainGun, W_ChainSaw, W_FlameThrower, W_FlameThrowerBack, W_GrenadeLauncher, W_MachineGun, 
		W_RocketLauncher, W_Shotgun, W_UziR, W_UziL;
	
	/// <summary>
	/// muzzleFlash is one renderer moved between guns by SwitchWeaponSimple; muzzleFlashL is
	/// switched on only for the twin uzis; glowCircle lights up with most shots.
	/// </summary>
	public MeshRenderer muzzleFlash, muzzleFlashL, glowCircle;
	public AudioClip soundWin, soundDie, soundChangeWeapon, soundFlamerLoop, soundFlamerStart, soundHit, soundHitInvincible, 
		soundMissile, soundArrow, soundBaseballBat, soundChainsawStart, soundChainsawChop, soundChainsawIdle, soundGrenadeLauncher,
		soundChainGunFire, soundShotgun, soundOverheat, soundOverheatQuick, soundChainGunStart, soundShoot, soundShootX8, 
		soundUziX8, soundShootX10, soundShootEnd;
	
	public GameObject CircleBlue, CircleGreen;
	
	/// <summary>
	/// audioSourceOne plays one-shot clips; audioSourceLoop holds a single looping clip at a time,
	/// handled by PlayLoopingSound and StopLoopingSound.
	/// </summary>
	public AudioSource audioSourceOne, audioSourceLoop;
	
	/// <summary>
	/// Time a flash stays lit, and also the first wait of each ReloadWeapon cycle, so it adds to
	/// every reloadable weapon's fire interval.
	/// </summary>
	public float muzzleFlashTime = 0.1f;
	/// <summary>
	/// Seconds at full effect before the blink-out, which adds 3 × 0.6 + 3 × 0.4 + 3 × 0.2 = 3.6 s,
	/// so the default 10 gives 13.6 s in total.
	/// </summary>
	public float powerUpDamageTime = 10; 
	public float powerUpDefenseTime = 10;
	public float powerUpSpeedTime = 10;
	public float powerUpDamageMultiplier = 2;
	/// <summary>
	/// Replaces moveSpeed outright while the speed power-up lasts (8 instead of the default 5)
	/// rather than multiplying it.
	/// </summary>
	public float powerUpSpeedMoveSpeed = 8;
	public Color damagePowerColor = new Color(1.000f, 0.34117648f, 0.34117648f);
	public Color defensePowerColor = new Color(1.000f, 0.91764706f, 0.45490196f);
	public Color speedPowerColor = new Color(0.4627451f, 1, 0.47843137f);
	/// <summary>
	/// Local spawn point of arrows, and the shootingPointOffset used for aiming while the bow is
	/// out.
	/// </summary>
	public Vector3 bowOffset = new Vector3 (0.1226f, 0.9658f, 0.551f);
	/// <summary>
	/// Duration of the push applied by ImpactMove.
	/// </summary>
	public float jumpHitTime = 0.3f;
	
	#endregion
	#region private variables
	/// <summary>
	/// Local positions copied onto muzzleFlash by SwitchWeaponSimple, so one flash renderer serves
	/// the machine gun, chain gun, uzis, shotgun and grenade launcher.
	/// </summary>
	private Vector3 muzzleFlashLocalPositionMG = 			new Vector3(-0.9203716f,  0.1606575f, -0.03459826f);
	private Vector3 muzzleFlashLocalPositionCG = 			new Vector3(-1.802112f,  -0.0589774f,  0.1171674f);
	private Vector3 muzzleFlashLocalPositionUzi = 			new Vector3(-0.7172338f,  0.1928069f,  0.001231998f);
	private Vector3 muzzleFlashLocalPositionShotgun = 		new Vector3(-1.082301f,  0.1028872f, 0.02274686f);
	private Vector3 muzzleFlashLocalPositionGranadeLauncher=new Vector3(-0.9817352f, 0.1579448f, 0.0227491f);
	
	/// <summary>
	/// Guard that lets only one ImpactMove push run at a time.
	/// </summary>
	private bool impactMoving = false;
	
	/// <summary>
	/// Refreshed every five frames by ConstantlyCheckForMostInSightEnemy; NormalRotateTowards aims
	/// the offset muzzle at a point this far ahead. Holds 5 until the first refresh.
	/// </summary>
	private float distanceToMostInSightEnemy = 5f;
	
	private int characterType;
	public int CharacterType {
		get { return characterType; }
		set { characterType = value; }
	}
	
	/// <summary>
	/// Set from outside; when present, DieFootball hands the player's detached head to it,
	/// otherwise a draw message is shown.
	/// </summary>
	private BossJohnGore footballEnemyCharacter;
	public BossJohnGore FootballEnemyCharacter { set { footballEnemyCharacter = value; } }
	
	private Transform deadPlayerBody;
	public Transform DeadPlayerBody { set { deadPlayerBody = value; } }
	
	private bool dead = false;
	public bool Dead { get { return dead; } }
	
	private Transform deadPlayerHead;
	public Transform DeadPlayerHead { set { deadPlayerHead = value; } }
	
	/// <summary>
	/// Found in Awake on the object named "MainCamera"; supplies the radar points and the camera
	/// target used on death.
	/// </summary>
	private SimpleFollowCamera mainCameraController;
	
	private MainController mainController;
	private PlayerUI playerUI;
	
	/// <summary>
	/// Master gate for movement, firing and lock-on turning; cleared during knock-downs, the crawl
	/// fall, the win pose and death, and restored afterwards.
	/// </summary>
	private bool isControllable = true;
	
	/// <summary>
	/// Slot index from 0 to 3, also used as the index into overheatPercentSlot.
	/// </summary>
	private int currentWeapon;
	/// <summary>
	/// Stays true while the fire input is held with the bat; BaseballBatAttack keeps swinging while
	/// it and isControllable are both true.
	/// </summary>
	private bool attackCombo;
	
	private ArrayList enemyTargetsPriorities;
	private int enemyTargetIndex = 0;
	private TargetList enemyTargets;
	
	/// <summary>
	/// True from a successful WeaponStartShooting until WeaponStop; WeaponStop does nothing while
	/// it is false, and the bat path sets it directly so release still reaches StopShooting.
	/// </summary>
	private bool shooting = false;
	/// <summary>
	/// Marks the first timerNewTargetRotateFull seconds after a new lock, during which LateUpdate
	/// turns slowly toward the target.
	/// </summary>
	private bool newTargetFound = false;
	
	/// <summary>
	/// Units per second; SpeedPowerUpCR swaps it out and later restores initialMoveSpeed, captured
	/// in Awake.
	/// </summary>
	float moveSpeed = 5f;
	float crawlSpeed = 1;
	float rocketSpeed = 22; 
	float arrowSpeed = 28;
	/// <summary>
	/// A single hit larger than this that leaves the player alive starts FallDown; with 600 health,
	/// a 70-point hit leaves 530 and knocks the player down.
	/// </summary>
	float fallDownDamage = 60; 
	/// <summary>
	/// After the 1.33 s fall, feltDown stays set this much longer, so no second knock-down can
	/// start within about 4.33 s of the first.
	/// </summary>
	float fallDownInterval = 3f;
	/// <summary>
	/// Wait added after muzzleFlashTime in each ReloadWeapon cycle, so rocket launcher level 1
	/// fires about every 0.1 + 1 = 1.1 s.
	/// </summary>
	float rocketReloadTimeL1 = 1f;
	float rocketReloadTimeL2 = 0.8f;
	float rocketReloadTimeL3 = 0.6f;
	float shotgunReloadTimeL1 = 0.6f;
	float shotgunReloadTimeL2 = 0.6f;
	/// <summary>
	/// Used as the uzi reload times: level 1 fires about every 0.1 + 0.067 ≈ 0.167 s and level 2
	/// every 0.125 s, two bullets per shot.
	/// </summary>
	float machineGunReloadTimeL1 = 0.06666667f;
	float machineGunReloadTimeL2 = 0.025f;
	/// <summary>
	/// Length of the slow-turn phase after a new lock, copied into timerNewTargetRotate.
	/// </summary>
	float timerNewTargetRotateFull = 2f; 
	/// <summary>
	/// Base factor of every slerp amount; callers multiply it by Time.deltaTime and their own
	/// factor.
	/// </summary>
	float rotateSpeed = 8;
	float checkEnemyTargetsFrequency = 0.5f;
	/// <summary>
	/// Launch velocity of thrown and launched objects is (0, height, 0) plus forward × front, so a
	/// launcher grenade leaves at (0, 5, 0) + 11 × forward.
	/// </summary>
	float throwGrenadeHeight = 5; 
	float throwGrenadeFront = 11;
	float throwMolotovHeight = 6; 
	float throwMolotovFront = 12;
	float throwBombHeight = 6; 
	float throwBombFront = 10; 
	
	/// <summary>
	/// Spawn and overlap points in the player's local space, turned into world points with
	/// xForm.TransformPoint at use.
	/// </summary>
	Vector3 rocketOffset = 	new Vector3 ( 0.45f, 1.39f, 0.5f);
	Vector3 baseballOffset = new Vector3 ( 0.1f, 1.12f, 0.7f);
	Vector3 chainsawOffset = new Vector3 ( 0.1f, 1.12f, 0.7f);
	Vector3 throwOffset = 	new Vector3 ( 0.465f, 0.765f, 0.239f);
	Vector3 grenadeLauncherOffset = new Vector3 ( 0.423f, 1.028f, 0.551f);
	/// <summary>
	/// Set per weapon in SwitchWeaponSimple; aiming code measures from this point rather than the
	/// body centre so the weapon, not the body, points at the target.
	/// </summary>
	Vector3 shootingPointOffset;
	
	/// <summary>
	/// Seconds between heat steps per weapon type, read once at the start of each
	/// OverheatIncreaseSlotN through OverheatRateValue. At 0.15 s per 0.012 step a slot fills in
	/// about 84 × 0.15 = 12.6 s of firing.
	/// </summary>
	float overheatRateMG2 = 0.15f;
	float overheatRateChainGun = 0.1f;
	float overheatRateRL1 = 0.2f;
	float overheatRateRL2 = 0.12f;
	float overheatRateRL3 = 0.09f;
	float overheatRateFT1 = 0.2f;
	float overheatRateFT2 = 0.12f;
	float overheatRateFT3 = 0.09f;
	float overheatRateBomb1 = 0.3f;
	float overheatRateBomb2 = 0.2f;
	float overheatRateMolotov = 0.15f;
	float overheatRateShotgun1 = 0.2f;
	float overheatRateShotgun2 = 0.12f;
	float overheatRateGrenadeLauncher1 = 0.15f;
	float overheatRateGrenadeLauncher2 = 0.1f;
	float overheatRateUzis1 = 0.15f;
	float overheatRateUzis2 = 0.12f;	
	float overheatRateBow1 = 0.12f;
	float overheatRateBow2 = 0.1f;
	
	/// <summary>
	/// Cool-down delay before heat starts falling: slot 1 waits this long, slots 2 and 3 wait twice
	/// as long.
	/// </summary>
	float overheatDecreaseDelay = 1f;
	/// <summary>
	/// Heat added or removed per step; it takes 84 steps to go from 0 to 1, since 83 × 0.012 =
	/// 0.996 is still below 1.
	/// </summary>
	float overheatIncrement = 0.012f;
	/// <summary>
	/// Heat per slot, indexed by currentWeapon from 1 to 3; index 0 belongs to the empty slot and
	/// is never raised by the increase coroutines. A value of 1 or more blocks WeaponStartShooting
	/// through OverheatReached.
	/// </summary>
	float[] overheatPercentSlot = new float[4];
	
	int overheatSlotNumber = 0;
	int weaponA = 0;
	int weaponB = 0;
	int weaponC = 0;
	/// <summary>
	/// Reset by WeaponStop; while false, the next chainsaw tick waits 1 s first, giving a start-up
	/// delay each time the trigger is pressed.
	/// </summary>
	bool chainsawStarted = false;
	int currentWeaponType;
	
	/// <summary>
	/// LateUpdate stops turning toward a lock target whose flattened offset from the muzzle is 1
	/// unit or less.
	/// </summary>
	float minTargetDistanceSqr = 1;
	bool targetLocked = false;
	/// <summary>
	/// Direction to the best target found by FindClosestMeleeTarget, used as the turn direction
	/// during a lunge.
	/// </summary>
	Vector3 enemyMeleeDirection = Vector3.forward;
	float checkTargetsInRangeRadius = 16;
	
	float timerNewTargetRotate = 2;
	
	/// <summary>
	/// Shared field overwritten for each collider before its damage is computed, so it holds no
	/// meaning between hits.
	/// </summary>
	float hitMultiplier = 1f;
	bool feltDown = false;
	bool crawling = false;
	/// <summary>
	/// Slot to restore in ReviveFromCrawling, saved by FallCrawl before it forces slot 0.
	/// </summary>
	int currentWeaponBeforeCrawling = 1;
	/// <summary>
	/// Set per weapon when firing starts, read by ReloadWeapon and FinishReloadingWeapon; 0 for the
	/// chainsaw, so its ticks come every muzzleFlashTime.
	/// </summary>
	float reloadTime = 0.2f;
	Transform particleMachineGunXform;
	/// <summary>
	/// True while FinishReloadingWeapon runs; ReloadWeapon idles and WeaponStop skips starting a
	/// second finishing reload.
	/// </summary>
	bool reloadedAtEnd = false;
	bool weaponEquiped = false;
	/// <summary>
	/// Loaded from and saved to PPA_PlayerNotHit; the first damage taken clears it, and WinLevel
	/// posts the Untouchable achievement only while it is still true.
	/// </summary>
	bool achievementPlayerNotHit = true;
	
	// value between the 2 checks because of jitter when the distance was the same for both
	float reviveTriggerDistance = 1.97f;
	
	public bool Crawling {
		get { return crawling; }		
	}
	
	public bool Shooting {
		get { return shooting; }		
	}
	
	/// <summary>
	/// Base damage values captured from the emitter components in InitWeapons, so DamagePowerUpCR
	/// can set doubled values and then restore these.
	/// </summary>
	float damageBulletsL1;
	float damageBulletsL2;
	float damageBulletsL3;
	float damageBulletsUzi;
	float damageBulletsShotgunL1;
	float damageBulletsShotgunL2;
	float damageFlamerL1;
	float damageFlamerL2;
	float damageFlamerL3;
	/// <summary>
	/// Fallback damage values kept only when child 0 of the matching pool has no damage component;
	/// otherwise InitWeapons overwrites them.
	/// </summary>
	float rocketDamageL1 = 150;
	float rocketDamageL2 = 175;
	float rocketDamageL3 = 200;
	float arrowDamageL1 = 175;
	float arrowDamageL2 = 200;
	float grenadeDamage = 175;
	float bombDamageL1 = 175;
	float bombDamageL2 = 175;
	float molotovDamage = 15;
	
	BulletParticle bulletParticleL1;
	BulletParticle bulletParticleL2;
	BulletParticle bulletParticleL3;
	BulletParticle bulletParticleUzi;
	BulletParticle bulletParticleShotgunL1;
	BulletParticle bulletParticleShotgunL2;
	/// <summary>
	/// One AttackerInfo created in Awake and reused for every melee hit; its Damage is overwritten
	/// right before each message is sent.
	/// </summary>
	AttackerInfo ai;
	/// <summary>
	/// Handshake between coroutines: ReloadWeapon and FinishReloadingWeapon raise it,
	/// ShootReloadableWeapon consumes it for one shot. Starting true lets the first press fire at
	/// once.
	/// </summary>
	bool reloadReady = true;
	FireParticle flamerParticleL1, flamerParticleL2, flamerParticleL3;
	/// <summary>
	/// Lets the first press emit one bullet at once for instant feedback, at most once per 0.5 s
	/// through WaitForNextBullet.
	/// </summary>
	bool shootFirstBullet = true;
	
	float initialMoveSpeed;
	bool powerUpDefenseOn = false;
	bool powerUpSpeedOn = false;
	bool powerUpDamageOn = false;
	
	/// <summary>
	/// Set in Awake: 1500 in survival mode, otherwise from PP_MaxHealth; every health refill copies
	/// this value.
	/// </summary>
	float maxHealth;
	
	#region animation	
	Animation anim;
	#endregion
	
	#region shooting	
	/// <summary>
	/// Keeps a single ShootReloadableWeapon loop running; set when firing starts and cleared in
	/// WeaponStop.
	/// </summary>
	bool shootingReloadableWeapon;
	/// <summary>
	/// Pool counts, lists and next indices; each index wraps from count − 1 back to 0, with no
	/// check of whether the object is still in flight, so a pool's child count limits how many can
	/// be airborne at once.
	/// </summary>
	int rocketPoolCount, arrowPoolCount, grenadePoolCount, bombPoolCount, molotovPoolCount;
	ArrayList rocketsPool, arrowsPool, grenadesPool, bombsPool, molotovsPool;
	int currentRocketIndex, currentArrowIndex, currentGrenadeIndex, currentBombIndex, currentMolotovIndex;
	/// <summary>
	/// True for manual aim with the stick or cursor, false for auto-aim with a locked target;
	/// starts true.
	/// </summary>
	bool shootStickMode = true;
	Transform currentProjectileObject, currentProjectileObject2;
	/// <summary>
	/// Cached in Awake and used everywhere in place of transform.
	/// </summary>
	Transform xForm;
	#endregion

	
	#region materials
	/// <summary>
	/// Copies of playerMaterialOriginal tinted in Awake; shared by the power-up and hurt
	/// coroutines, which restore one another's tint when they end.
	/// </summary>
	Material playerMaterialDamage;
	Material playerMaterialDefense;
	Material playerMaterialSpeed;
	Material playerMaterialHurt;
	#endregion

	
	/// <summary>
	/// Planar input with y always 0; whether it is zero picks idle against move animations and the
	/// throw and fire clips, and its direction feeds the melee target search.
	/// </summary>
	Vector3 moveVector;
	/// <summary>
	/// Desired facing from the LookingDirection setter or, while locked on, from LateUpdate; the
	/// bat lunge moves along it.
	/// </summary>
	Vector3 lookingDirection;
	
	int timesDied = 0;
	public int TimesDied {
	 get {return timesDied;} set { timesDied = value; }}
	
	private Transform targetTriangleTransform;
	public bool TargetLocked { get { return targetLocked; } }
	
	/// <summary>
	/// True once the current slot's heat reaches 1; WeaponStartShooting refuses to start while it
	/// holds.
	/// </summary>
	private bool OverheatReached { get { if (overheatPercentSlot[currentWeapon] < 1) { return false; } return true; } }
	
	private CharacterController characterController;
	private int foundPowerUps=0;			// counts how many power ups where collected throughout the game
	public PlayerUI PlayerUI {
		set { playerUI = value; }
	}
	
	public int FoundPowerUps {
		get {return foundPowerUps;} set { foundPowerUps = value; }}
	
	/// <summary>
	/// Chooses DieFootball instead of the normal death path when health runs out.
	/// </summary>
	public bool FootBallField{ get { return footballField; } set { footballField = value; } }
	private bool footballField = false;
	
	/// <summary>
	/// Radar marker shown for the remote player's copy; FallCrawlRPC and ReviveFromCrawling switch
	/// it between the alive and dead points.
	/// </summary>
	Transform radarDot;
	/// <summary>
	/// Counts down from 2 after the cursor came too close; PCRotateTowards scales its turn rate by
	/// (2 − timer).
	/// </summary>
	float cursorTooCloseTimer = 0;
	/// <summary>
	/// Cached so that mainController.RevivePossible is written only when the value changes.
	/// </summary>
	bool revivePossible = false;
	#endregion
	#region enums
	public enum WeaponMode {Melee,Ranged,None}
	
	/// <summary>
	/// Returns None whenever weaponEquiped is false, whatever the type code; the bat (10, 11) and
	/// chainsaw (15, 16) count as melee and every other code, including 0 with weaponEquiped still
	/// true, as ranged.
	/// </summary>
	public WeaponMode currentWeaponMode()
	{
		if (weaponEquiped == true)
		{
			switch (currentWeaponType)
			{
				case 10:
				case 11:
				case 15:
				case 16: return WeaponMode.Melee;
				default: return WeaponMode.Ranged;
			}
		}
		return WeaponMode.None;
	}
	#endregion
	
	/// <summary>
	/// Started by name so that SetAutoAimModeSimple can end it with StopCoroutine and the same
	/// name.
	/// </summary>
	public void StartCheckingEnemyTargets ()
	{
		StartCoroutine("CheckEnemyTargets");
	}
	
	public bool IsControllable
	{
		get { return isControllable; }
		
		set {
			isControllable = value;
		}
	}
	
	public bool ShootStickMode
	{
		get {
			return shootStickMode;
		}
		
		// Each time it is set true on the local player another ConstantlyCheckForMostInSightEnemy
		// starts; those loops end once the mode turns false.
		set {
			shootStickMode = value;

			if (shootStickMode && !isRemote)
			{
				StartCoroutine(ConstantlyCheckForMostInSightEnemy());
			}
		}
	}
	
	/// <summary>
	/// Blocks further control first; the win clip is skipped while crawling, and the achievement
	/// needs the player never to have taken damage, as tracked in achievementPlayerNotHit.
	/// </summary>
	public void WinLevel() {
		isControllable = false;
		if (!crawling) {
			anim.Play("win");
			Utils.PlaySoundClip(audioSourceOne, soundWin);
		}
		
		if (achievementPlayerNotHit)
		{
			Utils.PostAchievement(Utils.Achievement.Untouchable);
		}
	}
	
	/// <summary>
	/// Reuses the throwGrenade clip, which Awake puts on layer 2 with upper-body mixing, so the
	/// legs keep their current clip.
	/// </summary>
	[RPC] public void PlayReviveOtherPlayerAnimationSimple()
	{
		if (!crawling)
		{
			anim.CrossFade("throwGrenade", 0.1f);
		}
	}
	
	/// <summary>
	/// RPCMode.All includes the sender, so in network games this player's own copy plays the clip
	/// through the RPC as well; offline it is played directly.
	/// </summary>
	public void PlayReviveOtherPlayerAnimation()
	{
		if (Utils.IsNetworkGame) 
			networkView.RPC("PlayReviveOtherPlayerAnimationSimple", RPCMode.All);
		else
			PlayReviveOtherPlayerAnimationSimple();
	}
	
	/// <summary>
	/// Maps the 2D input x and y onto world x and z; Update reads the result each frame.
	/// </summary>
	public Vector2 MovementDirection {
		get {
			return new Vector2(moveVector.x, moveVector.z);
		}
		
		set {
			moveVector = new Vector3(value.x, 0, value.y);
		}
	}
	
	/// <summary>
	/// The getter reports the actual facing from the transform while the setter stores the desired
	/// facing and turns toward it at once, but only while the player is controllable.
	/// </summary>
	public Vector2 LookingDirection {
		get {
			return new Vector2(xForm.forward.x, xForm.forward.z);
		}
		
		set {
			lookingDirection = new Vector3(value.x, 0, value.y);
			if (isControllable)
				RotateTowards(lookingDirection);
		}
	}
	
	public Vector3 Position {
		get {
			return xForm.position;
		}
		
		set {
			xForm.position = value;
		}
	}
	
	public int CurrentWeapon
	{
		get {
			return currentWeapon;
		}
	}
	
	
	public float Health
	{
		get {
			return health;
		}
	}
	public float MaxHealth {
		get {
			return maxHealth;
		}
	}
	public int Lives {
		get {
			return lives;
		}
	}
	#region action functions	
	/// <summary>
	/// Ignored without a weapon, without control or while crawling. Bat codes 10 and 11 start the
	/// combo coroutine instead of the reloadable fire path, and a second press while it runs only
	/// renews attackCombo.
	/// </summary>
	public void StartShooting() {
		if (weaponEquiped && isControllable && !crawling) {
			switch (currentWeaponType)
			{
				case 10:
				case 11:
					attackCombo = true;
					// Set for the bat too, so that releasing the stick calls StopShooting.
					shooting = true;
					if (!meleeAttacking) {
						StartCoroutine(BaseballBatAttack());
					}
					break;
				default:
					WeaponStartShooting();				
					break;
			}
		}
	}
	
	/// <summary>
	/// Clearing attackCombo ends the bat combo after its current swing.
	/// </summary>
	public void StopShooting() {
		attackCombo = false;
		WeaponStopShooting();
	}
	
	/// <summary>
	/// The owning instance tells the other machine first, then both sides run SwitchWeaponSimple;
	/// SwitchWeaponRPC ignores the call unless it lands on the remote copy.
	/// </summary>
	public void SwitchWeapon(int newWeaponNumber) {
		if (Utils.IsNetworkGame && networkView != null && !isRemote) {
			networkView.RPC("SwitchWeaponRPC", Utils.OtherNetworkPlayer,  newWeaponNumber);
		}
		SwitchWeaponSimple(newWeaponNumber);
	}
	
	[RPC] public void SwitchWeaponRPC(int newWeaponNumber) {
		if (isRemote) {
			SwitchWeaponSimple(newWeaponNumber);
		}
	}
	

	/// <summary>
	/// While crawling any request is forced to slot 0. Firing is stopped before the slot changes,
	/// so WeaponStop still sees the old weapon type and tears down its emitters and sounds.
	/// </summary>
	private void SwitchWeaponSimple(int newWeaponNumber) {
		if (crawling) {
			newWeaponNumber = 0;
		}
		
		if (newWeaponNumber!=0)
		{
			Utils.PlaySoundClip(audioSourceOne, soundChangeWeapon);
		}
		
		WeaponStopShooting();
		currentWeapon = newWeaponNumber;
		// Slot numbers outside 0 to 3 leave currentWeaponType unchanged.
		switch (currentWeapon) {
		case 0: currentWeaponType = 0;
			break;
		case 1: currentWeaponType = weaponA;
			break;
		case 2: currentWeaponType = weaponB;
			break;
		case 3: currentWeaponType = weaponC;
			break;
		}
		// This method only ever raises weaponEquiped; choosing slot 0 or an empty slot leaves it
		// as it was.
		if (currentWeaponType != 0) {
			weaponEquiped = true;
		}
		
		// Each branch sets the shooting point and turns on just that weapon's model (flame thrower
		// and uzis use two); type 0 and the throwables show none.
		switch (currentWeaponType) {
		case 0: // no weapon
			shootingPointOffset = throwOffset;
			
			W_BaseballBat.active = false;
			W_Bow.active = false;
			W_ChainGun.active = false;
			W_ChainSaw.active = false;
			W_FlameThrower.active = false;
			W_FlameThrowerBack.active = false;
			W_GrenadeLauncher.active = false;
			W_MachineGun.active = false;
			W_RocketLauncher.active = false;
			W_Shotgun.active = false;
			W_UziR.active = false;
			W_UziL.active = false;
			break;
			
		case 1: case 2: // Machine gun
			muzzleFlash.transform.localPosition = muzzleFlashLocalPositionMG;
			shootingPointOffset = particleMachineGunEmitterL1.transform.localPosition;
			
			W_BaseballBat.active = false;
			W_Bow.active = false;
			W_ChainGun.active = false;
			W_ChainSaw.active = false;
			W_FlameThrower.active = false;
			W_FlameThrowerBack.active = false;
			W_GrenadeLauncher.active = false;
			W_MachineGun.active = true;
			W_RocketLauncher.active = false;
			W_Shotgun.active = false;
			W_UziR.active = false;
			W_UziL.active = false;
			break;
			
		case 3: // ChainGun
			muzzleFlash.transform.localPosition = muzzleFlashLocalPositionCG;
			shootingPointOffset = particleChainGunEmitter.transform.localPosition;
			
			W_BaseballBat.active = false;
			W_Bow.active = false;
			W_ChainGun.active = true;
			W_ChainSaw.active = false;
			W_FlameThrower.active = false;
			W_FlameThrowerBack.active = false;
			W_GrenadeLauncher.active = false;
			W_MachineGun.active = false;
			W_RocketLauncher.active = false;
			W_Shotgun.active = false;
			W_UziR.active = false;
			W_UziL.active = false;
			break;
			
		case 4: case 5: case 6:// Rocket Launcher
			shootingPointOffset = rocketOffset;
			
			W_BaseballBat.active = false;
			W_Bow.active = false;
			W_ChainGun.active = false;
			W_ChainSaw.active = false;
			W_FlameThrower.active = false;
			W_FlameThrowerBack.active = false;
			W_GrenadeLauncher.active = false;
			W_MachineGun.active = false;
			W_RocketLauncher.active = true;
			W_Shotgun.active = false;
			W_UziR.active = false;
			W_UziL.active = false;
			break;
			
		case 7: case 8: case 9: // Flame Thrower
			shootingPointOffset = particleFlameThrowerEmitterL1.transform.localPosition;
			
			W_BaseballBat.active = false;
			W_Bow.active = false;
			W_ChainGun.active = false;
			W_ChainSaw.active = false;
			W_FlameThrower.active = true;
			W_FlameThrowerBack.active = true;
			W_GrenadeLauncher.active = false;
			W_MachineGun.active = false;
			W_RocketLauncher.active = false;
			W_Shotgun.active = false;
			W_UziR.active = false;
			W_UziL.active = false;
			break;
			
		case 10: case 11:  // BaseballBat
			// Bat hits are checked around baseballOffset, not a shooting point, so a zero offset
			// makes aiming measure from the body centre.
			shootingPointOffset = Vector3.zero;
			
			W_BaseballBat.active = true;
			W_Bow.active = false;
			W_ChainGun.active = false;
			W_ChainSaw.active = false;
			W_FlameThrower.active = false;
			W_FlameThrowerBack.active = false;
			W_GrenadeLauncher.active = false;
			W_MachineGun.active = false;
			W_RocketLauncher.active = false;
			W_Shotgun.active = false;
			W_UziR.active = false;
			W_UziL.active = false;
			break;
			
		case 12: case 13: case 14: // Bombs and Molotov
			shootingPointOffset = throwOffset;
			
			W_BaseballBat.active = false;
			W_Bow.active = false;
			W_ChainGun.active = false;
			W_ChainSaw.active = false;
			W_FlameThrower.active = false;
			W_FlameThrowerBack.active = false;
			W_GrenadeLauncher.active = false;
			W_MachineGun.active = false;
			W_RocketLauncher.active = false;
			W_Shotgun.active = false;
			W_UziR.active = false;
			W_UziL.active = false;
			break;
			
		case 15: case 16: // ChainSaw
			shootingPointOffset = chainsawOffset;
			
			W_BaseballBat.active = false;
			W_Bow.active = false;
			W_ChainGun.active = false;
			W_ChainSaw.active = true;
			W_FlameThrower.active = false;
			W_FlameThrowerBack.active = false;
			W_GrenadeLauncher.active = false;
			W_MachineGun.active = false;
			W_RocketLauncher.active = false;
			W_Shotgun.active = false;
			W_UziR.active = false;
			W_UziL.active = false;
			break;

		case 17: case 18: // Shotgun
			muzzleFlash.transform.localPosition = muzzleFlashLocalPositionShotgun;
			shootingPointOffset = particleShotGunEmitterL1.transform.localPosition;
			
			W_BaseballBat.active = false;
			W_Bow.active = false;
			W_ChainGun.active = false;
			W_ChainSaw.active = false;
			W_FlameThrower.active = false;
			W_FlameThrowerBack.active = false;
			W_GrenadeLauncher.active = false;
			W_MachineGun.active = false;
			W_RocketLauncher.active = false;
			W_Shotgun.active = true;
			W_UziR.active = false;
			W_UziL.active = false;
			break;
			
		case 19: case 20: // GrenadeLauncher
			muzzleFlash.transform.localPosition = muzzleFlashLocalPositionGranadeLauncher;
			shootingPointOffset = grenadeLauncherOffset;
			
			W_BaseballBat.active = false;
			W_Bow.active = false;
			W_ChainGun.active = false;
			W_ChainSaw.active = false;
			W_FlameThrower.active = false;
			W_FlameThrowerBack.active = false;
			W_GrenadeLauncher.active = true;
			W_MachineGun.active = false;
			W_RocketLauncher.active = false;
			W_Shotgun.active = false;
			W_UziR.active = false;
			W_UziL.active = false;
			break;
			
		case 21: case 22: // Double Uzi
			muzzleFlash.transform.localPosition = muzzleFlashLocalPositionUzi;
			// Uzi bullets come from particlePositionL and particlePositionR at fire time, so
			// aiming uses the body centre here too.
			shootingPointOffset = Vector3.zero;
			
			W_BaseballBat.active = false;
			W_Bow.active = false;
			W_ChainGun.active = false;
			W_ChainSaw.active = false;
			W_FlameThrower.active = false;
			W_FlameThrowerBack.active = false;
			W_GrenadeLauncher.active = false;
			W_MachineGun.active = false;
			W_RocketLauncher.active = false;
			W_Shotgun.active = false;
			W_UziR.active = true;
			W_UziL.active = true;
			break;
			
			case 23: case 24: // Bow and Arrow
			shootingPointOffset = bowOffset;
			
			W_BaseballBat.active = false;
			W_Bow.active = true;
			W_ChainGun.active = false;
			W_ChainSaw.active = false;
			W_FlameThrower.active = false;
			W_FlameThrowerBack.active = false;
			W_GrenadeLauncher.active = false;
			W_MachineGun.active = false;
			W_RocketLauncher.active = false;
			W_Shotgun.active = false;
			W_UziR.active = false;
			W_UziL.active = false;
			break;
		}
	}

	/// <summary>
	/// Booleans are sent as 1 or 0 over the RPC; only the owning instance sends, and the local
	/// change is applied either way.
	/// </summary>
	public void SetAutoAimMode(bool autoAimOn)
	{
		if (Utils.IsNetworkGame && networkView != null && !isRemote) {
			if (autoAimOn)
			{
				networkView.RPC("SetAutoAimModeRPC", Utils.OtherNetworkPlayer, 1);
			}
			else
			{
				networkView.RPC("SetAutoAimModeRPC", Utils.OtherNetworkPlayer, 0);
			}
		}
		SetAutoAimModeSimple(autoAimOn);
	}
	
	[RPC] public void SetAutoAimModeRPC(int autoAimOn) {
		if (isRemote) {
			if (autoAimOn==1) {
				SetAutoAimModeSimple(true);
			}
			else {
				SetAutoAimModeSimple(false);
			}
		}
	}
	
	/// <summary>
	/// Turning auto-aim on hides the triangle, then locks at once onto entry 0 of the shared enemy
	/// list if any exist; the CheckEnemyTargets loop then moves the lock to the nearest enemy every
	/// half second.
	/// </summary>
	public void SetAutoAimModeSimple(bool autoAimOn)
	{
		if (autoAimOn)
		{
			ShootStickMode = false;
			targetLocked = false;
			
			if (triangleTarget)
				triangleTarget.gameObject.SetActiveRecursively(false);

			if (enemyTargets.Count>0)
			{
				if (!isRemote) {
					triangleTarget.gameObject.SetActiveRecursively(true);
					triangleTarget.SetTarget(enemyTargets[0]);
				}
				targetLocked = true;
				newTargetFound = true;
				timerNewTargetRotate = timerNewTargetRotateFull;
			}

			StopCoroutine("CheckEnemyTargets"); // just in case it's already started
			StartCoroutine("CheckEnemyTargets");
		}
		else
		{
			// Setting ShootStickMode true also starts the sight-distance coroutine on the local
			// player, which manual aiming relies on.
			ShootStickMode = true;
			
			StopCoroutine("CheckEnemyTargets");
			
			targetLocked = false;
			if (triangleTarget)
				triangleTarget.gameObject.SetActiveRecursively(false);
		}
	}

	public bool WeaponEquiped
	{
		get {
			return weaponEquiped;
		}
	}
	
	public void TeleportTo(Vector3 newPosition) {
		xForm.position = newPosition;
	}
	/// <summary>
	/// A life pickup also refills health to maxHealth.
	/// </summary>
	public void AddLife(int powerUp) {
		lives += powerUp;
		if (!isRemote) {
			playerUI.UpdatePlayerLives(lives);
		}
		health = maxHealth;
		if (!isRemote) {
			playerUI.UpdateHealthBar(1);
		}
	}
	/// <summary>
	/// Dropping to idle1 and stopping the weapon means a knocked-down or crawling player is not
	/// left firing.
	/// </summary>
	public void StopControllingPlayer() {
		isControllable = false;
		anim.CrossFade("idle1");
		WeaponStopShooting();
	}
	
	public void ResumeControllingPlayer() {
		isControllable = true;
	}
	#endregion
	
	/// <summary>
	/// Maps the current weapon type to seconds between 0.012 heat steps. Types 10 to 12 share the
	/// first bomb rate and 15 to 17 the first shotgun rate; any other code, 0 included, gives 1 s.
	/// Type 1 gives 100 s per step, and WeaponStartShooting does not raise heat for type 1 at all.
	/// </summary>
	public float OverheatRateValue() {
		switch(currentWeaponType) {
		case 1: return 100;
		case 2: return overheatRateMG2;
		case 3: return overheatRateChainGun;
		case 4:	return overheatRateRL1;
		case 5: return overheatRateRL2;
		case 6: return overheatRateRL3;
		case 7: return overheatRateFT1;
		case 8: return overheatRateFT2;
		case 9: return overheatRateFT3;
		case 10: case 11: case 12: return overheatRateBomb1;
		case 13: return overheatRateBomb2;
		case 14: return overheatRateMolotov;
		case 15: case 16: case 17: return overheatRateShotgun1;
		case 18: return overheatRateShotgun2;
		case 19: return overheatRateGrenadeLauncher1;
		case 20: return overheatRateGrenadeLauncher2;
		case 21: return overheatRateUzis1;
		case 22: return overheatRateUzis2;
		case 23: return overheatRateBow1;
		case 24: return overheatRateBow2;
		}
		return 1f;
	}
	
	public void SavePPStats() {
		if (achievementPlayerNotHit) {
				EPP.SetInt("PPA_PlayerNotHit", 1);
		} else {
			EPP.SetInt("PPA_PlayerNotHit", 0);
		}
	}
	
	public void AddPowerUpStats() {
		foundPowerUps++;
	}
	
	public int WeaponA {
		get {return weaponA;}
	}
	public int WeaponB {
		get {return weaponB;}
	}
	public int WeaponC {
		get {return weaponC;}
	}
	
	/// <summary>
	/// The knock-down runs on the owner first and is mirrored here only on the remote copy.
	/// </summary>
	[RPC] public void StartFallDownRPC() {
		if (isRemote) {
			StartCoroutine(FallDown());
		}
	}
	
	/// <summary>
	/// feltDown makes this a no-op while a knock-down is already under way; control returns after
	/// 1.33 s unless the player died meanwhile, and feltDown clears fallDownInterval seconds later.
	/// </summary>
	IEnumerator FallDown() {
		if (!feltDown && !dead) {
			feltDown = true;
			StopControllingPlayer();
			anim["fallDown"].time = 0;
			anim.CrossFade("fallDown");
			// Only the owning instance forwards the knock-down, so the remote copy receiving it
			// does not send it back.
			if (!isRemote && networkView) {
				networkView.RPC("StartFallDownRPC", Utils.OtherNetworkPlayer);
			}
			yield return new WaitForSeconds(1.33f);
			if (!dead) {
				ResumeControllingPlayer();
			}
			yield return new WaitForSeconds(fallDownInterval);
			feltDown = false;
		}
	}
	
	/// <summary>
	/// Co-op replacement for death. If the main controller's playerControllerStartedCrawling
	/// returns false, the player dies outright through DieCoOp instead.
	/// </summary>
	IEnumerator FallCrawl() {
		if (!crawling && !dead) {
			MainController mainController = (MainController) GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));
			if (!mainController) {
				Debug.LogError("mainController not initialized in player controller");
			}
			
			if (mainController.playerControllerStartedCrawling(this)) {
				crawling = true;
				
				StartCoroutine(CheckReviveRadius());
				
				// With more than one player listed, the shared player list is told which transform
				// is crawling.
				if (AManager.instance.playerList.Count>1) {
					AManager.instance.playerList.SetCrawlingPlayer(transform);
				}
				
				StopControllingPlayer();
				anim["crawlFall"].time = 0;
				anim.CrossFade("crawlFall", 0.1f);
				
				yield return new WaitForSeconds(anim["crawlFall"].length);
				if (!dead) {
					ResumeControllingPlayer();
				}
				
				// The weapon is dropped only after the fall clip ends; SwitchWeapon on the owner
				// also tells the other machine.
				currentWeaponBeforeCrawling = currentWeapon;
				currentWeapon = 0;
				SwitchWeapon(currentWeapon);
				
				// All heat coroutines are stopped by name and the three HUD bars zeroed, since a
				// crawling player cannot fire.
				StopCoroutine("OverheatIncreaseSlot1");
				StopCoroutine("OverheatDecreaseSlot1");
				StopCoroutine("OverheatIncreaseSlot2");
				StopCoroutine("OverheatDecreaseSlot2");
				StopCoroutine("OverheatIncreaseSlot3");
				StopCoroutine("OverheatDecreaseSlot3");
				
				if (!isRemote) playerUI.UpdateOverheatSlot(1, 0);
				if (!isRemote) playerUI.UpdateOverheatSlot(2, 0);
				if (!isRemote) playerUI.UpdateOverheatSlot(3, 0);
				if (!isRemote) playerUI.UpdateWeaponTextureAtlas();
			} else {
				DieCoOp();
			}
		}
	}
	
	/// <summary>
	/// Runs every frame while crawling in co-op. The squared distance is compared with 1.97² ≈
	/// 3.88. In network games only the remote copy raises the flag, so the revive option appears on
	/// the partner's machine, while either copy can lower it.
	/// </summary>
	IEnumerator CheckReviveRadius() {
		if (AManager.instance.COOP) {
			Transform otherPlayerTransform;
			if (mainController.PlayerOneTransform == xForm) {
				otherPlayerTransform = mainController.PlayerTwoTransform;
			} else {
				otherPlayerTransform = mainController.PlayerOneTransform;
			}
			
			while (crawling) {
				if ((xForm.position - otherPlayerTransform.position).sqrMagnitude < reviveTriggerDistance * reviveTriggerDistance) {
					if (Utils.IsNetworkGame) {
						if (isRemote) {
							SetRevivePossible(true);
						}
					} else {
						SetRevivePossible(true);
					}
				} else {
					SetRevivePossible(false);
				}
				
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// Forwards only changes, so the main controller sees one write per transition instead of one
	/// per frame.
	/// </summary>
	public void SetRevivePossible(bool value) {
		if (value) {
			if (revivePossible == false) {
				revivePossible = true;
				mainController.RevivePossible = true;
			}
		} else {
			if (revivePossible == true) {
				revivePossible = false;
				mainController.RevivePossible = false;
			}
		}
	}
	
	/// <summary>
	/// The crawling check stops echoes: A revives and sends to B, B revives and sends back, and A,
	/// no longer crawling, ignores it.
	/// </summary>
	[RPC] public void ReviveFromCrawlingRPC() {
		if (crawling) {
			ReviveFromCrawling();
		}
	}
	
	/// <summary>
	/// Restores the weapon slot, health with a short protection window through ResetHealthRevive,
	/// and the player's place in the shared player list.
	/// </summary>
	public void ReviveFromCrawling() {
		crawling = false;
		// Lowered here too, so that the next fall raises it again.
		SetRevivePossible(false);
		
		// With a NetworkView the other copy is told as well, and a remote copy swaps its radar
		// marker back to the alive point.
		if (networkView != null) {
			networkView.RPC("ReviveFromCrawlingRPC", Utils.OtherNetworkPlayer); 
			
			if (isRemote) {
				radarDot = mainCameraController.radarPointAlive;
				mainCameraController.radarPointDead.renderer.enabled = false;
			}
			mainController.ShowAliveCigarIcon(this);
		}
		
		currentWeapon = currentWeaponBeforeCrawling;
		if (!isRemote) playerUI.ShowWeaponSlots();
		if (!isRemote) playerUI.UpdateWeaponTextureAtlas();
		ResetHealthRevive();
		SwitchWeapon(currentWeapon);
		
		AManager.instance.playerList.AddPlayerFromCrawling();
	}
	
	/// <summary>
	/// Same as SetAutoAimModeSimple except that the first lock also needs a weapon equipped.
	/// </summary>
	public void SetAutoAimModeOld(bool autoAimOn)
	{
		if (autoAimOn)
		{
			ShootStickMode = false;
			targetLocked = false;
			
			if (triangleTarget)
				triangleTarget.gameObject.SetActiveRecursively(false);

			if (enemyTargets.Count>0 && weaponEquiped)
			{
				if (!isRemote) {
					triangleTarget.gameObject.SetActiveRecursively(true);
					triangleTarget.SetTarget(enemyTargets[0]);
				}
				targetLocked = true;
				newTargetFound = true;
				timerNewTargetRotate = timerNewTargetRotateFull;
			}

			StopCoroutine("CheckEnemyTargets"); // just in case it's already started
			StartCoroutine("CheckEnemyTargets");
		}
		else
		{
			ShootStickMode = true;
			
			StopCoroutine("CheckEnemyTargets");
			
			targetLocked = false;
			if (triangleTarget)
				triangleTarget.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Collects colliders within 16 units on layers 11 and 13; each match re-runs the
	/// nearest-target check against the shared enemy list, and only in auto-aim mode.
	/// </summary>
	public void AddTargetsInRange()
	{
		Collider[] colliders = Physics.OverlapSphere(xForm.position, checkTargetsInRangeRadius);
		foreach (Collider hit in colliders) {
			if (hit.gameObject.layer == 11 || hit.gameObject.layer == 13) {
				AddEnemyTarget(hit.transform);
			}
		}
	}
	
	public void AddEnemyTarget(Transform newTarget)
	{
		if (!ShootStickMode)
		{
			CheckEnemyTargetsClosest();
		}
	}
	
	/// <summary>
	/// Does nothing useful without enemies or a weapon: then the triangle is hidden and the lock
	/// dropped. Otherwise it locks onto entry 0 if nothing was locked, then picks the nearest entry
	/// by squared distance.
	/// </summary>
	void CheckEnemyTargetsClosest() {
		int count = enemyTargets.Count;

		if (count>0 && weaponEquiped) {
			
			if (!targetLocked) {
				if (!isRemote) {
					triangleTarget.gameObject.SetActiveRecursively(true);
					triangleTarget.SetTarget(enemyTargets[0]);
				}
				targetLocked = true;
				newTargetFound = true;
				timerNewTargetRotate = timerNewTargetRotateFull;
			} 
			int i;
			// Starting value is a squared distance, so only enemies within 100 units can be
			// chosen; if none is closer, enemyTargetIndex keeps its value from the previous call.
			float closestDistance = 10000;
			for (i=0;i<count;i++) {
				Transform currentEntry = enemyTargets[i];
				if ((currentEntry.position-xForm.position).sqrMagnitude<closestDistance) {
					closestDistance = (currentEntry.position-xForm.position).sqrMagnitude;
					enemyTargetIndex = i;
				}
			}
			// Retargets only when the nearest differs from the triangle's current target; the
			// index check guards against a list that shrank since the last call.
			if (enemyTargetIndex < enemyTargets.Count && enemyTargets[enemyTargetIndex] != triangleTarget.targetXForm) {
				if (!isRemote) {
					triangleTarget.gameObject.animation.Play();
					triangleTarget.SetTarget(enemyTargets[enemyTargetIndex]);
				}
				targetLocked = true;
				newTargetFound = true;
				timerNewTargetRotate = timerNewTargetRotateFull;
			}
		} else {
			if (triangleTarget) triangleTarget.gameObject.SetActiveRecursively(false);
			targetLocked = false;
		}
	}
	
	/// <summary>
	/// Pushes the player at the given velocity for jumpHitTime seconds, pinning y to 0 each frame;
	/// a call made while a push runs just yields once and ends.
	/// </summary>
	public IEnumerator ImpactMove(Vector3 moveDirectionSpeed) {
		if (!impactMoving) {
			impactMoving = true;
			float timer = 0;
			while (timer < jumpHitTime) {
				if (xForm.position.y != 0) {
					xForm.position = new Vector3(xForm.position.x, 0, xForm.position.z);
				}
				characterController.Move(moveDirectionSpeed * Time.deltaTime);
				timer += Time.deltaTime;
				yield return null;
			}
			impactMoving = false;
		} else {
			yield return null;
		}
	}
	
	/// <summary>
	/// Polls every checkEnemyTargetsFrequency seconds until manual aim is switched back on.
	/// </summary>
	IEnumerator CheckEnemyTargets ()
	{
		while (!ShootStickMode) {
			CheckEnemyTargetsClosest();
		
			yield return new WaitForSeconds (checkEnemyTargetsFrequency);
		}
	}
	
	public void UpdatePlayerLives () {
		if (!isRemote) playerUI.UpdatePlayerLives (lives);
	}
	
	[RPC] public void InitWeaponSlotsRPC(int aWeaponA, int aWeaponB, int aWeaponC, int aCurrentWeapon) {
		if (isRemote) {
			InitWeaponSlots(aWeaponA, aWeaponB, aWeaponC, aCurrentWeapon);
		}
	}
	
	/// <summary>
	/// Order matters: codes are stored first so SwitchWeapon can map the slot, then InitWeapons
	/// builds the pools from these codes, and last the owner mirrors the call to the other machine;
	/// on the remote copy neither SwitchWeapon nor this method sends anything.
	/// </summary>
	public void InitWeaponSlots (int aWeaponA, int aWeaponB, int aWeaponC, int aCurrentWeapon) {
		weaponA = aWeaponA;
		weaponB = aWeaponB;
		weaponC = aWeaponC;
		
		// initialize icons in HUD
		if (!isRemote) playerUI.UpdateWeaponTexture(1, weaponA);
		if (!isRemote) playerUI.UpdateWeaponTexture(2, weaponB);
		if (!isRemote) playerUI.UpdateWeaponTexture(3, weaponC);
		
		SwitchWeapon(aCurrentWeapon);
		if (!isRemote) playerUI.InitWeaponSlots();
		
		InitWeapons();
		
		if (networkView != null && !isRemote) {
	       	networkView.RPC("InitWeaponSlotsRPC", Utils.OtherNetworkPlayer, weaponA, weaponB, weaponC, aCurrentWeapon);  
		}
	}
	
	/// <summary>
	/// Captures base damages and builds projectile pools from the current slot codes; must run
	/// after the slot codes are set and before any projectile weapon fires.
	/// </summary>
	void InitWeapons() {
		// Falls back to the first emitter found among the children when none is assigned.
		if (particleMachineGunEmitterL1 == null) particleMachineGunEmitterL1 = (ParticleEmitter)GetComponentInChildren(typeof(ParticleEmitter));

		// particle emitter damage propagation
		bulletParticleL1 = (BulletParticle)particleMachineGunEmitterL1.GetComponent(typeof(BulletParticle));
		bulletParticleL2 = (BulletParticle)particleMachineGunEmitterL2.GetComponent(typeof(BulletParticle));
		bulletParticleL3 = (BulletParticle)particleChainGunEmitter.GetComponent(typeof(BulletParticle));
		bulletParticleUzi = (BulletParticle)particleUziEmitter.GetComponent(typeof(BulletParticle));
		bulletParticleShotgunL1 = (BulletParticle)particleShotGunEmitterL1.GetComponent(typeof(BulletParticle));
		bulletParticleShotgunL2 = (BulletParticle)particleShotGunEmitterL2.GetComponent(typeof(BulletParticle));
		flamerParticleL1 = (FireParticle)particleFlameThrowerEmitterL1.GetComponent(typeof(FireParticle));
		flamerParticleL2 = (FireParticle)particleFlameThrowerEmitterL2.GetComponent(typeof(FireParticle));
		flamerParticleL3 = (FireParticle)particleFlameThrowerEmitterL3.GetComponent(typeof(FireParticle));

		damageBulletsShotgunL1 = bulletParticleShotgunL1.hitPoints;
		damageBulletsShotgunL2 = bulletParticleShotgunL2.hitPoints;
		damageBulletsL1 = bulletParticleL1.hitPoints;
		damageBulletsL2 = bulletParticleL2.hitPoints;
		damageBulletsL3 = bulletParticleL3.hitPoints;
		damageBulletsUzi = bulletParticleUzi.hitPoints;
		damageFlamerL1 = flamerParticleL1.hitPoints;
		damageFlamerL2 = flamerParticleL2.hitPoints;
		damageFlamerL3 = flamerParticleL3.hitPoints;
		
		// Damage for each projectile kind is read from child 0 of its pool parent, so every child
		// of a pool is assumed to carry the same value.
		BulletReact rocketComponentL1 = (BulletReact)rocketPoolParentL1.GetChild(0).GetComponent(typeof(BulletReact));
		if (rocketComponentL1) {
			rocketDamageL1 = rocketComponentL1.explosionDamage;
		}
		BulletReact rocketComponentL2 = (BulletReact)rocketPoolParentL2.GetChild(0).GetComponent(typeof(BulletReact));
		if (rocketComponentL2) {
			rocketDamageL2 = rocketComponentL2.explosionDamage;
		}
		BulletReact rocketComponentL3 = (BulletReact)rocketPoolParentL3.GetChild(0).GetComponent(typeof(BulletReact));
		if (rocketComponentL3) {
			rocketDamageL3 = rocketComponentL3.explosionDamage;
		}
		ArrowReact arrowComponentL1 = (ArrowReact)arrowsPoolParentL1.GetChild(0).GetComponent(typeof(ArrowReact));
		if (arrowComponentL1) {
			arrowDamageL1 = arrowComponentL1.explosionDamage;
		}
		ArrowReact arrowComponentL2 = (ArrowReact)arrowsPoolParentL2.GetChild(0).GetComponent(typeof(ArrowReact));
		if (arrowComponentL2) {
			arrowDamageL2 = arrowComponentL2.explosionDamage;
		}
		GrenadeReact grenadeComponent = (GrenadeReact)grenadePoolParent.GetChild(0).GetComponent(typeof(GrenadeReact));
		if (grenadeComponent) {
			grenadeDamage = grenadeComponent.explosionDamage;
		}
		GrenadeReact bombComponentL1 = (GrenadeReact)bombPoolParentL1.GetChild(0).GetComponent(typeof(GrenadeReact));
		if (bombComponentL1) {
			bombDamageL1 = bombComponentL1.explosionDamage;
		}
		GrenadeReact bombComponentL2 = (GrenadeReact)bombPoolParentL2.GetChild(0).GetComponent(typeof(GrenadeReact));
		if (bombComponentL2) {
			bombDamageL2 = bombComponentL2.explosionDamage;
		}
		GrenadeReact molotovComponent = (GrenadeReact)molotovPoolParent.GetChild(0).GetComponent(typeof(GrenadeReact));
		if (molotovComponent) {
			molotovDamage = molotovComponent.explosionDamage;
		}
		
		// When several slots hold rocket codes, level 1 wins over 2 and 2 over 3; with no rocket
		// code the level 1 pool is built anyway.
		if (weaponA == 4 || weaponB==4 || weaponC==4) {
			rocketPoolCount = rocketPoolParentL1.childCount;
			rocketsPool = new ArrayList(rocketPoolCount);
			for (int i=0;i<rocketPoolCount;i++) {
				rocketsPool.Add(rocketPoolParentL1.GetChild(i));				
			}
		} else if (weaponA == 5 || weaponB==5 || weaponC==5) {
			rocketPoolCount = rocketPoolParentL2.childCount;
			rocketsPool = new ArrayList(rocketPoolCount);
			for (int i=0;i<rocketPoolCount;i++) {
				rocketsPool.Add(rocketPoolParentL2.GetChild(i));				
			}
		} else if (weaponA == 6 || weaponB==6 || weaponC==6) {
			rocketPoolCount = rocketPoolParentL3.childCount;
			rocketsPool = new ArrayList(rocketPoolCount);
			for (int i=0;i<rocketPoolCount;i++) {
				rocketsPool.Add(rocketPoolParentL3.GetChild(i));				
			}
		} else {
			
			rocketPoolCount = rocketPoolParentL1.childCount;
			rocketsPool = new ArrayList(rocketPoolCount);
			for (int i=0;i<rocketPoolCount;i++) {
				rocketsPool.Add(rocketPoolParentL1.GetChild(i));				
			}
		}
		
		// Arrow, bomb, molotov and grenade pools are built only when a matching code is in some
		// slot; otherwise those lists stay null.
		if (weaponA == 23 || weaponB==23 || weaponC==23) {
			arrowPoolCount = arrowsPoolParentL1.childCount;
			arrowsPool = new ArrayList(arrowPoolCount);
			for (int i=0;i<arrowPoolCount;i++) {
				arrowsPool.Add(arrowsPoolParentL1.GetChild(i));				
			}
		} else if (weaponA == 24 || weaponB==24 || weaponC==24) {
			arrowPoolCount = arrowsPoolParentL2.childCount;
			arrowsPool = new ArrayList(arrowPoolCount);
			for (int i=0;i<arrowPoolCount;i++) {
				arrowsPool.Add(arrowsPoolParentL2.GetChild(i));				
			}
		}
		
		if (weaponA == 12 || weaponB==12 || weaponC==12) {
			bombPoolCount = bombPoolParentL1.childCount;
			bombsPool = new ArrayList(bombPoolCount);
			for (int i=0;i<bombPoolCount;i++) {
				bombsPool.Add(bombPoolParentL1.GetChild(i));				
			}
		} else if (weaponA == 13 || weaponB==13 || weaponC==13) {
			bombPoolCount = bombPoolParentL2.childCount;
			bombsPool = new ArrayList(bombPoolCount);
			for (int i=0;i<bombPoolCount;i++) {
				bombsPool.Add(bombPoolParentL2.GetChild(i));				
			}
		}
		
		if (weaponA == 14 || weaponB==14 || weaponC==14) {
			molotovPoolCount = molotovPoolParent.childCount;
			molotovsPool = new ArrayList(molotovPoolCount);
			for (int i=0;i<molotovPoolCount;i++) {
				molotovsPool.Add(molotovPoolParent.GetChild(i));				
			}
		}
		
		if (weaponA == 19 || weaponB==19 || weaponC==19 || weaponA == 20 || weaponB==20 || weaponC==20) {
			grenadePoolCount = grenadePoolParent.childCount;
			grenadesPool = new ArrayList(grenadePoolCount);
			for (int i=0;i<grenadePoolCount;i++) {
				grenadesPool.Add(grenadePoolParent.GetChild(i));				
			}
		}
		
		// Ends with a stop so a weapon that was firing before re-initialisation does not keep its
		// emitters and sounds running.
		WeaponStopShooting();
	}
		
	/// <summary>
	/// Pins the slot at full heat, plays the long overheat sound for the chain gun and flame
	/// throwers and the short one otherwise, then stops the weapon 0.1 s later; that stop starts
	/// cooling through OverheatDecrease.
	/// </summary>
	IEnumerator OverheatMaxCR() {
		overheatPercentSlot[currentWeapon] = 1;
		if (!isRemote) playerUI.UpdateOverheatSlot(currentWeapon, 1);
		switch (currentWeaponType)
		{
			case 3: case 7: case 8: case 9:
				Utils.PlaySoundClip(audioSourceOne, soundOverheat);
				break;
		
			default:
				Utils.PlaySoundClip(audioSourceOne, soundOverheatQuick);
				break;
		}		
		yield return new WaitForSeconds(0.1f);
		
		WeaponStop(currentWeaponType);		
	}
	
	/// <summary>
	/// One-off flash of the given length, used by single-shot weapons.
	/// </summary>
	IEnumerator MuzzleBurst(float muzzleTime) {
		muzzleFlash.enabled = true;
		yield return new WaitForSeconds(muzzleTime);
		muzzleFlash.enabled = false;
	}
	
	/// <summary>
	/// Non-zero wait: a repeating cycle of muzzleFlashTime lit and waitTime dark with one shell per
	/// cycle, so 0.025 gives a 0.125 s period and 8 shells per second. Zero: the flash stays lit
	/// and shells drop every muzzleFlashTime. Runs until WeaponStop stops it by name.
	/// </summary>
	IEnumerator MuzzleFlash(float waitTime) {
		if (waitTime != 0) {
			while (true) {
				glowCircle.enabled = true;
				muzzleFlash.enabled = true;
				particleFallingBullet.Emit (1);
				yield return new WaitForSeconds(muzzleFlashTime);
				glowCircle.enabled = false;
				muzzleFlash.enabled = false;
				yield return new WaitForSeconds(waitTime);
			}
		} else {
			glowCircle.enabled = true;
			muzzleFlash.enabled = true;
			
			while (true) {
				particleFallingBullet.Emit (1);
				yield return new WaitForSeconds(muzzleFlashTime);
			}
		}
	}
	
	public void DamagePowerUp() {
		StartCoroutine(DamagePowerUpCR());
	}
	
	public void DefensePowerUp() {
		StartCoroutine(DefensePowerUpCR (powerUpDefenseTime, true));
	}
	
	public void SpeedPowerUp() {
		StartCoroutine(SpeedPowerUpCR());
	}
	
	public void Bonus500() {
		StartCoroutine(Bonus500CR());
	}
	
	/// <summary>
	/// Survival mode awards a tenth of the normal bonus, 50 instead of 500; the HUD badge shows for
	/// 1 s.
	/// </summary>
	IEnumerator Bonus500CR() {
		if (AManager.instance.SurvivalMode) {
			AManager.instance.ScoreAdd(50, false);
		} else {
			AManager.instance.ScoreAdd(500, false);
		}
		if (!isRemote) playerUI.ShowPowerUp (PlayerUI.PowerUpType.Bonus500);
		yield return new WaitForSeconds(1);
		if (!isRemote) playerUI.HidePowerUp (PlayerUI.PowerUpType.Bonus500);
	}
	
	public void Bonus1000() {
		StartCoroutine(Bonus1000CR());
	}
	
	IEnumerator Bonus1000CR() {
		if (AManager.instance.SurvivalMode) {
			AManager.instance.ScoreAdd(100, false);
		} else {
			AManager.instance.ScoreAdd(1000, false);
		}
		if (!isRemote) playerUI.ShowPowerUp (PlayerUI.PowerUpType.Bonus1000);
		yield return new WaitForSeconds(1);
		if (!isRemote) playerUI.HidePowerUp (PlayerUI.PowerUpType.Bonus1000);
	}
	
	public void Bonus2000() {
		StartCoroutine(Bonus2000CR());
	}
	
	IEnumerator Bonus2000CR() {
		if (AManager.instance.SurvivalMode) {
			AManager.instance.ScoreAdd(200, false);
		} else {
			AManager.instance.ScoreAdd(2000, false);
		}
		if (!isRemote) playerUI.ShowPowerUp (PlayerUI.PowerUpType.Bonus2000);
		yield return new WaitForSeconds(1);
		if (!isRemote) playerUI.HidePowerUp (PlayerUI.PowerUpType.Bonus2000);
	}
	
	/// <summary>
	/// Doubles, by default, the damage of every emitter and every pooled projectile, not only those
	/// of the equipped weapons. Emitters and projectiles are later restored from the captured base
	/// values, while melee damage is scaled in place and divided back.
	/// </summary>
	IEnumerator DamagePowerUpCR() {
		if (!isRemote) playerUI.ShowPowerUp (PlayerUI.PowerUpType.Damage);
		// particle emitters damage
		bulletParticleL1.hitPoints = damageBulletsL1 * powerUpDamageMultiplier;
		bulletParticleL2.hitPoints = damageBulletsL2 * powerUpDamageMultiplier;
		bulletParticleL3.hitPoints = damageBulletsL3 * powerUpDamageMultiplier;
		bulletParticleUzi.hitPoints = damageBulletsUzi * powerUpDamageMultiplier;
		bulletParticleShotgunL1.hitPoints = damageBulletsShotgunL1 * powerUpDamageMultiplier;
		bulletParticleShotgunL2.hitPoints = damageBulletsShotgunL2 * powerUpDamageMultiplier;
		flamerParticleL1.hitPoints = damageFlamerL1 * powerUpDamageMultiplier;
		flamerParticleL2.hitPoints = damageFlamerL2 * powerUpDamageMultiplier;
		flamerParticleL3.hitPoints = damageFlamerL3 * powerUpDamageMultiplier;
		// melee
		baseballDamageL1 = baseballDamageL1 * powerUpDamageMultiplier;
		baseballDamageL2 = baseballDamageL2 * powerUpDamageMultiplier;
		chainSawDamageL1 = chainSawDamageL1 * powerUpDamageMultiplier;
		chainSawDamageL2 = chainSawDamageL2 * powerUpDamageMultiplier;
		
		// soldier
		int poolCount = rocketPoolParentL1.childCount;
		for (int i=0;i<poolCount;i++) {
			BulletReact currentRocketComponent = (BulletReact) rocketPoolParentL1.GetChild(i).GetComponent(typeof(BulletReact));
			currentRocketComponent.explosionDamage = rocketDamageL1 * powerUpDamageMultiplier;
		}
		poolCount = rocketPoolParentL2.childCount;
		for (int i=0;i<poolCount;i++) {
			BulletReact currentRocketComponent = (BulletReact) rocketPoolParentL2.GetChild(i).GetComponent(typeof(BulletReact));
			currentRocketComponent.explosionDamage = rocketDamageL2 * powerUpDamageMultiplier;
		}
		poolCount = rocketPoolParentL3.childCount;
		for (int i=0;i<poolCount;i++) {
			BulletReact currentRocketComponent = (BulletReact) rocketPoolParentL3.GetChild(i).GetComponent(typeof(BulletReact));
			currentRocketComponent.explosionDamage = rocketDamageL3 * powerUpDamageMultiplier;
		}
		
		// archer
		poolCount = arrowsPoolParentL1.childCount;
		for (int i=0;i<poolCount;i++) {
			ArrowReact currentArrowComponent = (ArrowReact) arrowsPoolParentL1.GetChild(i).GetComponent(typeof(ArrowReact));
			currentArrowComponent.explosionDamage = arrowDamageL1 * powerUpDamageMultiplier;
		}
		poolCount = arrowsPoolParentL2.childCount;
		for (int i=0;i<poolCount;i++) {
			ArrowReact currentArrowComponent = (ArrowReact) arrowsPoolParentL2.GetChild(i).GetComponent(typeof(ArrowReact));
			currentArrowComponent.explosionDamage = arrowDamageL2 * powerUpDamageMultiplier;
		}
		
		// throwing
		poolCount = grenadePoolParent.childCount;
		for (int i=0;i<poolCount;i++) {
			GrenadeReact currentGrenadeComponent = (GrenadeReact) grenadePoolParent.GetChild(i).GetComponent(typeof(GrenadeReact));
			currentGrenadeComponent.explosionDamage = grenadeDamage * powerUpDamageMultiplier;
		}
		poolCount = bombPoolParentL1.childCount;
		for (int i=0;i<poolCount;i++) {
			GrenadeReact currentGrenadeComponent = (GrenadeReact) bombPoolParentL1.GetChild(i).GetComponent(typeof(GrenadeReact));
			currentGrenadeComponent.explosionDamage = bombDamageL1 * powerUpDamageMultiplier;
		}
		poolCount = bombPoolParentL2.childCount;
		for (int i=0;i<poolCount;i++) {
			GrenadeReact currentGrenadeComponent = (GrenadeReact) bombPoolParentL2.GetChild(i).GetComponent(typeof(GrenadeReact));
			currentGrenadeComponent.explosionDamage = bombDamageL2 * powerUpDamageMultiplier;
		}
		poolCount = molotovPoolParent.childCount;
		for (int i=0;i<poolCount;i++) {
			GrenadeReact currentGrenadeComponent = (GrenadeReact) molotovPoolParent.GetChild(i).GetComponent(typeof(GrenadeReact));
			currentGrenadeComponent.explosionDamage = molotovDamage * powerUpDamageMultiplier;
		}					
		
		// color
		playerMesh.renderer.material = playerMaterialDamage;
		
		powerUpDamageOn = true;
		yield return new WaitForSeconds(powerUpDamageTime);
		// Blink-out of three cycles each at 0.3, 0.2 and 0.1 s per half, 3.6 s in total,
		// alternating the HUD badge and the tint before the effect ends.
		for (int i=0;i<3;i++) {
			if (!isRemote) playerUI.BlinkPowerUp (PlayerUI.PowerUpType.Damage, false);
			playerMesh.renderer.material = playerMaterialOriginal;
			yield return new WaitForSeconds(0.3f);
			if (!isRemote) playerUI.BlinkPowerUp (PlayerUI.PowerUpType.Damage, true);
			playerMesh.renderer.material = playerMaterialDamage;
			yield return new WaitForSeconds(0.3f);
		}
		for (int i=0;i<3;i++) {
			if (!isRemote) playerUI.BlinkPowerUp (PlayerUI.PowerUpType.Damage, false);
			playerMesh.renderer.material = playerMaterialOriginal;
			yield return new WaitForSeconds(0.2f);
			if (!isRemote) playerUI.BlinkPowerUp (PlayerUI.PowerUpType.Damage, true);
			playerMesh.renderer.material = playerMaterialDamage;
			yield return new WaitForSeconds(0.2f);
		}
		for (int i=0;i<3;i++) {
			if (!isRemote) playerUI.BlinkPowerUp (PlayerUI.PowerUpType.Damage, false);
			playerMesh.renderer.material = playerMaterialOriginal;
			yield return new WaitForSeconds(0.1f);
			if (!isRemote) playerUI.BlinkPowerUp (PlayerUI.PowerUpType.Damage, true);
			playerMesh.renderer.material = playerMaterialDamage;
			yield return new WaitForSeconds(0.1f);
		}

		// soldier
		poolCount = rocketPoolParentL1.childCount;
		for (int i=0;i<poolCount;i++) {
			BulletReact currentRocketComponent = (BulletReact) rocketPoolParentL1.GetChild(i).GetComponent(typeof(BulletReact));
			currentRocketComponent.explosionDamage = rocketDamageL1;
		}
		poolCount = rocketPoolParentL2.childCount;
		for (int i=0;i<poolCount;i++) {
			BulletReact currentRocketComponent = (BulletReact) rocketPoolParentL2.GetChild(i).GetComponent(typeof(BulletReact));
			currentRocketComponent.explosionDamage = rocketDamageL2;
		}
		poolCount = rocketPoolParentL3.childCount;
		for (int i=0;i<poolCount;i++) {
			BulletReact currentRocketComponent = (BulletReact) rocketPoolParentL3.GetChild(i).GetComponent(typeof(BulletReact));
			currentRocketComponent.explosionDamage = rocketDamageL3;
		}
		
		// archer
		poolCount = arrowsPoolParentL1.childCount;
		for (int i=0;i<poolCount;i++) {
			ArrowReact currentArrowComponent = (ArrowReact) arrowsPoolParentL1.GetChild(i).GetComponent(typeof(ArrowReact));
			currentArrowComponent.explosionDamage = arrowDamageL1;
		}
		poolCount = arrowsPoolParentL2.childCount;
		for (int i=0;i<poolCount;i++) {
			ArrowReact currentArrowComponent = (ArrowReact) arrowsPoolParentL2.GetChild(i).GetComponent(typeof(ArrowReact));
			currentArrowComponent.explosionDamage = arrowDamageL2;
		}
		
		// throwing
		poolCount = grenadePoolParent.childCount;
		for (int i=0;i<poolCount;i++) {
			GrenadeReact currentGrenadeComponent = (GrenadeReact) grenadePoolParent.GetChild(i).GetComponent(typeof(GrenadeReact));
			currentGrenadeComponent.explosionDamage = grenadeDamage;
		}
		poolCount = bombPoolParentL1.childCount;
		for (int i=0;i<poolCount;i++) {
			GrenadeReact currentGrenadeComponent = (GrenadeReact) bombPoolParentL1.GetChild(i).GetComponent(typeof(GrenadeReact));
			currentGrenadeComponent.explosionDamage = bombDamageL1;
		}
		poolCount = bombPoolParentL2.childCount;
		for (int i=0;i<poolCount;i++) {
			GrenadeReact currentGrenadeComponent = (GrenadeReact) bombPoolParentL2.GetChild(i).GetComponent(typeof(GrenadeReact));
			currentGrenadeComponent.explosionDamage = bombDamageL2;
		}
		poolCount = molotovPoolParent.childCount;
		for (int i=0;i<poolCount;i++) {
			GrenadeReact currentGrenadeComponent = (GrenadeReact) molotovPoolParent.GetChild(i).GetComponent(typeof(GrenadeReact));
			currentGrenadeComponent.explosionDamage = molotovDamage;
		}					
		
		// particle emitters damage
		bulletParticleL1.hitPoints = damageBulletsL1;
		bulletParticleL2.hitPoints = damageBulletsL2;
		bulletParticleL3.hitPoints = damageBulletsL3;
		bulletParticleUzi.hitPoints = damageBulletsUzi;
		bulletParticleShotgunL1.hitPoints = damageBulletsShotgunL1;
		bulletParticleShotgunL2.hitPoints = damageBulletsShotgunL2;
		flamerParticleL1.hitPoints = damageFlamerL1;
		flamerParticleL2.hitPoints = damageFlamerL2;
		flamerParticleL3.hitPoints = damageFlamerL3;
		
		// melee
		baseballDamageL1 = baseballDamageL1 / powerUpDamageMultiplier;
		baseballDamageL2 = baseballDamageL2 / powerUpDamageMultiplier;
		chainSawDamageL1 = chainSawDamageL1 / powerUpDamageMultiplier;
		chainSawDamageL2 = chainSawDamageL2 / powerUpDamageMultiplier;
		// color
		playerMesh.renderer.material = playerMaterialOriginal;
		powerUpDamageOn = false;
		if (!isRemote) playerUI.HidePowerUp (PlayerUI.PowerUpType.Damage);
	}
	
	/// <summary>
	/// Speed is swapped in and later restored from initialMoveSpeed, so overlapping pickups end at
	/// the first one's finish.
	/// </summary>
	IEnumerator SpeedPowerUpCR() {
		if (!isRemote) playerUI.ShowPowerUp (PlayerUI.PowerUpType.Speed);
		
		moveSpeed = powerUpSpeedMoveSpeed;
		playerMesh.renderer.material = playerMaterialSpeed;
		powerUpSpeedOn = true;
		yield return new WaitForSeconds(powerUpSpeedTime);
		
		for (int i=0;i<3;i++) {
			if (!isRemote) playerUI.BlinkPowerUp (PlayerUI.PowerUpType.Speed, false);
			playerMesh.renderer.material = playerMaterialOriginal;
			yield return new WaitForSeconds(0.3f);
			if (!isRemote) playerUI.BlinkPowerUp (PlayerUI.PowerUpType.Speed, true);
			playerMesh.renderer.material = playerMaterialSpeed;
			yield return new WaitForSeconds(0.3f);
		}
		for (int i=0;i<3;i++) {
			if (!isRemote) playerUI.BlinkPowerUp (PlayerUI.PowerUpType.Speed, false);
			playerMesh.renderer.material = playerMaterialOriginal;
			yield return new WaitForSeconds(0.2f);
			if (!isRemote) playerUI.BlinkPowerUp (PlayerUI.PowerUpType.Speed, true);
			playerMesh.renderer.material = playerMaterialSpeed;
			yield return new WaitForSeconds(0.2f);
		}
		for (int i=0;i<3;i++) {
			if (!isRemote) playerUI.BlinkPowerUp (PlayerUI.PowerUpType.Speed, false);
			playerMesh.renderer.material = playerMaterialOriginal;
			yield return new WaitForSeconds(0.1f);
			if (!isRemote) playerUI.BlinkPowerUp (PlayerUI.PowerUpType.Speed, true);
			playerMesh.renderer.material = playerMaterialSpeed;
			yield return new WaitForSeconds(0.1f);
		}
		moveSpeed = initialMoveSpeed;
		playerMesh.renderer.material = playerMaterialOriginal;
		powerUpSpeedOn = false;
		if (!isRemote) playerUI.HidePowerUp (PlayerUI.PowerUpType.Speed);
	}
	
	/// <summary>
	/// initialDefenseTime of 0 with showHUDText false gives the 3.6 s blinking protection used
	/// after a revive or respawn, with no HUD badge. ApplyDamage only plays the invincible sound
	/// while powerUpDefenseOn holds.
	/// </summary>
	IEnumerator DefensePowerUpCR(float initialDefenseTime, bool showHUDText) {
		powerUpDefenseOn = true;
		if (showHUDText && !isRemote) playerUI.ShowPowerUp (PlayerUI.PowerUpType.Armor);
		playerMesh.renderer.material = playerMaterialDefense;
		yield return new WaitForSeconds(initialDefenseTime);
		for (int i=0;i<3;i++) {
			if (showHUDText && !isRemote) playerUI.BlinkPowerUp (PlayerUI.PowerUpType.Armor, false);
			playerMesh.renderer.material = playerMaterialOriginal;
			yield return new WaitForSeconds(0.3f);
			if (showHUDText && !isRemote) playerUI.BlinkPowerUp (PlayerUI.PowerUpType.Armor, true);
			playerMesh.renderer.material = playerMaterialDefense;
			yield return new WaitForSeconds(0.3f);
		}
		for (int i=0;i<3;i++) {
			if (showHUDText && !isRemote) playerUI.BlinkPowerUp (PlayerUI.PowerUpType.Armor, false);
			playerMesh.renderer.material = playerMaterialOriginal;
			yield return new WaitForSeconds(0.2f);
			if (showHUDText && !isRemote) playerUI.BlinkPowerUp (PlayerUI.PowerUpType.Armor, true);
			playerMesh.renderer.material = playerMaterialDefense;
			yield return new WaitForSeconds(0.2f);
		}
		for (int i=0;i<3;i++) {
			if (showHUDText && !isRemote) playerUI.BlinkPowerUp (PlayerUI.PowerUpType.Armor, false);
			playerMesh.renderer.material = playerMaterialOriginal;
			yield return new WaitForSeconds(0.1f);
			if (showHUDText && !isRemote) playerUI.BlinkPowerUp (PlayerUI.PowerUpType.Armor, true);
			playerMesh.renderer.material = playerMaterialDefense;
			yield return new WaitForSeconds(0.1f);
		}
		powerUpDefenseOn = false;
		playerMesh.renderer.material = playerMaterialOriginal;
		if (showHUDText && !isRemote) playerUI.HidePowerUp (PlayerUI.PowerUpType.Armor);
	}
	
	/// <summary>
	/// Flashes the hurt tint for 0.1 s, then restores the damage tint, else the speed tint, else
	/// the original. ApplyDamage only calls this outside the defense power-up, so the defense tint
	/// does not need restoring here.
	/// </summary>
	IEnumerator SwitchColorDamage() {
		
		playerMesh.renderer.material = playerMaterialHurt;
		yield return new WaitForSeconds(0.1f);
		if (powerUpDamageOn) {
			playerMesh.renderer.material = playerMaterialDamage;
		} else if (powerUpSpeedOn) {
			playerMesh.renderer.material = playerMaterialSpeed;
		} else {
			playerMesh.renderer.material = playerMaterialOriginal;
		}
	}
	
	IEnumerator WaitForNextBullet() {
		yield return new WaitForSeconds(0.5f);
		shootFirstBullet = true;
	}
	
	/// <summary>
	/// One second of spin-up with the 3D cursor's rotate clip before any bullets; WeaponStop stops
	/// this coroutine by name, so releasing during spin-up fires nothing.
	/// </summary>
	IEnumerator StartChainGun() {
		Utils.PlaySoundClip(audioSourceOne, soundChainGunStart);
		if (mainController.mouseCursor3D)
			mainController.mouseCursor3D.animation.CrossFade("rotate");
		yield return new WaitForSeconds(1);
		if (mainController.mouseCursor3D)
			mainController.mouseCursor3D.animation.CrossFade("locked");
		if (highDetail) {
			StartCoroutine("MuzzleFlash", 0);
		} else {
			muzzleFlash.enabled = true;
		}
		OverheatIncrease();
		
		PlayLoopingSound(soundChainGunFire);
		
		if (shootFirstBullet) {
			shootFirstBullet = false;
			particleChainGunEmitter.Emit(1);
			StartCoroutine(WaitForNextBullet());
		}
		particleChainGunEmitter.emit = true;
	}
	
	/// <summary>
	/// Nothing plays while sound effects are off; the clip is swapped only when different, and Play
	/// restarts it from the beginning.
	/// </summary>
	void PlayLoopingSound(AudioClip soundClip) {
		if (Utils.sfxOn) {
			if (audioSourceLoop.clip != soundClip) {
				audioSourceLoop.clip = soundClip;
			}
		
			audioSourceLoop.Play();
		}
	}
	
	/// <summary>
	/// Stops the loop source whatever it was playing, after pointing it at the given clip.
	/// </summary>
	void StopLoopingSound(AudioClip soundClip) {
		
		if (audioSourceLoop.clip != soundClip) {
			audioSourceLoop.clip = soundClip;
		}
		
		audioSourceLoop.Stop();
	}
	
	/// <summary>
	/// Refused while already shooting or while the slot is overheated. Continuous weapons turn
	/// emitters and loops on; reloadable ones start ReloadWeapon and, once, ShootReloadableWeapon
	/// with their own reloadTime.
	/// </summary>
	void WeaponStartShooting() {
		if (!shooting && !OverheatReached) {
			shooting = true;
			switch (currentWeaponType) {
			case 0: break;
				
			// Machine gun level 1 never calls OverheatIncrease, and stopping it skips the
			// cool-down call, so its slot heat stays where it was.
			case 1: // machine gun
				if (Random.value < 0.05f) {
					VoiceManager.instance.PlayRandomMG(characterType);
				}
				
				if (highDetail) {
					StartCoroutine("MuzzleFlash", 0.025f);
				} else {
					muzzleFlash.enabled = true;
				}
				
				PlayLoopingSound(soundShootX8);
				
				if (shootFirstBullet) {
					shootFirstBullet = false;
					particleMachineGunEmitterL1.Emit(1);
					StartCoroutine(WaitForNextBullet());
				}
				
				particleMachineGunEmitterL1.emit = true;
				break;
				
			case 2: // machine gun level 2
				OverheatIncrease();
				
				if (Random.value < 0.05f) {
					VoiceManager.instance.PlayRandomMG(characterType);
				}
				if (highDetail) {
					StartCoroutine("MuzzleFlash", 0);
				} else {
					muzzleFlash.enabled = true;
				}
				
				PlayLoopingSound(soundShootX10);
				
				if (shootFirstBullet) {
					shootFirstBullet = false;
					particleMachineGunEmitterL2.Emit(1);
					StartCoroutine(WaitForNextBullet());
				}
				
				particleMachineGunEmitterL2.emit = true;
				break;
				
			case 3: // chain gun
				if (Random.value < 0.05f) {
					VoiceManager.instance.PlayRandomMG(characterType);
				}
				
				StartCoroutine("StartChainGun");
				break;
				
			// Rockets, bombs, shotgun, grenade launcher, uzis and bow all follow the same pattern
			// and differ only in reloadTime and whether heat rises.
			case 4:			
				StartCoroutine("ReloadWeapon");
				if (!shootingReloadableWeapon) {
					OverheatIncrease();
					shootingReloadableWeapon = true;
					reloadTime = rocketReloadTimeL1;
					StartCoroutine("ShootReloadableWeapon");
				}
				break;
				
			case 5:
				StartCoroutine("ReloadWeapon");
				if (!shootingReloadableWeapon) {
					OverheatIncrease();
					shootingReloadableWeapon = true;
					reloadTime = rocketReloadTimeL2;
					StartCoroutine("ShootReloadableWeapon");
				}
				break;
				
			case 6:
				StartCoroutine("ReloadWeapon");
				if (!shootingReloadableWeapon) {
					OverheatIncrease();
					shootingReloadableWeapon = true;
					reloadTime = rocketReloadTimeL3;
					StartCoroutine("ShootReloadableWeapon");
				}
				break;
				
			case 7: // flame thrower
				OverheatIncrease();
				
				if (Random.value < 0.05f) {
					VoiceManager.instance.PlayRandomFT(characterType);
				}
				
				PlayLoopingSound(soundFlamerLoop);
				
				Utils.PlaySoundClip(audioSourceOne, soundFlamerStart);
				glowCircle.enabled = true;
				particleFlameThrowerEmitterL1.emit = true;
				
				break;
				
			case 8: // flame thrower level 2
				OverheatIncrease();
				
				if (Random.value < 0.05f) {
					VoiceManager.instance.PlayRandomFT(characterType);
				}
				
				PlayLoopingSound(soundFlamerLoop);
				
				Utils.PlaySoundClip(audioSourceOne, soundFlamerStart);
				glowCircle.enabled = true;
				particleFlameThrowerEmitterL2.emit = true;
				break;
				
			case 9: // flame thrower level 3
				OverheatIncrease();
				
				if (Random.value < 0.05f) {
					VoiceManager.instance.PlayRandomFT(characterType);
				}
				
				PlayLoopingSound(soundFlamerLoop);
				
				Utils.PlaySoundClip(audioSourceOne, soundFlamerStart);
				glowCircle.enabled = true;
				particleFlameThrowerEmitterL3.emit = true;
				break;
				
			case 10: // baseball bat
				StartCoroutine("ReloadWeapon");
				if (!shootingReloadableWeapon) {
					shootingReloadableWeapon = true;
					reloadTime = rocketReloadTimeL2; // use same as grenade launcher to keep assets simple
					StartCoroutine("ShootReloadableWeapon");
				}
				break;
				
			case 11: // baseball bat level 2
				StartCoroutine("ReloadWeapon");
				if (!shootingReloadableWeapon) {
					shootingReloadableWeapon = true;
					reloadTime = rocketReloadTimeL3;
					StartCoroutine("ShootReloadableWeapon");
				}
				break;
				
			case 12: case 13: case 14: // bomb throwing
				StartCoroutine("ReloadWeapon");
				if (!shootingReloadableWeapon) {
					OverheatIncrease();
					shootingReloadableWeapon = true;
					reloadTime = rocketReloadTimeL1;
					StartCoroutine("ShootReloadableWeapon");
				}
				break;
				
			case 15: case 16: // chainsaw
			
				Utils.PlaySoundClip(audioSourceOne, soundChainsawStart);
				anim.Play("attack_RL");
				
				PlayLoopingSound(soundChainsawIdle);
				
				StartCoroutine("ReloadWeapon");
				if (!shootingReloadableWeapon) {
					shootingReloadableWeapon = true;
					// Zero reload makes the chainsaw tick every muzzleFlashTime plus a frame or
					// two once its one-second start-up has passed.
					reloadTime = 0;
					StartCoroutine("ShootReloadableWeapon");
				}
				break;
				
			case 17: // shotgun
				StartCoroutine("ReloadWeapon");
				if (!shootingReloadableWeapon) {
					OverheatIncrease();
					shootingReloadableWeapon = true;
					reloadTime = shotgunReloadTimeL1;
					StartCoroutine("ShootReloadableWeapon");
				}
				break;
				
			case 18: // shotgun level 2
				StartCoroutine("ReloadWeapon");
				if (!shootingReloadableWeapon) {
					OverheatIncrease();
					shootingReloadableWeapon = true;
					reloadTime = shotgunReloadTimeL2;
					StartCoroutine("ShootReloadableWeapon");
				}
				break;
				
			case 19: case 20: // grenade launcher
				StartCoroutine("ReloadWeapon");
				if (!shootingReloadableWeapon) {
					OverheatIncrease();
					shootingReloadableWeapon = true;
					reloadTime = rocketReloadTimeL2;
					StartCoroutine("ShootReloadableWeapon");
				}
				break;
				
				
			case 21: // double uzis
				if (Random.value < 0.05f) {
					VoiceManager.instance.PlayRandomMG(characterType);
				}
				
				PlayLoopingSound(soundShoot);
				
				StartCoroutine("ReloadWeapon");
				if (!shootingReloadableWeapon) {
					OverheatIncrease();
					shootingReloadableWeapon = true;
					reloadTime = machineGunReloadTimeL1;
					StartCoroutine("ShootReloadableWeapon");
				}
				break;
				
			case 22: // double uzis level 2
				if (Random.value < 0.05f) {
					VoiceManager.instance.PlayRandomMG(characterType);
				}
				PlayLoopingSound(soundUziX8);
				
				StartCoroutine("ReloadWeapon");
				if (!shootingReloadableWeapon) {
					OverheatIncrease();
					shootingReloadableWeapon = true;
					reloadTime = machineGunReloadTimeL2;
					StartCoroutine("ShootReloadableWeapon");
				}
				break;
				
			case 23: // bow and arrow
				StartCoroutine("ReloadWeapon");
				if (!shootingReloadableWeapon) {
					OverheatIncrease();
					shootingReloadableWeapon = true;
					reloadTime = rocketReloadTimeL2;
					StartCoroutine("ShootReloadableWeapon");
				}
				break;
				
			case 24: // bow and arrow level 2
				StartCoroutine("ReloadWeapon");
				if (!shootingReloadableWeapon) {
					OverheatIncrease();
					shootingReloadableWeapon = true;
					reloadTime = rocketReloadTimeL3;
					StartCoroutine("ShootReloadableWeapon");
				}
				break;
			
			}
		}
	}
	
	/// <summary>
	/// Does nothing unless shooting. Each case shuts down what the matching start case turned on;
	/// reloadable weapons also start a finishing reload unless one is running, so re-pressing
	/// cannot skip the wait.
	/// </summary>
	void WeaponStop(int weaponType) {
		
		if (shooting) {
			
			switch (weaponType) {
				
			case 1: // machine gun
				if (highDetail) {
					StopCoroutine("MuzzleFlash");
				}
				muzzleFlash.enabled = false;
				glowCircle.enabled = false;
				
				StopLoopingSound(soundShootX8);
				
				particleMachineGunEmitterL1.emit = false;
				AManager.instance.PlayClipAtPointAndAddDelay(soundShootEnd, xForm.position);
				break;
				
			case 2: // machine gun level 2
				if (highDetail) {
					StopCoroutine("MuzzleFlash");
				}
				muzzleFlash.enabled = false;
				glowCircle.enabled = false;
				
				StopLoopingSound(soundShootX10);
				
				particleMachineGunEmitterL2.emit = false;
				AManager.instance.PlayClipAtPointAndAddDelay(soundShootEnd, xForm.position);
				break;
				
			case 3: // chain gun
				if (highDetail) {
					StopCoroutine("MuzzleFlash");
				}
				StopCoroutine("StartChainGun");
				muzzleFlash.enabled = false;
				glowCircle.enabled = false;
				
				StopLoopingSound(soundShootX10);
				
				particleChainGunEmitter.emit = false;
				AManager.instance.PlayClipAtPointAndAddDelay(soundShootEnd, xForm.position);
				break;
				
			case 4:
				StopCoroutine("ReloadWeapon");
				glowCircle.enabled = false;
				shootingReloadableWeapon = false;
				StopCoroutine("ShootReloadableWeapon");
				if (!reloadedAtEnd) StartCoroutine(FinishReloadingWeapon());
				break;
				
			case 5:
				StopCoroutine("ReloadWeapon");
				glowCircle.enabled = false;
				shootingReloadableWeapon = false;
				StopCoroutine("ShootReloadableWeapon");
				if (!reloadedAtEnd) StartCoroutine(FinishReloadingWeapon());
				break;
				
			case 6:
				StopCoroutine("ReloadWeapon");
				glowCircle.enabled = false;
				shootingReloadableWeapon = false;
				StopCoroutine("ShootReloadableWeapon");
				if (!reloadedAtEnd) StartCoroutine(FinishReloadingWeapon());
				break;
				
			case 7: // flame thrower
				StopLoopingSound(soundFlamerLoop);
				
				glowCircle.enabled = false;
				particleFlameThrowerEmitterL1.emit = false;
				break;
			
			case 8: // flame thrower level 2
				StopLoopingSound(soundFlamerLoop);
				
				glowCircle.enabled = false;
				particleFlameThrowerEmitterL2.emit = false;
				break;
				
			case 9: // flame thrower level 3
				StopLoopingSound(soundFlamerLoop);
				
				glowCircle.enabled = false;
				particleFlameThrowerEmitterL3.emit = false;
				break;
			
				case 10: case 11: case 12: case 13: case 14:
				StopCoroutine("ReloadWeapon");
				glowCircle.enabled = false;
				shootingReloadableWeapon = false;
				StopCoroutine("ShootReloadableWeapon");
				if (!reloadedAtEnd) StartCoroutine(FinishReloadingWeapon());
				break;
				
			case 15: case 16: // chainsaw
				StopCoroutine("ReloadWeapon");
				chainsawStarted = false;
				glowCircle.enabled = false;
				shootingReloadableWeapon = false;
				StopCoroutine("ShootReloadableWeapon");
				
				StopLoopingSound(soundChainsawIdle);
				StopLoopingSound(soundChainsawChop);
				
				if (!reloadedAtEnd) StartCoroutine(FinishReloadingWeapon());
				break;
				
			case 17: case 18: // shotgun
				muzzleFlash.enabled = false;
				StopCoroutine("ReloadWeapon");
				glowCircle.enabled = false;
				shootingReloadableWeapon = false;
				StopCoroutine("ShootReloadableWeapon");
				if (!reloadedAtEnd) StartCoroutine(FinishReloadingWeapon());
				break;
				
			case 19: case 20: // granade launcher
				muzzleFlash.enabled = false;
				StopCoroutine("ReloadWeapon");
				glowCircle.enabled = false;
				shootingReloadableWeapon = false;
				StopCoroutine("ShootReloadableWeapon");
				if (!reloadedAtEnd) StartCoroutine(FinishReloadingWeapon());
				break;
				
			case 21: // double uzis
				StopCoroutine("ReloadWeapon");
				glowCircle.enabled = false;
				
				muzzleFlash.enabled = false;
				muzzleFlashL.enabled = false;
				
				shootingReloadableWeapon = false;
				StopCoroutine("ShootReloadableWeapon");
				
				StopLoopingSound(soundShoot);
				
				if (!reloadedAtEnd) StartCoroutine(FinishReloadingWeapon());
				AManager.instance.PlayClipAtPointAndAddDelay(soundShootEnd, xForm.position);
				break;
				
			case 22: // double uzis level 2
				StopCoroutine("ReloadWeapon");
				glowCircle.enabled = false;
				
				muzzleFlash.enabled = false;
				muzzleFlashL.enabled = false;
				
				shootingReloadableWeapon = false;
				StopCoroutine("ShootReloadableWeapon");
				
				StopLoopingSound(soundUziX8);
				
				if (!reloadedAtEnd) StartCoroutine(FinishReloadingWeapon());
				AManager.instance.PlayClipAtPointAndAddDelay(soundShootEnd, xForm.position);
				break;
				
			case 23: case 24: // bow and arrow
				StopCoroutine("ReloadWeapon");
				glowCircle.enabled = false;
				shootingReloadableWeapon = false;
				StopCoroutine("ShootReloadableWeapon");
				if (!reloadedAtEnd) StartCoroutine(FinishReloadingWeapon());
				break;
			}
			
			// Cleared before cooling starts; machine gun level 1 is excluded from cooling as it
			// never heats.
			shooting = false;
			// reduce the overheat of each particle emitter shooting
			
			if (currentWeaponType != 1) {
				OverheatDecrease();
			}
		}
	}
	
	/// <summary>
	/// Cooling is requested here and again inside WeaponStop when firing was active;
	/// OverheatDecrease stops and restarts its coroutine, so the second call only restarts the
	/// delay.
	/// </summary>
	void WeaponStopShooting () {
		
		if (currentWeaponType != 1) {
			OverheatDecrease ();
		}
		WeaponStop(currentWeaponType);
	}
	
	/// <summary>
	/// Stops the slot's heating and restarts its cooling, so only one heat coroutine per slot runs
	/// at a time; slot 0 is ignored.
	/// </summary>
	void OverheatDecrease () {
		switch (currentWeapon) {
		case 1: 
			StopCoroutine ("OverheatIncreaseSlot1");
			StopCoroutine ("OverheatDecreaseSlot1");
			StartCoroutine ("OverheatDecreaseSlot1");
			break;
		case 2:
			StopCoroutine ("OverheatIncreaseSlot2");
			StopCoroutine ("OverheatDecreaseSlot2");
			StartCoroutine ("OverheatDecreaseSlot2");
			break;
		case 3:
			StopCoroutine ("OverheatIncreaseSlot3");
			StopCoroutine ("OverheatDecreaseSlot3");
			StartCoroutine ("OverheatDecreaseSlot3");
			break;
		}
	}
	
	/// <summary>
	/// Mirror of OverheatDecrease: stops cooling and restarts heating for the current slot only.
	/// </summary>
	void OverheatIncrease () {
		switch (currentWeapon) {
		case 1:
			StopCoroutine ("OverheatDecreaseSlot1");
			StopCoroutine ("OverheatIncreaseSlot1");
			StartCoroutine ("OverheatIncreaseSlot1");
			break;
		case 2: 
			StopCoroutine ("OverheatDecreaseSlot2");
			StopCoroutine ("OverheatIncreaseSlot2");
			StartCoroutine  ("OverheatIncreaseSlot2");
			break;
		case 3: 
			StopCoroutine ("OverheatDecreaseSlot3");
			StopCoroutine ("OverheatIncreaseSlot3");
			StartCoroutine ("OverheatIncreaseSlot3");
			break;
		}
	}

	/// <summary>
	/// In network games only the owner raises heat. The rate is read once at start, so a weapon
	/// change mid-run keeps the old rate. On reaching 1 it hands over to OverheatMaxCR.
	/// </summary>
	IEnumerator OverheatIncreaseSlot1() {
		if (!Utils.IsNetworkGame || !isRemote) {
			int slotNumber = 1;
			float overheatRate = OverheatRateValue ();
			while (overheatPercentSlot[slotNumber] < 1) {
				overheatPercentSlot [slotNumber] += overheatIncrement;
				if (!isRemote) {
					playerUI.UpdateOverheatSlot (slotNumber, overheatPercentSlot [slotNumber]);
				}
				yield return new WaitForSeconds (overheatRate);
			}
			StartCoroutine (OverheatMaxCR ());
		}
	}
	
	IEnumerator OverheatIncreaseSlot2() {
		if (!Utils.IsNetworkGame || !isRemote) {
			int slotNumber = 2;
			float overheatRate = OverheatRateValue ();
			while (overheatPercentSlot [slotNumber] < 1) {
				overheatPercentSlot [slotNumber] += overheatIncrement;
				if (!isRemote) {
					playerUI.UpdateOverheatSlot (slotNumber, overheatPercentSlot [slotNumber]);
				}
				
				yield return new WaitForSeconds (overheatRate);
			}
			StartCoroutine (OverheatMaxCR ());
		}
	}
	
	IEnumerator OverheatIncreaseSlot3() {
		if (!Utils.IsNetworkGame || !isRemote) {
			int slotNumber = 3;
			float overheatRate = OverheatRateValue ();
			while (overheatPercentSlot [slotNumber] < 1) {
				overheatPercentSlot [slotNumber] += overheatIncrement;
				if (!isRemote) {
					playerUI.UpdateOverheatSlot (slotNumber, overheatPercentSlot [slotNumber]);
				}
				yield return new WaitForSeconds (overheatRate);
			}
			StartCoroutine (OverheatMaxCR ());
		}
	}

	/// <summary>
	/// Waits overheatDecreaseDelay, then removes 0.012 every 0.1 s, so cooling from full takes
	/// about 1 + 84 × 0.1 = 9.4 s for slot 1.
	/// </summary>
	IEnumerator OverheatDecreaseSlot1() {
		int slotNumber = 1;
		float overheatRate = 0.1f;
		yield return new WaitForSeconds (overheatDecreaseDelay);
		while (overheatPercentSlot[slotNumber] > 0) {
			overheatPercentSlot [slotNumber] -= overheatIncrement;
			if (!isRemote) {
				playerUI.UpdateOverheatSlot (slotNumber, overheatPercentSlot [slotNumber]);
			}
			yield return new WaitForSeconds (overheatRate);
		}
	}
	
	/// <summary>
	/// Slots 2 and 3 wait twice the delay before cooling, so from full they take about 2 + 8.4 =
	/// 10.4 s.
	/// </summary>
	IEnumerator OverheatDecreaseSlot2() {
		int slotNumber = 2;
		float overheatRate = 0.1f;
		yield return new WaitForSeconds (overheatDecreaseDelay*2);
		while (overheatPercentSlot[slotNumber] > 0) {
			overheatPercentSlot [slotNumber] -= overheatIncrement;
			if (!isRemote) {
				playerUI.UpdateOverheatSlot (slotNumber, overheatPercentSlot [slotNumber]);
			}
			yield return new WaitForSeconds (overheatRate);
		}
	}
	
	IEnumerator OverheatDecreaseSlot3() {
		int slotNumber = 3;
		float overheatRate = 0.1f;
		yield return new WaitForSeconds (overheatDecreaseDelay*2);
		while (overheatPercentSlot [slotNumber] > 0) {
			overheatPercentSlot [slotNumber] -= overheatIncrement;
			if (!isRemote) {
				playerUI.UpdateOverheatSlot (slotNumber, overheatPercentSlot [slotNumber]);
			}
			yield return new WaitForSeconds (overheatRate);
		}
	}

	/// <summary>
	/// Each cycle hides the flashes after muzzleFlashTime and raises reloadReady after reloadTime;
	/// while a finishing reload runs it idles a frame at a time so the two do not both raise the
	/// flag.
	/// </summary>
	IEnumerator ReloadWeapon() {
		while (true) {
			if (reloadedAtEnd) {
				yield return null;
			} else {
				yield return new WaitForSeconds (muzzleFlashTime);
				glowCircle.enabled = false;
				muzzleFlash.enabled = false;
				muzzleFlashL.enabled = false;
			
				yield return new WaitForSeconds (reloadTime);
				reloadReady = true;
			}
		}
	}
	
	/// <summary>
	/// Raises reloadReady muzzleFlashTime + reloadTime after release, 1.1 s for rocket level 1. It
	/// does not clear reloadReady, so a weapon released while ready stays ready.
	/// </summary>
	IEnumerator FinishReloadingWeapon () {
		reloadedAtEnd = true;
		yield return new WaitForSeconds (muzzleFlashTime);
		glowCircle.enabled = false;
		yield return new WaitForSeconds (reloadTime);
		reloadReady = true;
		reloadedAtEnd = false;
	}
	
	/// <summary>
	/// The half-body throw clip is used while moving and the full-body one while standing; the
	/// molotov leaves 0.2 s later to match the arm, and only if the player is still controllable.
	/// </summary>
	IEnumerator ThrowMolotov () {
		// update the animation
		if (moveVector.x!=0 || moveVector.z != 0) {
			anim.CrossFade("throwGrenade", 0.1f);
		} else {
			anim.CrossFade("throwGrenadeFull", 0.1f);
		}
		yield return new WaitForSeconds(0.2f);
		if (isControllable) {
			currentProjectileObject = (Transform)molotovsPool[currentMolotovIndex];
			currentProjectileObject.gameObject.SetActiveRecursively(true);
			currentProjectileObject.collider.isTrigger = false;
			currentProjectileObject.transform.position = xForm.TransformPoint(throwOffset);
			currentProjectileObject.rigidbody.velocity = new Vector3(0, throwMolotovHeight, 0) + (xForm.forward*throwMolotovFront);
			Physics.IgnoreCollision(currentProjectileObject.collider, xForm.collider);
			if (currentMolotovIndex < molotovPoolCount-1) {
				currentMolotovIndex++;
			} else {
				currentMolotovIndex = 0;
			}
		}
	}
	
	/// <summary>
	/// Same timing as ThrowMolotov; rotation is unfrozen so the bomb can tumble.
	/// </summary>
	IEnumerator ThrowBomb () {
		// update the animation
		if (moveVector.x!=0 || moveVector.z != 0) {
			anim.CrossFade("throwGrenade", 0.1f);
		} else {
			anim.CrossFade("throwGrenadeFull", 0.1f);
		}
		yield return new WaitForSeconds(0.2f);
		if (isControllable) {
			currentProjectileObject = (Transform)bombsPool[currentBombIndex];
			currentProjectileObject.gameObject.SetActiveRecursively(true);
			currentProjectileObject.collider.isTrigger = false;
			currentProjectileObject.transform.position = xForm.TransformPoint(throwOffset);
			currentProjectileObject.rigidbody.freezeRotation = false;
			currentProjectileObject.rigidbody.velocity = new Vector3(0, throwBombHeight, 0) + (xForm.forward*throwBombFront);
			Physics.IgnoreCollision(currentProjectileObject.collider, xForm.collider);
			if (currentBombIndex < bombPoolCount-1) {
				currentBombIndex++;
			} else {
				currentBombIndex = 0;
			}
		}
	}

	/// <summary>
	/// Polls for reloadReady and fires one shot of the current type each time it is consumed; idle
	/// iterations wait two frames.
	/// </summary>
	IEnumerator ShootReloadableWeapon () {
		while (true) {
			if (reloadReady) {
				reloadReady = false;
				
				// Rockets are launched along the player's facing with spin disabled and collision
				// with the player ignored; the full-body fire clip plays only when standing still.
				if (currentWeaponType==4 || currentWeaponType==5 || currentWeaponType==6) {
					if (moveVector.x==0 && moveVector.z==0) {
						anim.Play ("attack_RL");
					}
					Utils.PlaySoundClip(audioSourceOne, soundMissile);
					glowCircle.enabled = true;
					currentProjectileObject = (Transform)rocketsPool[currentRocketIndex];
					currentProjectileObject.gameObject.SetActiveRecursively(true);
					currentProjectileObject.rigidbody.maxAngularVelocity = 0;
					currentProjectileObject.transform.position = xForm.TransformPoint(rocketOffset);
					currentProjectileObject.transform.rotation = xForm.rotation;
					currentProjectileObject.rigidbody.velocity = xForm.TransformDirection (new Vector3 (0, 0, rocketSpeed));
					Physics.IgnoreCollision(currentProjectileObject.collider, xForm.collider);
					if (currentRocketIndex < rocketPoolCount-1) {
						currentRocketIndex++;
					} else {
						currentRocketIndex = 0;
					}
				} else if (currentWeaponType==10) { // baseballbat L1
					
					anim.Play ("attack_Bat");
					
					Utils.PlaySoundClip(audioSourceOne, soundBaseballBat);
					
					// Every collider in the sphere on layer 15, 13 or 11 gets 0.2×, 1× or 3× the
					// bat damage, so level 1 deals 40 × 3 = 120 on layer 11; the message goes up
					// the hierarchy with no receiver required.
					Collider[] colliders = Physics.OverlapSphere(xForm.TransformPoint(baseballOffset), baseballDamageRadius);
					foreach (Collider hit in colliders) {
						bool hitTarget = false;
						switch (hit.gameObject.layer) {
						case 15:
							hitMultiplier = 0.2f;
							hitTarget = true;
							break;
						case 13: 
							hitMultiplier = 1f;
							hitTarget = true;
							break;
						case 11: 
							hitMultiplier = 3f;
							hitTarget = true;
							break;
						}
						if (hitTarget) {
							ai.Damage = baseballDamageL1 * hitMultiplier;
							hit.SendMessageUpwards("ApplyDamage", ai, SendMessageOptions.DontRequireReceiver );
						}
					}
					
				} else if (currentWeaponType==11) { // baseballbat L2
					
					anim.Play ("attack_Bat");
					
					Utils.PlaySoundClip (audioSourceOne, soundBaseballBat);
					
					Collider[] colliders = Physics.OverlapSphere (xForm.TransformPoint(baseballOffset), baseballDamageRadius);
					foreach (Collider hit in colliders) {
						bool hitTarget = false;
						switch (hit.gameObject.layer) {
						case 15:
							hitMultiplier = 0.2f;
							hitTarget = true;
							break;
						case 13: 
							hitMultiplier = 1f;
							hitTarget = true;
							break;
						case 11: 
							hitMultiplier = 3f;
							hitTarget = true;
							break;
						}
						if (hitTarget) {
							ai.Damage = baseballDamageL2 * hitMultiplier;
							hit.SendMessageUpwards ("ApplyDamage", ai, SendMessageOptions.DontRequireReceiver);
						}
					}
				} else if (currentWeaponType==12 || currentWeaponType==13) {
					// Both bomb codes use bombsPool, which InitWeapons built from the level 1
					// parent if code 12 was in a slot, else from level 2.
					StartCoroutine(ThrowBomb());
				} else if (currentWeaponType==14) {
					StartCoroutine(ThrowMolotov());
				} else if (currentWeaponType==15 || currentWeaponType==16) {
					// Only layers 13 and 11 are hurt, at 1× and 1.5×; the chop sound plays once
					// per tick however many are hit, and colliders on other layers set the loop
					// back to the idle sound.
					if (!chainsawStarted) {
						yield return new WaitForSeconds (1);
						chainsawStarted = true;
					}
					bool playChainsawCut = true;
					
					Collider[] colliders = Physics.OverlapSphere (xForm.TransformPoint(chainsawOffset), chainsawDamageRadius);
					foreach (Collider hit in colliders) {
						bool hitTarget = false;
						switch (hit.gameObject.layer) {
						case 13: 
							hitMultiplier = 1f;
							hitTarget = true;
							break;
						case 11: 
							hitMultiplier = 1.5f;
							hitTarget = true;
							break;
						}
						if (hitTarget) {
							if (playChainsawCut) {
								Utils.PlaySoundClip(audioSourceOne, soundChainsawChop);
								playChainsawCut = false;
							}
							
							ai.Damage = (currentWeaponType == 15 ? chainSawDamageL1 : chainSawDamageL2) * hitMultiplier;
							hit.SendMessageUpwards ("ApplyDamage", ai, SendMessageOptions.DontRequireReceiver);
						} else {
							PlayLoopingSound(soundChainsawIdle);
						}
	
					}
				} else if (currentWeaponType == 17) {
					// Each press of the shotgun emits one full burst plus one shell; the two
					// levels differ only in emitter.
					if (moveVector.x == 0 && moveVector.z == 0) {
						anim.Play ("attack_Shotgun");
					}
					Utils.PlaySoundClip(audioSourceOne, soundShotgun);
					
					glowCircle.enabled = true;
					StartCoroutine(MuzzleBurst(0.1f));
					particleShotGunEmitterL1.Emit();
					particleFallingBullet.Emit (1);
				} else if (currentWeaponType == 18) {
					
					if (moveVector.x == 0 && moveVector.z == 0) {
						anim.Play ("attack_Shotgun");
					}
					Utils.PlaySoundClip (audioSourceOne, soundShotgun);
					
					glowCircle.enabled = true;
					StartCoroutine (MuzzleBurst (0.1f));
					particleShotGunEmitterL2.Emit ();
					particleFallingBullet.Emit (1);
				} else if (currentWeaponType == 19) {
					if (moveVector.x == 0 && moveVector.z == 0) {
						anim.Play ("attack_Shotgun");
					}
					Utils.PlaySoundClip (audioSourceOne, soundGrenadeLauncher);
					
					glowCircle.enabled = true;
					StartCoroutine (MuzzleBurst (0.1f));
					currentProjectileObject = (Transform)grenadesPool [currentGrenadeIndex];
					currentProjectileObject.gameObject.SetActiveRecursively (true);
					currentProjectileObject.collider.isTrigger = false;
					currentProjectileObject.transform.position = xForm.TransformPoint (grenadeLauncherOffset);
					currentProjectileObject.rigidbody.velocity = new Vector3 (0, throwGrenadeHeight, 0) + (xForm.forward * throwGrenadeFront);
					Physics.IgnoreCollision (currentProjectileObject.collider, xForm.collider);
					if (currentGrenadeIndex < grenadePoolCount - 1) {
						currentGrenadeIndex += 1;
					} else {
						currentGrenadeIndex = 0;
					}
				} else if (currentWeaponType == 20) {
					if (moveVector.x == 0 && moveVector.z == 0) {
						anim.Play ("attack_Shotgun");
					}
					
					Utils.PlaySoundClip (audioSourceOne, soundGrenadeLauncher);
					
					glowCircle.enabled = true;
					StartCoroutine (MuzzleBurst (0.1f));
					// Level 2 fires two grenades from consecutive pool slots, offset by one unit
					// per second sideways along xForm.right in opposite directions, and ignoring
					// each other's collisions so they do not knock each other off course.
					Vector3 vectorRight = xForm.right;
					
					currentProjectileObject = (Transform)grenadesPool [currentGrenadeIndex];
					currentProjectileObject.gameObject.SetActiveRecursively (true);
					currentProjectileObject.collider.isTrigger = false;
					if (currentGrenadeIndex < grenadePoolCount - 1) {
						currentGrenadeIndex += 1;
					} else {
						currentGrenadeIndex = 0;
					}
					
					currentProjectileObject2 = (Transform)grenadesPool [currentGrenadeIndex];
					currentProjectileObject2.gameObject.SetActiveRecursively (true);
					currentProjectileObject2.collider.isTrigger = false;
					if (currentGrenadeIndex < grenadePoolCount - 1) {
						currentGrenadeIndex += 1;
					} else {
						currentGrenadeIndex = 0;
					}
					
					
					
					Physics.IgnoreCollision (currentProjectileObject.collider, xForm.collider);
					Physics.IgnoreCollision (currentProjectileObject2.collider, xForm.collider);
					Physics.IgnoreCollision (currentProjectileObject2.collider, currentProjectileObject.collider);
					
					currentProjectileObject.transform.position = xForm.TransformPoint (grenadeLauncherOffset);
					currentProjectileObject2.transform.position = xForm.TransformPoint (grenadeLauncherOffset);
					
					currentProjectileObject.rigidbody.velocity = new Vector3 (0, throwGrenadeHeight, 0) + (xForm.forward * throwGrenadeFront) - vectorRight;
					currentProjectileObject2.rigidbody.velocity = new Vector3 (0, throwGrenadeHeight, 0) + (xForm.forward * throwGrenadeFront) + vectorRight;
					
				} else if (currentWeaponType == 21 || currentWeaponType == 22) { // double uzis
					// One emitter serves both guns: its transform is moved to the left and then
					// the right position, with one bullet emitted at each.
					glowCircle.enabled = true;
					muzzleFlash.enabled = true;
					muzzleFlashL.enabled = true;
					particleMachineGunXform.position = particlePositionL.position;
					particleUziEmitter.Emit(1);
					particleMachineGunXform.position = particlePositionR.position;
					particleUziEmitter.Emit(1);
					particleFallingBullet.Emit (1);
				} else if (currentWeaponType == 23 || currentWeaponType == 24) {
					anim.Play ("attack_Bow");
					Utils.PlaySoundClip(audioSourceOne, soundArrow);
					
					// The index check only logs when the pool is short; arrows fly along the
					// facing with a small downward component of 1 unit per second.
					if (arrowsPool.Count > currentArrowIndex) {
						currentProjectileObject = (Transform) arrowsPool[currentArrowIndex];
					} else {
						Debug.LogError("not enough arrows set, index= "+currentArrowIndex);
					}
					
					currentProjectileObject.gameObject.SetActiveRecursively(true);
					currentProjectileObject.collider.isTrigger = false;
					currentProjectileObject.rigidbody.maxAngularVelocity = 0;
					currentProjectileObject.transform.position = xForm.TransformPoint(bowOffset);
					currentProjectileObject.transform.rotation = xForm.rotation;
					currentProjectileObject.rigidbody.velocity = xForm.TransformDirection (new Vector3 (0, -1, arrowSpeed));
					Physics.IgnoreCollision(currentProjectileObject.collider, xForm.collider);
					if (currentArrowIndex < arrowPoolCount-1) {
						currentArrowIndex++;
					} else {
						currentArrowIndex = 0;
					}
				}
			} else {
				yield return null;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// The main controller is told first, then the upgrade is applied locally.
	/// </summary>
	public void UpgradeMachineGun() {
		mainController.UpgradeMachineGun(this);
		UpgradeMachineGunLocal();
	}
	
	public void UpgradeRocketLauncher() {
		mainController.UpgradeRocketLauncher(this);
		UpgradeRocketLauncherLocal();
	}
	
	public void UpgradeFlameThrower() {
		mainController.UpgradeFlameThrower(this);
		UpgradeFlameThrowerLocal();
	}
	
	/// <summary>
	/// Slot 1 goes 0 → 1 → 2 → 21, ending at the level 1 uzis; at the last step the FullArsenal
	/// achievement is posted if the other slots are at 6 and 9 outside survival mode.
	/// </summary>
	public void UpgradeMachineGunLocal() {
		switch (weaponA) {
		case 0: // none
			weaponEquiped = true;
			if (shooting) {
				WeaponStopShooting();
				WeaponStartShooting();
			}
			weaponA = 1;
			SwitchWeaponSimple(1);
			if (!isRemote) playerUI.UpdateWeaponTexture(1, weaponA);
			if (!isRemote) playerUI.UpdateWeaponTextureAtlas();
			break;
		case 1: // machine gun level 1
			// While firing, the weapon is stopped before the code changes and restarted after, so
			// the stop tears down the old weapon and the start uses the new one.
			if (shooting) {
				WeaponStopShooting();
				weaponA = 2;
				if (!isRemote) playerUI.UpdateWeaponTexture(1, weaponA);
				if (!isRemote) playerUI.UpdateWeaponTextureAtlas();
				WeaponStartShooting();
			} else {
				weaponA = 2;
				if (!isRemote) playerUI.UpdateWeaponTexture(1, weaponA);
				if (!isRemote) playerUI.UpdateWeaponTextureAtlas();
			}
			if (currentWeapon == 1) {
				SwitchWeaponSimple(1);
			}
			break;
		case 2: // machine gun lvl 2
			if (weaponC==9 && weaponB==6 && !AManager.instance.SurvivalMode) {
				Utils.PostAchievement(Utils.Achievement.FullArsenal);
			}
			if (shooting) {
				WeaponStopShooting();
				weaponA = 21;
				if (!isRemote) playerUI.UpdateWeaponTexture(1, weaponA);
				if (!isRemote) playerUI.UpdateWeaponTextureAtlas();
				WeaponStartShooting();
			} else {
				weaponA = 21;
				if (!isRemote) playerUI.UpdateWeaponTexture(1, weaponA);
				if (!isRemote) playerUI.UpdateWeaponTextureAtlas();
			}
			if (currentWeapon == 1) {
				SwitchWeaponSimple(1);
			}
			break;
		}
		// Survival mode saves each slot code so the next run starts with the same weapon.
		if (AManager.instance.SurvivalMode) {
			EPP.SetInt("PPS_WeaponA", weaponA);
		}
	}

	/// <summary>
	/// Slot 2 goes 0 → 4 → 5 → 6; each level switch rebuilds rocketsPool from the matching parent
	/// because every level has its own projectiles.
	/// </summary>
	public void UpgradeRocketLauncherLocal() {
		if (weaponB == 0) { // no weapon equiped in this slot
			weaponEquiped = true;
			if (shooting) {
				WeaponStopShooting();
				weaponB = 4;
				if (!isRemote) playerUI.UpdateWeaponTexture(2, 4); // initializes small rocket level 1
				if (!isRemote) playerUI.UpdateWeaponTextureAtlas();
				WeaponStartShooting();
			} else {
				weaponB = 4;
				if (!isRemote) playerUI.UpdateWeaponTexture(2, 4); // initializes small rocket level 1
				if (!isRemote) playerUI.UpdateWeaponTextureAtlas();
			}
		} else if (weaponB == 4) {
			if (shooting) {
				WeaponStopShooting();
				rocketPoolCount = rocketPoolParentL2.childCount;
				rocketsPool = new ArrayList(rocketPoolCount); 
				for (int i = 0; i < rocketPoolCount; i++) {
					rocketsPool.Add(rocketPoolParentL2.GetChild(i));				
				}
				weaponB = 5;
				if (!isRemote) playerUI.UpdateWeaponTexture(2, 5); // initializes small rocket level 2
				if (!isRemote) playerUI.UpdateWeaponTextureAtlas();
				WeaponStartShooting();
			} else {
				rocketPoolCount = rocketPoolParentL2.childCount;
				rocketsPool = new ArrayList(rocketPoolCount); 
				for (int i = 0; i < rocketPoolCount; i++) {
					rocketsPool.Add(rocketPoolParentL2.GetChild(i));				
				}
				weaponB = 5;
				if (!isRemote) playerUI.UpdateWeaponTexture(2, 5); // initializes small rocket level 2
				if (!isRemote) playerUI.UpdateWeaponTextureAtlas();
			}
		} else if (weaponB == 5) { // maxed out rocket launcher
			if (weaponA==21 && weaponC==9 && !AManager.instance.SurvivalMode) {
				Utils.PostAchievement(Utils.Achievement.FullArsenal);
			}
			if (shooting) {
				WeaponStopShooting();
				rocketPoolCount = rocketPoolParentL3.childCount;
				rocketsPool = new ArrayList(rocketPoolCount); 
				for (int i = 0; i < rocketPoolCount; i++) {
					rocketsPool.Add(rocketPoolParentL3.GetChild(i));				
				}
				weaponB = 6;
				if (!isRemote) playerUI.UpdateWeaponTexture(2, 6); // initializes small rocket level 3
				if (!isRemote) playerUI.UpdateWeaponTextureAtlas();
				WeaponStartShooting();
			} else {
				rocketPoolCount = rocketPoolParentL3.childCount;
				rocketsPool = new ArrayList(rocketPoolCount); 
				for (int i = 0; i < rocketPoolCount; i++) {
					rocketsPool.Add(rocketPoolParentL3.GetChild(i));				
				}
				weaponB = 6;
				if (!isRemote) playerUI.UpdateWeaponTexture(2, 6); // initializes small rocket level 3
				if (!isRemote) playerUI.UpdateWeaponTextureAtlas();
			}
		}
		if (currentWeapon == 2) {
			SwitchWeaponSimple(2);
		}
		if (AManager.instance.SurvivalMode) {
			EPP.SetInt("PPS_WeaponB", weaponB);
		}
	}
	
	/// <summary>
	/// Slot 3 goes 0 → 7 → 8 → 9; reaching 9 posts FullArsenal when slots 1 and 2 are already at 21
	/// and 6 outside survival mode.
	/// </summary>
	public void UpgradeFlameThrowerLocal() {
		if (weaponC == 7) {
			if (shooting) {
				WeaponStopShooting();
				weaponC = 8;
				if (!isRemote) playerUI.UpdateWeaponTexture(3, 8);
				if (!isRemote) playerUI.UpdateWeaponTextureAtlas();
				WeaponStartShooting();
			} else {
				weaponC = 8;
				if (!isRemote) playerUI.UpdateWeaponTexture(3, 8);
				if (!isRemote) playerUI.UpdateWeaponTextureAtlas();
			}
		} else if (weaponC == 8) {
			if (weaponA==21 && weaponB==6 && !AManager.instance.SurvivalMode) {
				Utils.PostAchievement(Utils.Achievement.FullArsenal);
			}
			if (shooting) {
				WeaponStopShooting();
				weaponC = 9;
				if (!isRemote) playerUI.UpdateWeaponTexture(3, 9);
				if (!isRemote) playerUI.UpdateWeaponTextureAtlas();
				WeaponStartShooting();
			} else {
				weaponC = 9;
				if (!isRemote) playerUI.UpdateWeaponTexture(3, 9);
				if (!isRemote) playerUI.UpdateWeaponTextureAtlas();
			}
		} else if (weaponC == 0) { // no weapon equiped in this slot
			weaponEquiped = true;
			if (shooting) {
				WeaponStopShooting();
				weaponC = 7;
				if (!isRemote) playerUI.UpdateWeaponTexture(3, 7);
				if (!isRemote) playerUI.UpdateWeaponTextureAtlas();
				WeaponStartShooting();
			} else {
				weaponC = 7;
				if (!isRemote) playerUI.UpdateWeaponTexture(3, 7);
				if (!isRemote) playerUI.UpdateWeaponTextureAtlas();
			}
		}
		if (currentWeapon == 3) {
			SwitchWeaponSimple(3);
		}
		if (AManager.instance.SurvivalMode) {
			EPP.SetInt("PPS_WeaponC", weaponC);
		}
	}	
	
	/// <summary>
	/// Plain running while not firing; the crawl clip overrides any weapon choice.
	/// </summary>
	void PlayMoveForwardAnimations() {
		if (crawling) {
			anim.CrossFade("crawlMove");
		} else {
			switch (currentWeaponType) {
			case 1: case 2: // MG
				anim.CrossFade("run_full");
				break;
			case 3: // CG
				anim.CrossFade("run_fwd_CG");
				break;
			case 4: case 5: case 6: // RL
				anim.CrossFade("run_fwd_RL");
				break;
			case 7: case 8: case 9: // FT
				anim.CrossFade("run_full");
				break;
			case 10: case 11: case 12: case 13: case 14: // baseball, bombs
				anim.CrossFade("run_full");
				break;
			case 15: case 16: // ChainSaw
				anim.CrossFade("run_fwd_CG");
				break;
			case 17: case 18: case 19: case 20: case 21: case 22: // shotgun, granadelauncher, unis
				anim.CrossFade("run_full");
				break;
			case 23: case 24: // bow
				anim.CrossFade("run_fwd_RL");
				break;
			default:
				anim.CrossFade("run_full");
				break;
			}
		}
	}
	
	/// <summary>
	/// Forward-run clips used when firing while moving without a lock.
	/// </summary>
	void PlayMoveAnimationsShootingForward() {
		// MG and FT animations
		switch (currentWeaponType) {
		case 1: case 2: // MG
			anim.CrossFade("run_fwd_MG");
			break;
		case 3: // CG
			anim.CrossFade("run_fwd_CG");
			break;
		case 4: case 5: case 6: // RL
			anim.CrossFade("run_fwd_RL");
			break;
		case 7: case 8: case 9: // FT
			anim.CrossFade("run_fwd_MG");
			break;
		case 10: case 11: case 12: case 13: case 14: // baseball, bombs
			anim.CrossFade("run_full");
			break;
		case 15: case 16: // ChainSaw
			anim.CrossFade("run_fwd_CG");
			break;
		case 17: case 18: case 19: case 20: // shotgun, granadelauncher
			anim.CrossFade("run_fwd_MG");
			break;
		case 21: case 22: // unis
			anim.CrossFade("run_fwd_Uzi");
			break;
		case 23: case 24: // bow
			anim.CrossFade("run_fwd_MG");
			break;
		default:
			anim.CrossFade("run_fwd_MG");
			break;
		}
	}

	/// <summary>
	/// A dot product above 0.5 (within 60°) picks the forward clip, below −0.5 the backward one,
	/// otherwise a strafe. For movement (1, 0, 0) and aim (0, 0, 1) the dot is 0 and the cross
	/// product's y is −1, so the right strafe plays.
	/// </summary>
	void PlayMoveAnimationsShootingTarget(Vector3 moveDirection, Vector3 aimDirection) {
		if (Vector3.Dot(moveDirection.normalized, aimDirection.normalized) > 0.5f) {
			// MG and FT animations
			switch (currentWeaponType) {
			case 1: case 2: // MG
				anim.CrossFade("run_fwd_MG");
				break;
			case 3: // CG
				anim.CrossFade("run_fwd_CG");
				break;
			case 4: case 5: case 6: // RL
				anim.CrossFade("run_fwd_RL");
				break;
			case 7: case 8: case 9: // FT
				anim.CrossFade("run_fwd_MG");
				break;
			case 10: case 11: case 12: case 13: case 14: // baseball, bombs
				anim.CrossFade("run_full");
				break;
			case 15: case 16: // ChainSaw
				anim.CrossFade("run_fwd_CG");
				break;
			case 17: case 18: case 19: case 20: // shotgun, granadelauncher
				anim.CrossFade("run_fwd_MG");
				break;
			case 21: case 22: // unis
				anim.CrossFade("run_fwd_Uzi");
				break;
			case 23: case 24: // bow
				anim.CrossFade("run_fwd_MG");
				break;
			default:
				anim.CrossFade("run_fwd_MG");
				break;
			}
		} else if (Vector3.Dot(moveDirection.normalized, aimDirection.normalized) < -0.5f) {
			// MG and FT animations
			switch (currentWeaponType) {
			case 1: case 2: // MG
				anim.CrossFade("run_bck_MG");
				break;
			case 3: // CG
				anim.CrossFade("run_bck_CG");
				break;
			case 4: case 5: case 6: // RL
				anim.CrossFade("run_bck_RL");
				break;
			case 7: case 8: case 9: // FT
			case 10: case 11: case 12: case 13: case 14: // baseball, bombs
				anim.CrossFade("run_bck_MG");
				break;
			case 15: case 16: // ChainSaw
				anim.CrossFade("run_bck_CG");
				break;
			case 17: case 18: case 19: case 20: // shotgun, granadelauncher
				anim.CrossFade("run_bck_MG");
				break;
			case 21: case 22: // unis
				anim.CrossFade("run_bck_Uzi");
				break;
			case 23: case 24: // bow
				anim.CrossFade("run_bck_MG");
				break;
			default:
				anim.CrossFade("run_bck_MG");
				break;
			}
		} else if (Vector3.Cross(moveDirection, aimDirection).y > 0) {
			switch (currentWeaponType) {
			case 1: case 2: // MG
				anim.CrossFade("strafe_L_MG");
				break;
			case 3: // CG
				anim.CrossFade("strafe_L_CG");
				break;
			case 4: case 5: case 6: // RL
				anim.CrossFade("strafe_L_RL");
				break;
			case 7: case 8: case 9: // FT
			case 10: case 11: case 12: case 13: case 14: // baseball, bombs
				anim.CrossFade("strafe_L_MG");
				break;
			case 15: case 16: // ChainSaw
				anim.CrossFade("strafe_L_CG");
				break;
			case 17: case 18: case 19: case 20: // shotgun, granadelauncher
				anim.CrossFade("strafe_L_MG");
				break;
			case 21: case 22: // unis
				anim.CrossFade("strafe_L_Uzi");
				break;
			case 23: case 24: // bow
				anim.CrossFade("strafe_L_MG");
				break;
			default:
				anim.CrossFade("strafe_L_MG");
				break;
			}
		} else {
			// current right
			switch (currentWeaponType) {
			case 1: case 2: // MG
				anim.CrossFade("strafe_R_MG");
				break;
			case 3: // CG
				anim.CrossFade("strafe_R_CG");
				break;
			case 4: case 5: case 6: // RL
				anim.CrossFade("strafe_R_RL");
				break;
			case 7: case 8: case 9: // FT
			case 10: case 11: case 12: case 13: case 14: // baseball, bombs
				anim.CrossFade("strafe_R_MG");
				break;
			case 15: case 16: // ChainSaw
				anim.CrossFade("strafe_R_CG");
				break;
			case 17: case 18: case 19: case 20: // shotgun, granadelauncher
				anim.CrossFade("strafe_R_MG");
				break;
			case 21: case 22: // unis
				anim.CrossFade("strafe_R_Uzi");
				break;
			case 23: case 24: // bow
				anim.CrossFade("strafe_R_MG");
				break;
			default:
				anim.CrossFade("strafe_R_MG");
				break;
			}
		}
	}
	
	/// <summary>
	/// Crawl and plain idles are only re-chosen once the current one-shot clip has ended;
	/// Random.Range(1, 4) returns 1 to 3, so crawlIdle2 comes one time in three. While firing, the
	/// weapon's pose clip is held instead.
	/// </summary>
	void PlayIdleAnimations() {
		if (crawling) {
			if (anim.IsPlaying ("crawlIdle") || anim.IsPlaying ("crawlIdle2")) {
				
			} else {
				if (Random.Range(1,4)==2) {
					anim.CrossFade("crawlIdle2");
				} else {
					anim.CrossFade("crawlIdle");
				}
			}
		} else if (shooting) {
			switch (currentWeaponType) {
			case 1: case 2: // MG
				anim.CrossFade("attack_MG");
				break;
			case 3: // CG
				anim.CrossFade("attack_CG");
				break;
			case 4: case 5: case 6: // RL
				anim.CrossFade("attack_RL_pose");
				break;
			case 7: case 8: case 9: // FT
				anim.CrossFade("attack_FT");
				break;
			case 10: case 11: // baseball
				anim.CrossFade("attack_Bat_pose");
				break;
			case 12: case 13: case 14: // bombs
				anim.CrossFade("idle1");
				break;
			case 15: case 16: // ChainSaw
				anim.CrossFade("attack_ChainSaw_Weild");
				break;
			case 17: case 18: case 19: case 20: // shotgun, granadelauncher
				anim.CrossFade("attack_SG_pose");
				break;
			case 21: case 22: // unis
				anim.CrossFade("attack_Uzi");
				break;
			case 23: case 24: // bow
				anim.CrossFade("attack_Bow_pose");
				break;
			}
		} else {
			if (currentWeaponType==3 || currentWeaponType==15 || currentWeaponType==16) { // chain gun and saw
				anim.CrossFade("idle_CG");
			} else {
				if (anim.IsPlaying ("idle1") || anim.IsPlaying ("idle2") || anim.IsPlaying ("idle3")) {
					
				} else {
					int animSwitch = Random.Range(1,4);
					if (animSwitch == 1) {
						anim.CrossFade("idle1");
					} else if (animSwitch == 2) {
						anim.CrossFade("idle2");
					} else {
						anim.CrossFade("idle3");
					}
				}
			}
		}
	}

	/// <summary>
	/// Only the remote copy runs the death mirrored from the owner, choosing the football variant
	/// when flagged.
	/// </summary>
	[RPC] public void StartDyingRPC() {
		if (isRemote) {
		Debug.Log(this.name+" RPC dying");
			if (!footballField) {
				StartCoroutine("Die");
			} else {
				StartCoroutine("DieFootball");
			}
		}
	}
	
	/// <summary>
	/// Mirrors the owner's crawl on the remote copy and switches its radar marker to the dead
	/// point.
	/// </summary>
	[RPC] public void FallCrawlRPC() {
		if (isRemote) {
			StartCoroutine(FallCrawl());
			
			mainCameraController.radarPointAlive.renderer.enabled = false;
			radarDot = mainCameraController.radarPointDead;
		}
	}
	
	[RPC] public void ResetScoreMultiplierRPC() {
		AManager.instance.ResetScoreMultiplier();
	}	
	
	/// <summary>
	/// Damage is ignored while dead or crawling, and only the hit sound plays under the defense
	/// power-up. In network games only the owner reduces health and decides knock-down, crawl or
	/// death; every copy still flashes the hurt tint while alive.
	/// </summary>
	public void ApplyDamage(AttackerInfo ai) {
		if (xForm.position.y != 0) {
			xForm.position = new Vector3(xForm.position.x, 0, xForm.position.z);
		}
		if (!dead && !crawling) {
			if (!powerUpDefenseOn) {
				Utils.PlayClipAtPoint(soundHit, xForm.position);
				if (!Utils.IsNetworkGame || !isRemote) {
					float recivedDamage = ai.Damage * 1f;
					
					achievementPlayerNotHit = false;
					
					// Any hit resets the score multiplier on every machine.
					if (Utils.IsNetworkGame) {
						networkView.RPC("ResetScoreMultiplierRPC", RPCMode.All);
					} else {
						AManager.instance.ResetScoreMultiplier();
					}
					
					health -= recivedDamage;
					// With the football flag the football death runs; in co-op the player falls
					// into a crawl; otherwise Die runs.
					if (health <= 0) {
						if (!footballField) {
							if (AManager.instance.COOP) {
								if (!crawling) {
									if (!isRemote && networkView != null) {
										networkView.RPC("FallCrawlRPC", Utils.OtherNetworkPlayer); 
									}
									StartCoroutine(FallCrawl());
								} else {
									if (!isRemote && networkView != null) {
										networkView.RPC("StartDyingRPC", Utils.OtherNetworkPlayer);
									}
								}
							} else {
								StartCoroutine("Die");
							}
						} else {
							StartCoroutine("DieFootball");
						}
					} else {
						
						// A non-lethal heavy hit also knocks the player down, unless a knock-down
						// happened within the last 4.33 s.
						if (recivedDamage > fallDownDamage && health>0) {
							StartCoroutine(FallDown());
						}
						if (!isRemote) playerUI.UpdateHealthBar(health/maxHealth);
					}
				}
				if (health > 0) StartCoroutine(SwitchColorDamage());
			} else { // player invincible (can be defense or when the ai one is dead)
				Utils.PlaySoundClip (audioSourceOne, soundHitInvincible);
			}
		}
	}
	
	/// <summary>
	/// Clamped at maxHealth: with 1400 of 1500, a 300 pickup gives 1500.
	/// </summary>
	public void AddHealth(float powerUp) {
		health += powerUp;
		if (health > maxHealth) {
			health = maxHealth;
		}
		if (!isRemote) playerUI.UpdateHealthBar(health/maxHealth);
	}
	
	public void DieCoOp() {
		StartCoroutine(DieCoOpCR());
	}
	
	/// <summary>
	/// Plays the crawl or standing death clip, then after 3 s ends the level: survival mode goes to
	/// the win screen, arcade mode adds the score to PP_TotalScore, and otherwise
	/// PP_TotalMoneyEarned grows by Score minus PPT_TotalScore, so 5000 against 3000 adds 2000.
	/// </summary>
	IEnumerator DieCoOpCR() {
		isControllable = false;
		dead = true;
		timesDied++;
		if (crawling) {
			anim["crawlDie"].time = 0;
			anim.Play("crawlDie");
		} else {
			anim["die"].time = 0;
			anim.Play("die");
		}
		audioSourceLoop.Stop();
		if (soundDie) {
			Utils.PlaySoundClip(audioSourceOne, soundDie);
		}
		WeaponStopShooting();
		// The partner that was already crawling dies with the other; only the one who fell last
		// pays the score out and restarts.
		if (crawling) yield break;
		yield return new WaitForSeconds(3);
		MainController mainController = (MainController) GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));
		if (!mainController) {
			Debug.LogError("mainController not initialized in player controller");
		}
		
		if (AManager.instance.SurvivalMode) {
			mainController.StartWinLevelCoroutine();
		} else {
			if (AManager.ArcadeMode) {
				EPP.SetInt("PP_TotalScore", EPP.GetInt("PP_TotalScore", 0) + AManager.instance.Score);
			} else {
				int stats = EPP.GetInt("PP_TotalMoneyEarned", 0);
				stats += AManager.instance.Score - EPP.GetInt("PPT_TotalScore", 0);
				EPP.SetInt("PP_TotalMoneyEarned", stats);
			}
			
			// A network client does not restart the level itself.
			if (!Utils.IsNetworkGame || !Network.isClient) {
				mainController.RestartLevel();
			}
		}
	}
	
	/// <summary>
	/// Outside survival mode a life is spent after 3 s: 1 life becomes 0 and play goes on, 0
	/// becomes −1 and the stats are saved before the game-over level loads; otherwise health
	/// refills with a short protection window.
	/// </summary>
	IEnumerator Die() {
		isControllable=false;
		dead = true;
		timesDied++;
		anim["die"].time = 0;
		anim.Play("die");
		audioSourceLoop.Stop();
		if (soundDie) {
			Utils.PlaySoundClip(audioSourceOne, soundDie);
		}
		WeaponStopShooting();
		yield return new WaitForSeconds(3);
		
		if (AManager.instance.SurvivalMode) {
			MainController mainController = (MainController) GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));
			if (!mainController) {
				Debug.LogError("mainController not initialized in player controller");
			}
			mainController.StartWinLevelCoroutine();
		} else {
			EPP.SetInt("PPA_LostALife", 1);
			health = maxHealth;
			lives--;
			if (lives < 0) {
				if (AManager.ArcadeMode) {
					EPP.SetInt("PP_TotalScore", EPP.GetInt("PP_TotalScore", 0) + AManager.instance.Score);
				} else {
					int stats = EPP.GetInt("PP_TotalMoneyEarned", 0);
					stats += AManager.instance.Score - EPP.GetInt("PPT_TotalScore", 0);
					EPP.SetInt("PP_TotalMoneyEarned", stats);
				}
				Utils.LoadApplicationLevel("GameOver");
			} else {
				if (!isRemote) playerUI.UpdatePlayerLives(lives);
			}
			ResetHealthRevive ();
		}
	}
	
	/// <summary>
	/// With a football opponent the player is swapped for a separate body and head, the opponent
	/// starts kicking the head, and the camera follows it; the controller is shrunk and its centre
	/// moved 20 units down so the hidden player no longer blocks anything.
	/// </summary>
	IEnumerator DieFootball() {
		isControllable=false;
		dead = true;
		
		timesDied++;
		anim["die"].time = 0;
		anim.Play("die");
		audioSourceLoop.Stop();
		if (soundDie) {
			Utils.PlaySoundClip(audioSourceOne, soundDie);
		}
		WeaponStopShooting();
		health = maxHealth;
		
		yield return new WaitForSeconds(anim["die"].length);
		
		if (footballEnemyCharacter) {
			if (deadPlayerBody && deadPlayerHead) {
				deadPlayerBody.transform.position = xForm.position;
				deadPlayerBody.transform.rotation = xForm.rotation;
				deadPlayerHead.transform.position = mixHead.position;
				deadPlayerHead.transform.rotation = mixHead.rotation;
				deadPlayerBody.gameObject.SetActiveRecursively(true);
				deadPlayerHead.gameObject.active = true;
				footballEnemyCharacter.StartKickingPlayerHead();
				playerMesh.renderer.enabled = false;
				
				characterController.height = 0.01f;
				characterController.center = Vector3.down * 20f;
				
				if (mainCameraController) {
					mainCameraController.Target = deadPlayerHead.transform;
				}
			} else {
				Debug.LogError("dead head and body not set");
			}
		} else {
			FootballManager footballManager = (FootballManager)GameObject.Find("FootballController").GetComponent(typeof(FootballManager));
			if (footballManager) {
				footballManager.ShowDrawMessage();
			} else {
				Debug.LogError("no football manager found when both characters died");
			}
		}
	}
	
	/// <summary>
	/// Refills health, clears death and defense flags, restores control and starts the 3.6 s
	/// blinking protection without a HUD badge.
	/// </summary>
	public void ResetHealthRevive () {
		health = maxHealth;
		if (!isRemote) playerUI.UpdateHealthBar(1);
		
		anim.Stop("die");
		powerUpDefenseOn = false;
		isControllable = true;
		dead = false;
		StartCoroutine(DefensePowerUpCR(0, false));
	}
    
	/// <summary>
	/// Holds attackCombo true for 0.1 s.
	/// </summary>
	IEnumerator AddCombo() {
		attackCombo = true;
		yield return new WaitForSeconds(0.1f);
		attackCombo = false;
	}
	
	/// <summary>
	/// Scores enemies on layer 11 by 1 − alignment + distance² / radius², lower being better, and
	/// ignores those at alignment 0.2 or less from the movement direction. With radius 8, one dead
	/// ahead at 4 units scores 0.25 and one 60° off at 2 units scores 0.5625, so alignment
	/// outweighs closeness. With no movement the alignment is 0, so nothing is found.
	/// </summary>
	bool FindClosestMeleeTarget() {
		Vector3 heading = xForm.forward;
		bool found = false;
		float bestScore = 100;
		Collider[] colliders = Physics.OverlapSphere(xForm.position, baseballBatCheckRadius);
		foreach (Collider hit in colliders) {
			if (hit.gameObject.layer==11) {
				heading = hit.transform.position - xForm.position;
				float alignment = Vector3.Dot(moveVector.normalized, heading.normalized);
				if (alignment > 0.2f) {
					float score = 1 - alignment + (heading.sqrMagnitude/(baseballBatCheckRadius*baseballBatCheckRadius));
					if (score < bestScore) {
						bestScore = score;
						enemyMeleeDirection = heading;
						found = true;
					} 
				}
			}
		}		
		return found;
	}
	/// <summary>
	/// Set for the whole combo plus its 0.5 s tail; StartShooting does not start a second combo
	/// while it is true.
	/// </summary>
	private bool meleeAttacking = false;
	/// <summary>
	/// Alternates left and right swings while the input is held, each a short lunge, an overlap hit
	/// and a pause.
	/// </summary>
	IEnumerator BaseballBatAttack() {
		meleeAttacking = true;
		bool attackAnimationLeft = true;
		while (attackCombo && isControllable) {
			Utils.PlaySoundClip(audioSourceOne, soundBaseballBat);
			
			// update the animation
			if (attackAnimationLeft) {
				anim.Play("run_fwd_Bat_L");
				attackAnimationLeft = false;
			} else {
				anim.Play("run_fwd_Bat_R");
				attackAnimationLeft = true;
			}
			
			// Lunge time per swing is 0.1333 / 1.5 ≈ 0.089 s. The wait before the next swing
			// is 0.3333 / 1.5 ≈ 0.222 s, so a swing comes about every 0.31 s.
			float timer = 0.1333f/speedBaseballBatAnim;
			
			// Manual aim lunges only when FindClosestMeleeTarget finds an enemy, turning toward it
			// while moving along lookingDirection; auto-aim lunges only while a target is locked.
			if (ShootStickMode) {
				if (FindClosestMeleeTarget()) {
					// move forward a bit, give the enemies the chance to get away
					Vector3 attackDirection = enemyMeleeDirection.normalized;
					
					while (timer > 0) {
						timer -= Time.deltaTime;
						characterController.Move(lookingDirection * speedBaseballBatAttack * Time.deltaTime);
						SlerpRotateTowardsWithAmount(attackDirection, Time.deltaTime * rotateSpeed);
						
						yield return null;
					}
				}
			} else {
				while (timer > 0) {
					timer -= Time.deltaTime;
					// move forward a bit, give the enemies the chance to get away
					if (targetLocked) {
						characterController.Move(lookingDirection * speedBaseballBatAttack * Time.deltaTime);
					}
					
					yield return null;
				}
			}
			Collider[] colliders = Physics.OverlapSphere(xForm.TransformPoint(baseballOffset), baseballDamageRadius);
			foreach (Collider hit in colliders) {
				bool hitTarget = false;
				switch (hit.gameObject.layer) {
				case 15:
					hitMultiplier = 0.2f;
					hitTarget = true;
					break;
				case 13: 
					hitMultiplier = 1f;
					hitTarget = true;
					break;
				case 11: 
					hitMultiplier = 3f;
					hitTarget = true;
					break;
				}
				if (hitTarget) {
					ai.Damage = (currentWeaponType == 11 ? baseballDamageL2 : baseballDamageL1) * hitMultiplier;
					// Sent to the hit object itself, while the swings in ShootReloadableWeapon
					// send up the hierarchy.
					hit.SendMessage("ApplyDamage", ai, SendMessageOptions.DontRequireReceiver );
				}	
			}
			
			yield return new WaitForSeconds(0.33333334f/speedBaseballBatAnim);
		}
		// A press during this final half second does not start a new combo, since the loop has
		// already ended.
		yield return new WaitForSeconds(0.5f);
		meleeAttacking = false;
	}
	
	#region internal unity methods
	/// <summary>
	/// Must run before anything else here: it hides the weapon models and projectile pools, decides
	/// isRemote, registers with the main controller, loads saved health, lives and the not-hit
	/// flag, and sets up the animation clips and layers.
	/// </summary>
	void Awake() {
		mainCameraController = (SimpleFollowCamera)GameObject.Find("MainCamera").GetComponent(typeof(SimpleFollowCamera));
		triangleTarget.gameObject.SetActiveRecursively(false);
		rocketPoolParentL1.transform.parent.gameObject.SetActiveRecursively(false);
		
		// dealing with weapon gameobjects for slots
		W_BaseballBat.active = false;
		W_Bow.active = false;
		W_ChainGun.active = false;
		W_ChainSaw.active = false;
		W_FlameThrower.active = false;
		W_FlameThrowerBack.active = false;
		W_GrenadeLauncher.active = false;
		W_MachineGun.active = false;
		W_RocketLauncher.active = false;
		W_Shotgun.active = false;
		W_UziR.active = false;
		W_UziL.active = false;
		
		// character init
		xForm = transform;
		
		// Remote copies show a radar marker for the partner; without a NetworkView the radar
		// points are destroyed.
		if (networkView != null) {
			isRemote = !networkView.isMine;
			if (isRemote) {
				StartCoroutine(DisplayRadarDot());
			}
		} else {
			GameObject.Destroy(mainCameraController.radarPointAlive.gameObject);
			GameObject.Destroy(mainCameraController.radarPointDead.gameObject);
			isRemote = false;
		}
		
		ai = new AttackerInfo(xForm);
		
		enemyTargets = AManager.instance.enemyList;
		
		mainController = (MainController) GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));
		if (!mainController) {
			Debug.LogError("mainController not initialized in player controller");
		}
		// Awake uses playerUI right after this call; within this class the PlayerUI setter is its
		// only assignment, so it has to happen before that point for a local player.
		mainController.InitPlayer(this);
		
		shootingPointOffset = rocketOffset;
		
		if (!muzzleFlash) {
			Debug.Log ("error: no muzzle flash set");
		}
		muzzleFlash.enabled = false;
		
		initialMoveSpeed = moveSpeed;
		
		// animation
		anim = (Animation)GetComponent(typeof(Animation));
		
		if (playerMesh == null) {
			playerMesh = GameObject.Find("root/BS_Spine");
		}
		// color initalization
		if (playerMesh) {
			playerMaterialHurt = new Material(playerMaterialOriginal);
			playerMaterialDefense = new Material(playerMaterialOriginal);
			playerMaterialDamage = new Material(playerMaterialOriginal);
			playerMaterialSpeed = new Material(playerMaterialOriginal);
			playerMaterialHurt.color = Color.red;
			playerMaterialDefense.color = defensePowerColor;
			playerMaterialDamage.color = damagePowerColor;
			playerMaterialSpeed.color = speedPowerColor;
		}
		
		characterController = (CharacterController) GetComponent("CharacterController");
		
		// Survival mode fixes maxHealth at 1500 and restores health from PPS_Health; otherwise
		// both come from the PP_ keys, with the inspector value as fallback.
		if (AManager.instance.SurvivalMode) {
			maxHealth = 1500;
			health = EPP.GetFloat("PPS_Health", health);
		} else {
			maxHealth = EPP.GetFloat("PP_MaxHealth", health);
			health = EPP.GetFloat("PP_Health", health);
		}
		
		lives = EPP.GetInt("PP_Lives", 4);
		
		if (EPP.GetInt("PPA_PlayerNotHit", 1) == 1) {
			achievementPlayerNotHit  = true;
		} else {
			achievementPlayerNotHit = false;
		}
		
		if (!isRemote) playerUI.UpdatePlayerLives(lives);
		
		targetLocked = false;
		// Clips loop by default; death, win and attack poses hold their last frame, and one-shot
		// clips end on their own so idle and attack code can tell when they finish.
		anim.wrapMode = WrapMode.Loop;
		anim["die"].wrapMode = WrapMode.ClampForever;
		anim["attack_RL_pose"].wrapMode = WrapMode.ClampForever;
		anim["attack_SG_pose"].wrapMode = WrapMode.ClampForever;
		anim["attack_Bow_pose"].wrapMode = WrapMode.ClampForever;
		anim["attack_Bat_pose"].wrapMode = WrapMode.ClampForever;
		anim["win"].wrapMode = WrapMode.ClampForever;
		
		anim["idle1"].wrapMode = WrapMode.Once;
		anim["idle2"].wrapMode = WrapMode.Once;
		anim["idle3"].wrapMode = WrapMode.Once;
		
		anim["attack_RL"].wrapMode = WrapMode.Once;
		anim["attack_Shotgun"].wrapMode = WrapMode.Once;
		anim["fallDown"].wrapMode = WrapMode.Once;
		
		// baseball bat
		anim["run_fwd_Bat_L"].wrapMode = WrapMode.Once;
		anim["run_fwd_Bat_R"].wrapMode = WrapMode.Once;
		anim["attack_Bow"].wrapMode = WrapMode.Once;
		if (mixLowerArm_R) anim["attack_Bow"].AddMixingTransform(mixLowerArm_R, false);
		anim["attack_Bow"].AddMixingTransform(mixArm_L, false);
		anim["attack_Bow"].AddMixingTransform(mixHead, false);
		anim["attack_Bow"].AddMixingTransform(mixSpine, false);
		anim["attack_Bow"].AddMixingTransform(mixUpperArm_R, false);
		// Upper-body clips on layer 2 play over the running clip and move only their mixing bones;
		// the bat swings on layer 3 play over those.
		anim["attack_Bow"].layer = 2;
		anim["attack_Bat"].wrapMode = WrapMode.Once;
		if (mixLowerArm_R) anim["attack_Bat"].AddMixingTransform(mixLowerArm_R, false);
		anim["attack_Bat"].AddMixingTransform(mixArm_L, false);
		anim["attack_Bat"].AddMixingTransform(mixHead, false);
		anim["attack_Bat"].AddMixingTransform(mixSpine, false);
		anim["attack_Bat"].AddMixingTransform(mixUpperArm_R, false);
		anim["attack_Bat"].layer = 2;
		
		anim["run_fwd_Bat_L"].speed = speedBaseballBatAnim;
		anim["run_fwd_Bat_R"].speed = speedBaseballBatAnim;
		anim["run_fwd_Bat_L"].layer = 3;
		anim["run_fwd_Bat_R"].layer = 3;
		
		// granade throwing
		anim["throwGrenade"].wrapMode = WrapMode.Once;
		if (mixLowerArm_R) anim["throwGrenade"].AddMixingTransform(mixLowerArm_R, false);
		anim["throwGrenade"].AddMixingTransform(mixArm_L, false);
		anim["throwGrenade"].AddMixingTransform(mixHead, false);
		anim["throwGrenade"].AddMixingTransform(mixSpine, false);
		anim["throwGrenade"].AddMixingTransform(mixUpperArm_R, false);
		anim["throwGrenade"].layer = 2;
		
		anim["throwGrenadeFull"].wrapMode = WrapMode.Once;
		anim["throwGrenadeFull"].layer = 2;
		
		// death to any animation
		anim["die"].layer = 12;
		
		// crawling
		anim["crawlIdle"].wrapMode = WrapMode.Once;
		anim["crawlIdle2"].wrapMode = WrapMode.Once;
		anim["crawlFall"].wrapMode = WrapMode.Once;
		anim["crawlDie"].wrapMode = WrapMode.ClampForever;
		anim["crawlMove"].speed = 1.5f;
		
		// The uzi emitter's transform is cached because ShootReloadableWeapon moves it between the
		// two muzzles for each shot.
		if (particleUziEmitter) {
			particleMachineGunXform = particleUziEmitter.transform;
		} else {
			Debug.LogError("No particle system set for shotgun bullets");
		}
	}
	
	/// <summary>
	/// Measures the view's edge once, then each frame hides the marker while the player's viewport
	/// point lies in the central 0.1 to 0.9 box and otherwise places it on the edge of a square in
	/// the marker's parent space.
	/// </summary>
	IEnumerator DisplayRadarDot() {
		Camera gameCamera = mainCameraController.camera;
		mainCameraController.radarPointAlive.gameObject.active = true;
		mainCameraController.radarPointDead.gameObject.active = true;
		radarDot = mainCameraController.radarPointAlive;
		mainCameraController.radarPointDead.renderer.enabled = false;
		
		radarDot.gameObject.active = true;
		
		float iconWidth = 0.1f;
		float iconHeight = 0.1f;
		if (radarDot.collider) {
			iconWidth = ((BoxCollider)radarDot.collider).size.x/2f * radarDot.localScale.x;
			iconHeight = ((BoxCollider)radarDot.collider).size.y/2f * radarDot.localScale.y;
		}
		
		Destroy(radarDot.collider);
		
		// get the top-rightmost point in the view
		Vector3 viewToWorld = gameCamera.ViewportToWorldPoint(new Vector3(1, 1, gameCamera.nearClipPlane));
		radarDot.position = viewToWorld;
			
		float width3D = Mathf.Abs(radarDot.localPosition.x) - iconWidth;
		float height3D = Mathf.Abs(radarDot.localPosition.y) - iconHeight;
		
		// The near plane is changed only after measuring, and the marker is drawn at twice the new
		// distance, 0.3.
		gameCamera.nearClipPlane = 0.15f;
		float depth3D = gameCamera.nearClipPlane * 2;
		
		while (true) {
			Vector3 screenPos = gameCamera.WorldToViewportPoint(xForm.position);
			
			if (screenPos.x < 0.9f && screenPos.x > 0.1f && screenPos.y > 0.1f && screenPos.y < 0.9f) {
				radarDot.renderer.enabled = false;
			} else {
				radarDot.renderer.enabled = true;
				
				// use the square to position the icons, circular is too much trouble
				screenPos.x -= 0.5f;
				screenPos.y -= 0.5f;
				
				// Dividing by the larger absolute component pushes the point onto the square's
				// edge: viewport (1.3, 0.6) becomes (0.8, 0.1), then (1, 0.125), so the marker
				// sits on the right edge just above centre.
				float maxAmountDiv = Mathf.Max(Mathf.Abs(screenPos.x), Mathf.Abs(screenPos.y));
				
				screenPos = screenPos / maxAmountDiv;
				
				screenPos.x *= width3D;
				screenPos.y *= height3D;
				
				// flip the icon if the player is behind the camera
				if (screenPos.z < 0) screenPos = -screenPos;
			
				screenPos.z = depth3D;
				radarDot.localPosition = screenPos;
			}

			yield return null;
		}
	}
	
	/// <summary>
	/// Runs after Awake; weaponEquiped is raised here if a type was already chosen, and the health
	/// bar shows the value loaded in Awake.
	/// </summary>
	void Start() {
		targetTriangleTransform = triangleTarget.transform;
		
		if (currentWeaponType>0) {
			weaponEquiped = true;	
		}
		
		mainController.ShowPads();
		if (!isRemote) playerUI.UpdateHealthBar(health/maxHealth);
	}
	
	/// <summary>
	/// With manual aim and a weapon, the turn target is the 3D cursor projected to the ground,
	/// measured from the weapon point rather than the body. The turn amount is 56 × Time.deltaTime
	/// scaled by (2 − cursorTooCloseTimer).
	/// </summary>
	void PCRotateTowards(Vector3 rotateDirection) {
		if (ShootStickMode) {
			Vector3 mouseWorldPoint;
			
			if (WeaponEquiped && !crawling) {
				mouseWorldPoint = mainController.mouseCursor3D.position;
				mouseWorldPoint.y = 0;
			} else {
				mouseWorldPoint = xForm.position + rotateDirection.normalized * 100;
			}
			
			Vector3 weaponPoint = xForm.TransformPoint(shootingPointOffset);
			weaponPoint.y = 0;
			rotateDirection = (mouseWorldPoint - weaponPoint);
		}
		// A cursor within about 0.71 units of the weapon point (0.5 squared) stops turning and
		// sets the timer to 2, so the turn rate is zero at first and climbs back to full over the
		// next 2 s, half after 1 s.
		if (rotateDirection.sqrMagnitude >= 0.5f) {
			SlerpRotateTowardsWithAmount(rotateDirection, Time.deltaTime * rotateSpeed * 7 * (2 - cursorTooCloseTimer));
		} else {
			// mouseWorldPoint too close to character, slow down the rotation for a while
			cursorTooCloseTimer = 2;
			StopCoroutine("ResetCursorTooClose");
			StartCoroutine("ResetCursorTooClose");
		}
	}
	
	IEnumerator ResetCursorTooClose() {
		while (cursorTooCloseTimer>0) {
			cursorTooCloseTimer -= Time.deltaTime;
			yield return null;
		}
	}
	
	/// <summary>
	/// While firing with manual aim the body is turned so that the offset muzzle, not the centre,
	/// points at a spot distanceToMostInSightEnemy ahead. The amount 120 × Time.deltaTime is 2 at
	/// 60 fps, which Slerp clamps to 1, so the turn is effectively instant.
	/// </summary>
	void NormalRotateTowards(Vector3 rotateDirection) {
		if (ShootStickMode && shooting) {
			Vector3 aimPoint = xForm.position + rotateDirection.normalized * distanceToMostInSightEnemy;
			
			Vector3 weaponPoint = xForm.TransformPoint(shootingPointOffset);
			weaponPoint.y = 0;
			rotateDirection = (aimPoint - weaponPoint);
		}
		SlerpRotateTowardsWithAmount(rotateDirection, Time.deltaTime * rotateSpeed * 15);
	}
	
	/// <summary>
	/// Zero directions are ignored since LookRotation cannot use them. Remote copies turn at 16 ×
	/// Time.deltaTime, about 0.27 per frame at 60 fps, to smooth out network updates.
	/// </summary>
	void RotateTowards(Vector3 rotateDirection) {
		if (rotateDirection.x !=0 || rotateDirection.z!=0) {
			if (Utils.IsNetworkGame && isRemote) {
				SlerpRotateTowardsWithAmount(rotateDirection, Time.deltaTime * rotateSpeed*2);
			} else {
				NormalRotateTowards(rotateDirection);
			}
		}
	}
	
	void SlerpRotateTowardsWithAmount(Vector3 aDirection, float aAmount) {
		Quaternion lDirection = Quaternion.LookRotation(aDirection);
		
		xForm.rotation = Quaternion.Slerp(xForm.rotation, lDirection, aAmount);
	}
	
	/// <summary>
	/// Samples the distance to the enemy most in line with the current facing once every five
	/// frames while manual aim is on.
	/// </summary>
	IEnumerator ConstantlyCheckForMostInSightEnemy() {
		while (ShootStickMode) {
			distanceToMostInSightEnemy = AManager.instance.enemyList.GetDistanceToMostInSightEnemy(xForm.position, LookingDirection);
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
		}
	}
	void UpdateCursorOverheat(float percent) {
	}
	
	/// <summary>
	/// Only runs while controllable. Any input moves the controller at crawl or run speed with y
	/// pinned to 0; the branches choose between strafing clips with a separate facing and running
	/// clips that turn toward the movement.
	/// </summary>
	void Update() {
		if (isControllable) {
			if (moveVector.x != 0 || moveVector.z != 0) {
				if (crawling) {
					if (xForm.position.y != 0) {
						xForm.position = new Vector3(xForm.position.x, 0, xForm.position.z);
					}
					characterController.Move(moveVector * crawlSpeed * Time.deltaTime);
					PlayMoveForwardAnimations();
					RotateTowards(moveVector);
				} else {
					if (xForm.position.y != 0) {
						xForm.position = new Vector3(xForm.position.x, 0, xForm.position.z);
					}
					characterController.Move(moveVector * moveSpeed * Time.deltaTime);
					if (ShootStickMode) {
						if (shooting) {
							PlayMoveAnimationsShootingTarget(moveVector, lookingDirection);
						} else {
							PlayMoveForwardAnimations();
							RotateTowards(moveVector);
						}
					} else {
						// A locked target or a remote copy keeps facing apart from movement, so
						// strafe clips are used once a weapon is equipped.
						if (targetLocked || (Utils.IsNetworkGame && isRemote)) {
							if (weaponEquiped) {
								PlayMoveAnimationsShootingTarget(moveVector, lookingDirection);
							} else {
								if (shooting) {
									PlayMoveAnimationsShootingForward();
								} else {
									PlayMoveForwardAnimations();
								}
								RotateTowards(moveVector);
							}
						} else {
							if (shooting) {
								PlayMoveAnimationsShootingForward();
							} else {
								PlayMoveForwardAnimations();
							}
							RotateTowards(moveVector);
						}
					}
				}
			} else {
				PlayIdleAnimations();
			}
		}
	}
	
	/// <summary>
	/// Aims at the lock triangle from the weapon point, flattened to the ground. For the first 2 s
	/// after a new lock the turn is slow, 8 × Time.deltaTime, then RotateTowards takes over. The
	/// normalised result is stored in lookingDirection for animations and lunges.
	/// </summary>
	void LateUpdate() {
		if (targetLocked && isControllable && !crawling) {
			if (!Utils.IsNetworkGame || !isRemote) {
				if (newTargetFound) {
					lookingDirection = targetTriangleTransform.position - xForm.TransformPoint(shootingPointOffset);
				
					lookingDirection.y = 0;
					if (lookingDirection.sqrMagnitude > minTargetDistanceSqr) {
						SlerpRotateTowardsWithAmount(lookingDirection, Time.deltaTime * rotateSpeed);
					}
					lookingDirection.Normalize();
					timerNewTargetRotate -= Time.deltaTime;
					if (timerNewTargetRotate < 0) {
						newTargetFound = false;
					}
				} else {
					lookingDirection = targetTriangleTransform.position - xForm.TransformPoint(shootingPointOffset);
					
					lookingDirection.y = 0;
					if (lookingDirection.sqrMagnitude > minTargetDistanceSqr) {
						RotateTowards(lookingDirection);
					}
					lookingDirection.Normalize();
				}
			}
		}
	}
	
	#endregion

	/// <summary>
	/// Editor-only spheres showing the bat (yellow) and chainsaw (red) hit volumes at their local
	/// offsets.
	/// </summary>
	void OnDrawGizmosSelected() {
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.TransformPoint(baseballOffset), baseballDamageRadius);
		
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.TransformPoint(chainsawOffset), chainsawDamageRadius);
	}
}
