/*
 * Builds the story level, survival arena, story-end and game-over scenes in code, plus the
 * LevelStatus object that Scene_GamePlay creates. LevelStatusObject fills enemy pools through
 * Pool, whose members start inactive and parked at (0, 0, -100), and then tunes each pool's
 * members. Level scenes lay out respawn points, spawn houses and pickups along +z and hand the
 * parent of the points to LevelStart. The end scenes wire text meshes and button colliders into
 * StoryEnd, LevelThankYou and LocalHighScore through small helpers that set each object's starting
 * active state.
 */
using System;
using UnityEngine;

// Scenes of the story levels, survival, the story end and game over, and the LevelStatus object
// that GamePlay holds.
public static partial class Scenes
{
	// LevelStatus with its texts and enemy pools (children inactive until spawned).
	public static GameObject LevelStatusObject()
	{
		// LevelStatus shares its object with a NetworkView, and its texts and pools are children
		// of that object.
		GameObject go = Obj("LevelStatus", typeof(NetworkView), typeof(LevelStatus));
		LevelStatus ls = go.GetComponent<LevelStatus>();
		ls.waveText = StoryText("WaveText", go.transform, false);
		// Only the wave text is shrunk, to 0.01 in x and y, with z left at 1.
		ls.waveText.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
		ls.visitShopText = StoryText("VisitShopText", go.transform, false);
		ls.iconGo = Obj("IconGo", go.transform, typeof(MeshRenderer), typeof(TextMesh)).GetComponent<MeshRenderer>();
		ls.iconGo.GetComponent<TextMesh>().text = "GO!";
		ls.iconGo.gameObject.active = false;
		// Pool sizes are 8 kamikaze, 8 shooting, 4 bomber and 4 flamer enemies on layer 13, and 3
		// bosses on layer 15.
		ls.PoolKamikazeEnemiesParent = Pool("PoolKamikaze", go.transform, 8, typeof(SurvivalKamikaze), 13);
		ls.PoolShootingEnemiesParent = Pool("PoolShooting", go.transform, 8, typeof(ShootingEnemy), 13);
		ls.PoolBomberEnemiesParent = Pool("PoolBomber", go.transform, 4, typeof(ShootingEnemy), 13);
		ls.PoolFlamerEnemiesParent = Pool("PoolFlamer", go.transform, 4, typeof(ShootingEnemy), 13);
		// The bomber and flamer pools reuse ShootingEnemy and are told apart only by enemyType.
		// Passing true includes inactive objects, which is needed because Pool has already
		// deactivated every child.
		foreach (ShootingEnemy e in ls.PoolBomberEnemiesParent.gameObject.GetComponentsInChildren(typeof(ShootingEnemy), true))
			e.enemyType = SpawnEnemyType.EnemyBomber;
		foreach (ShootingEnemy e in ls.PoolFlamerEnemiesParent.gameObject.GetComponentsInChildren(typeof(ShootingEnemy), true))
			e.enemyType = SpawnEnemyType.EnemyFlamer;
		ls.PoolBossParent = Pool("PoolBoss", go.transform, 3, typeof(BossJohnGore), 15);
		// Every boss gets the same stats: 300 hit points, 100 score points and 15 damage per shot.
		for (int i = 0; i < ls.PoolBossParent.childCount; i++)
		{
			BossJohnGore boss = ls.PoolBossParent.GetChild(i).GetComponent<BossJohnGore>();
			boss.hitPoints = 300f;
			boss.scorePoints = 100;
			boss.shootDamage = 15f;
		}
		return go;
	}

	static Transform Pool(string name, Transform parent, int count, Type enemy, int layer)
	{
		GameObject pool = Obj(name, parent);
		// Each child gets an AudioSource, a CharacterController, a MeshRenderer and the given
		// enemy component. It is then put on the layer, parked at world (0, 0, -100) and
		// deactivated.
		foreach (GameObject e in Children(pool.transform, name + "Enemy", count, typeof(AudioSource), typeof(CharacterController), typeof(MeshRenderer), enemy))
		{
			e.layer = layer;
			e.transform.position = new Vector3(0f, 0f, -100f);
			e.active = false;
		}
		return pool.transform;
	}

