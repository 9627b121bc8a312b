using UnityEngine;
using System.Collections;

/// <summary>
/// A pooled enemy. LevelStatus places it, activates it and calls Activate(index) with its pool
/// slot; it goes back to the pool (inactive) through NetworkDeactivate. Subclasses move, attack
/// and take hit points off in their own ApplyDamage; the base only records the aggressor.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class BaseEnemy : BaseDestructable
{
	public enum EnemyState {Idle, Attacking, GoingAround, Dead};
	
	public float hitPoints = 30.0f;
	public int scorePoints = 10;
	public float attackSpeed = 3.0f;
	public float maxAttackSpeed = 6.0f;
	public float attackRotateSpeed = 5.0f;
	public float attackShootDistance = 10.0f;
	public AudioClip soundHit;
	public bool checkBlocking = true;
	
	protected float chanceToDropPowerUp = 0.1f;
	protected float initialHitPoints;
	protected bool dead = false;
	protected bool fireDamage = false;
	protected bool survivalMode = false;
	protected bool goingAroundObstacles = false;
	protected bool foundObstacle = false;
	protected Collider lastColliderHit;
	protected Transform currentWaypoint;
	protected Transform goAroundWaypoint;
	protected Transform currentTarget;
	protected Transform xForm;
	protected CharacterController characterController;
	protected Quaternion targetRotation = Quaternion.identity;
	protected Vector3 targetDir;
	protected Vector3 direction;
	protected int enemyIndex;
	protected AttackerInfo lastAggressor;
	protected PersonalRNG pRNG = new PersonalRNG();
	protected EnemyState currentState = EnemyState.Idle;
	
	public EnemyState CurrentState
	{
		get { return currentState; }
		set { currentState = value; }
	}
	
	public Transform CurrentTarget
	{
		get { return currentTarget; }
		set { currentTarget = value; }
	}
	
	public PersonalRNG PersonalRandomNumber
	{
		get { return pRNG; }
	}
	
	protected void Awake()
	{
		Initialize();
		xForm = transform;
		characterController = (CharacterController)GetComponent(typeof(CharacterController));
		initialHitPoints = hitPoints;
		survivalMode = AManager.instance.SurvivalMode;
	}
	
	public virtual void Activate(int index)
	{
		// Pool members start inactive, so Awake may not have run yet.
		if (!xForm)
			Awake();
		
		enemyIndex = index;
		dead = false;
		fireDamage = false;
		goingAroundObstacles = false;
		foundObstacle = false;
		hitPoints = initialHitPoints;
		currentTarget = AManager.instance.playerList.GetClosest(xForm.position, true);
		currentState = EnemyState.Attacking;
		SetActive();
		AManager.instance.enemyList.Add(attackerInfo);
	}
	
	/// <summary>
	/// Looks for an obstacle just ahead (anything but a player), which Move then walks around.
	/// </summary>
	protected override void CheckIfItsCloseToPlayer()
	{
		RaycastHit hit;
		if (checkBlocking && !dead && Physics.Raycast(new Ray(xForm.position, xForm.forward), out hit, 2.0f)
			&& hit.collider != collider && hit.collider.gameObject.layer != 12)
		{
			lastColliderHit = hit.collider;
			foundObstacle = true;
		}
	}
	
	public virtual IEnumerator ApplyDamage(AttackerInfo ai)
	{
		lastAggressor = ai;
		yield return null;
	}
	
	public void ApplyFireDamage(AttackerInfo ai)
	{
		fireDamage = true;
		StartCoroutine(ApplyDamage(ai));
	}
	
	protected override void Die()
	{
		StartCoroutine(DieCR());
	}
	
	protected virtual IEnumerator DieCR()
	{
		dead = true;
		NetworkDeactivate(false);
		yield return null;
	}
	
	/// <summary>
	/// Back to the pool: out of the players' target list and inactive. A respawned (auto-killed)
	/// enemy is left idle instead of dead.
	/// </summary>
	public void NetworkDeactivate(bool respawn)
	{
		currentState = respawn ? EnemyState.Idle : EnemyState.Dead;
		AManager.instance.enemyList.Remove(xForm);
		StopAllCoroutines();
		gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// The random value travels with the RPC so both devices bounce the power-up the same way.
	/// </summary>
	protected void DropPowerUp(AManager.PoolObjectType powerUpType)
	{
		Vector3 bounceDirection = -xForm.forward;
		if (Utils.IsNetworkGame)
		{
			if (Network.isServer)
				levelStatus.networkView.RPC("DropPowerUpAtPosition", RPCMode.All, (int)powerUpType, xForm.position, bounceDirection, pRNG.value);
		}
		else
		{
			levelStatus.DropPowerUpAtPosition((int)powerUpType, xForm.position, bounceDirection, pRNG.value);
		}
	}
	
	protected IEnumerator SwitchColorDamage()
	{
		if (renderer)
		{
			renderer.material.color = Color.red;
			yield return new WaitForSeconds(0.1f);
			renderer.material.color = Color.white;
		}
	}
	
	/// <summary>
	/// A point beside the obstacle, on a random side; the target itself when nothing blocks.
	/// </summary>
	protected void SelectGoAroundWaypoint()
	{
		currentWaypoint = currentTarget;
		if (lastColliderHit == null)
			return;
		
		if (!goAroundWaypoint)
			goAroundWaypoint = new GameObject("GoAroundWaypoint").transform;
		
		Bounds obstacle = lastColliderHit.bounds;
		float side = (pRNG.value < 0.5f) ? -1.0f : 1.0f;
		Vector3 waypoint = obstacle.center + xForm.right * side * (obstacle.extents.magnitude + 1.0f);
		waypoint.y = xForm.position.y;
		goAroundWaypoint.position = waypoint;
		currentWaypoint = goAroundWaypoint;
	}
	
	/// <summary>
	/// Walks to currentWaypoint, for two seconds at most.
	/// </summary>
	protected IEnumerator GoAround()
	{
		goingAroundObstacles = true;
		currentState = EnemyState.GoingAround;
		float endTime = Time.time + 2.0f;
		
		while (!dead && Time.time < endTime)
		{
			Vector3 toWaypoint = currentWaypoint.position - xForm.position;
			toWaypoint.y = 0.0f;
			if (toWaypoint.sqrMagnitude < 1.0f)
				break;
			
			targetRotation = Quaternion.LookRotation(toWaypoint);
			xForm.rotation = Quaternion.Slerp(xForm.rotation, targetRotation, Time.deltaTime * attackRotateSpeed);
			characterController.SimpleMove(toWaypoint.normalized * attackSpeed);
			yield return null;
		}
		
		goingAroundObstacles = false;
		currentState = EnemyState.Attacking;
	}
	
	/// <summary>
	/// The server hands the client this enemy's seed, target and speed, so both copies move alike.
	/// </summary>
	protected void StartLerpingOnNetwork()
	{
		if (Utils.IsNetworkGame && Network.isServer)
		{
			levelStatus.networkView.RPC("SynchronizeEnemyPosRPC", RPCMode.Others, NetworkID, xForm.position, pRNG.seed);
			for (int i = 0; i < AManager.instance.playerList.Count; i++)
			{
				if (AManager.instance.playerList[i] == currentTarget)
					levelStatus.networkView.RPC("CS_SynchronizeEnemyCurrentTarget", RPCMode.Others, NetworkID, i);
			}
			levelStatus.networkView.RPC("C_SyncEnemyAttackSpeed", RPCMode.Others, NetworkID, attackSpeed);
		}
	}
}