	// Story levels 1..8 (build index n): four respawn points along +z (0 start, 40 checkpoint,
	// 80 level end, 120 the point ahead of the last area) and a spawn house in each of the two areas.
	public static void Scene_Level(int n)
	{
		// RespawnPoint returns the point object, so trigger components go on the point itself, not
		// on its wall.
		Transform points = Obj("RespawnPoints").transform;
		RespawnPoint(points, 0f);
		Add<RespawnPointTrigger>(RespawnPoint(points, 40f));
		Add<LevelEndTrigger>(RespawnPoint(points, 80f));
		RespawnPoint(points, 120f);
		// The spawn houses stand at z 15 and 55, inside the areas that begin at 0 and 40.
		StorySpawnHouse(15f);
		StorySpawnHouse(55f);
		// Pickups along the path: slot B, slot C, a power-up, then slot A's upgrade.
		PickUp(10f, PowerUp.WeaponUpgrade.RocketLauncher);
		PickUp(20f, PowerUp.WeaponUpgrade.FlameThrower);
		// The None pickup gets powerUpType Bonus500, which is why PickUp returns the PowerUp.
		PickUp(30f, PowerUp.WeaponUpgrade.None).powerUpType = PlayerUI.PowerUpType.Bonus500;
		PickUp(50f, PowerUp.WeaponUpgrade.MachineGun);
		// The parent handed to LevelStart holds the four points in z order.
		Add<LevelStart>(Obj("LevelStart")).respawnPointsParent = points;
		if (n == 8)
			Obj("FootballController", typeof(FootballManager));
	}

	static PowerUp PickUp(float z, PowerUp.WeaponUpgrade weaponUpgrade)
	{
		// Named by its z, for example PickUp10, and placed on the centre line at that z.
		GameObject pickUp = Obj("PickUp" + z, typeof(MeshRenderer), typeof(PowerUp));
		pickUp.transform.position = new Vector3(0f, 0f, z);
		PowerUp powerUp = pickUp.GetComponent<PowerUp>();
		powerUp.weaponUpgrade = weaponUpgrade;
		return powerUp;
	}

	// Child 0 is the area's invisible wall (4.5 before the point), its children the enemy spawn points.
	static GameObject RespawnPoint(Transform parent, float z)
	{
		// For z = 40, the wall stands at z 35.5, 40 wide, 4 high and 1 deep, and its three spawn
		// points sit at x -8, 0 and 8 at z 65. World positions are set after parenting, so the
		// wall's scale does not move them.
		GameObject point = Obj("RespawnPoint" + z, parent);
		point.transform.position = new Vector3(0f, 0f, z);
		GameObject wall = Obj("InvisibleWall" + z, point.transform, typeof(BoxCollider));
		wall.transform.position = new Vector3(0f, 0f, z - 4.5f);
		wall.transform.localScale = new Vector3(40f, 4f, 1f);
		foreach (float x in new float[] { -8f, 0f, 8f })
			Obj("EnemySpawnPoint", wall.transform).transform.position = new Vector3(x, 0f, z + 25f);
		// Only the wall starts inactive; the point itself stays active.
		wall.active = false;
		return point;
	}

	static void StorySpawnHouse(float z)
	{
		// Houses go on layer 11 at x = 6. A box centre at y 1.5 with height 3 makes the collider
		// span y 0 to 3, standing on the ground.
		GameObject house = Obj("SpawnHouse" + z, typeof(AudioSource), typeof(BoxCollider), typeof(SpawnHouse));
		house.layer = 11;
		house.transform.position = new Vector3(6f, 0f, z);
		BoxCollider box = house.GetComponent<BoxCollider>();
		box.center = new Vector3(0f, 1.5f, 0f);
		box.size = new Vector3(4f, 3f, 4f);
		SpawnHouse sh = house.GetComponent<SpawnHouse>();
		// The spawn offset of 3 along -z lies beyond the box's half-depth of 2, and spawns face
		// -z.
		sh.spawnPosition = new Vector3(0f, 0f, -3f);
		sh.spawnDirection = Vector3.back;
		sh.childObjectWithMaterial = Obj("HouseMesh" + z, house.transform, typeof(MeshRenderer)).transform;
		sh.deadReplacement = Obj("HouseRuins" + z, house.transform);
		sh.deadReplacement.transform.localPosition = Vector3.zero;
		sh.deadReplacement.active = false;
	}

	// Survival arena: LevelStatus takes the children as the enemy spawn points, 25 around the centre.
	public static void Scene_Desert_Survival()
	{
		// The angle a steps by 45°, so i = 0 gives (0, 0, 25) and i = 2 gives (25, 0, 0).
		Transform points = Obj("EnemySpawnPoints").transform;
		for (int i = 0; i < 8; i++)
		{
			float a = i * Mathf.PI / 4f;
			Obj("EnemySpawnPoint" + i, points).transform.position = new Vector3(25f * Mathf.Sin(a), 0f, 25f * Mathf.Cos(a));
		}
		Add<LevelStart>(Obj("LevelStart")).respawnPointsParent = points;
	}

	public static void Scene_StoryEnd()
	{
		MainCamera();
		// Only the Minigore Mercy page and the next button start active; every other text and
		// background starts hidden at the scene root.
		GameObject go = Obj("StoryEnd", typeof(NetworkView), typeof(AudioSource), typeof(StoryEnd));
		StoryEnd se = go.GetComponent<StoryEnd>();
		se.addNewScore = true;
		se.nextButton = StoryButton("NextButton", new Vector3(0f, -2f, 10f), true);
		se.MinigoreMercyGroup = Page("MinigoreMercyGroup", "Minigore Mercy", true);
		se.MinigoreGuerrillaGroup = Page("MinigoreGuerrillaGroup", "Minigore Guerrilla", false);
		se.StoryGroup = Page("StoryGroup", "Story", false);
		se.BobBackground = StoryHidden("BobBackground");
		se.MinigoreGuerrillaBackground = StoryHidden("MinigoreGuerrillaBackground");
		se.johnGoreCharacterUnlockedText = Caption("JohnGoreUnlockedText", null, "John Gore unlocked!", false);
		se.textMeshWaitingForServer = StoryText("WaitingForServerText", null, false);
		se.mercenaryArcadeMode = StoryText("ModeText", null, false);
		se.easyText = Caption("EasyText", null, "Easy", false);
		se.easyLeaderBoard = StoryText("EasyLeaderBoard", null, false);
		se.hardText = Caption("HardText", null, "Hard", false);
		se.hardLeaderBoard = StoryText("HardLeaderBoard", null, false);
		se.newHighScoreText = Caption("NewHighScoreText", null, "New High Score!", false);
	}

	public static void Scene_GameOver()
	{
		MainCamera();
		LevelThankYou ty = Add<LevelThankYou>(Obj("GameOver"));
		// The Yes and No buttons stand at x = ±2, 2 below and 10 ahead. Their captions are
		// children, so they follow the buttons; of the other texts, only the game-over text starts
		// active.
		ty.yesButton = StoryButton("YesButton", new Vector3(-2f, -2f, 10f), false);
		ty.noButton = StoryButton("NoButton", new Vector3(2f, -2f, 10f), false);
		Caption("YesText", ty.yesButton.transform, "Yes", false);
		Caption("NoText", ty.noButton.transform, "No", false);
		ty.gameOverText = Caption("GameOverText", null, "Game Over", true);
		ty.continueText = Caption("ContinueText", null, "Continue?", false);
		ty.LeaderBoardGroup = Obj("LeaderBoardGroup");
		Transform group = ty.LeaderBoardGroup.transform;
		// LocalHighScore is given this LevelThankYou, and all its texts hang under
		// LeaderBoardGroup.
		LocalHighScore hs = Add<LocalHighScore>(Obj("LocalHighScore"));
		hs.addNewScore = true;
		hs.levelGameOverController = ty;
		hs.mercenaryArcadeMode = StoryText("ModeText", group, false);
		hs.easyText = Caption("EasyText", group, "Easy", false);
		hs.easyLeaderBoard = StoryText("EasyLeaderBoard", group, false);
		hs.hardText = Caption("HardText", group, "Hard", false);
		hs.hardLeaderBoard = StoryText("HardLeaderBoard", group, false);
		hs.newHighScoreText = Caption("NewHighScoreText", group, "New High Score!", false);
	}

	// Texts the art carries (captions, page titles), so that the Player shows them.
	static GameObject Caption(string name, Transform parent, string text, bool active)
	{
		// Returns the GameObject because the fields it fills take a GameObject.
		TextMesh t = StoryText(name, parent, active);
		t.text = text;
		return t.gameObject;
	}

	static GameObject Page(string name, string title, bool active)
	{
		GameObject page = Obj(name);
		Caption(name + "Title", page.transform, title, true);
		// The title is created active, but SetActiveRecursively then gives it the page's state, so
		// a hidden page hides its title too.
		page.SetActiveRecursively(active);
		return page;
	}

	static TextMesh StoryText(string name, Transform parent, bool active)
	{
		GameObject go = Obj(name, parent, typeof(MeshRenderer), typeof(TextMesh));
		// Only this object's own active flag is set.
		go.active = active;
		return go.GetComponent<TextMesh>();
	}

	static GameObject StoryHidden(string name)
	{
		GameObject go = Obj(name);
		go.active = false;
		return go;
	}

	static Collider StoryButton(string name, Vector3 position, bool active)
	{
		GameObject go = Obj(name, typeof(BoxCollider));
		go.transform.position = position;
		go.active = active;
		// The legacy collider property returns the BoxCollider added above.
		return go.collider;
	}
}
