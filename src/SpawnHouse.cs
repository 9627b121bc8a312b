/*
 * Spawns enemies of one type at a local offset, facing spawnDirection, whenever the nearest player
 * is within spawnRange. It keeps at most spawnedEnemiesNumberMax of them alive at once and, when
 * it has a deadReplacement, stops after spawnedEnemiesMaxTotal spawn attempts. Start either
 * activates it or switches the object off when the nearest player is beyond activateDistance.
 * Activate runs a loop that calls Spawn every half second or more. Damage lowers hitPoints; at
 * zero or below, Die scores the kill, shows the explosion and swaps in the dead replacement.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class SpawnHouse : BaseDestructable
{
	
	// materials
	public Material normalMaterial;
	public Material hurtMaterial;
	
	public Vector3 spawnPosition;
	public Vector3 spawnDirection = Vector3.forward;

	public SpawnEnemyType spawnEnemyType;
	private Transform player;
	
	public int spawnedEnemiesNumberMax = 2;
	
	private Transform[] spawnedEnemies;
	public float spawnRange = 20.0f;
		
	private int i;
	
	public float spawnRate = 4.0f;
	
	/// <summary>
	/// Starting well in the past lets the first spawn happen as soon as a player is in range.
	/// </summary>
	private float lastSpawnedTime = -10.0f;
	public float activateDistance = 40.0f;

	public float hitPoints = 100.0f;
	public Transform childObjectWithMaterial;
	public GameObject deadReplacement;

	public AudioClip soundHit;
	public AudioClip soundPop;
	public AudioClip soundExplode;
	
	public int scorePoints = 25;
	
	private Transform xForm;
	protected AttackerInfo lastAggressor;
	private int spawnedEnemiesNumber = 0;
	private bool limitSpawnedEnemies = false;
	private int spawnedEnemiesMaxTotal = 5;
	
	protected PersonalRNG pRNG = new PersonalRNG();
	
	void Awake()
	{
		Initialize();
		
		if(deadReplacement)
			AManager.instance.AddDamageReceiver();				
	}
	
	protected override void CheckIfItsCloseToPlayer()
	{
		if (deadReplacement)
		{
			Vector3 housePosition = transform.position;
			// The house is considered only while player one, or player two in split screen, is
			// within 20 units.
			if (((AManager.instance != null) && (((housePosition - levelStatus.CachedMainController.PlayerOneTransform.position).sqrMagnitude) < 20.0f * 20.0f))
				|| (AManager.instance.SplitScreen && ((housePosition - levelStatus.CachedMainController.PlayerTwoTransform.position).sqrMagnitude < 20.0f * 20.0f)))
			{
				Vector3 viewportPoint = levelStatus.CachedMainController.mainCamera.WorldToViewportPoint(housePosition);
				
				// It is listed as an enemy only while its point lies inside the viewport, above
				// the bottom tenth of the screen.
				if ((viewportPoint.x <= 1.0f) && (viewportPoint.x >= 0.0f) && (viewportPoint.y <= 1.0f) && (viewportPoint.y >= 0.1f))
					AManager.instance.enemyList.Add(this.attackerInfo);
			}
			else
			{
				AManager.instance.enemyList.Remove(transform);
			}
		}
	}
	
	/**
	 * Checks the closest player position every second in COOP.
	 */
	IEnumerator CheckClosestPlayersDistance()
	{
		while(true) 
		{
			player = AManager.instance.playerList.GetClosest(xForm.position, true);
			yield return new WaitForSeconds(1);
		}
	}
	
	void Start()
	{	
		if (deadReplacement)
			limitSpawnedEnemies = true;
		else
		 	limitSpawnedEnemies = false;
		
		// Hard difficulty halves the spawn interval and doubles both the alive limit and the total
		// limit, e.g. 4 s, 2 and 5 become 2 s, 4 and 10.
		if (AManager.HardDifficulty)
		{
			spawnRate = spawnRate / 2;
			spawnedEnemiesNumberMax *= 2;
			spawnedEnemiesMaxTotal *= 2;
		}
		
		xForm = transform;
		player = AManager.instance.playerList.GetClosest(xForm.position, true);
			
		// One slot per enemy allowed alive at once; Spawn reuses a slot once its enemy is gone or
		// inactive.
		spawnedEnemies = new Transform[spawnedEnemiesNumberMax];
		
		if ((player.position - xForm.position).sqrMagnitude < (activateDistance * activateDistance))
		{
			Activate();
		}
		else
		{
			gameObject.active = false;
		}
		
		levelStatus.AddKeyEnemy(gameObject);
	}

	public override void Activate()
	{
		SetActive();
		StartCoroutine(EnemyStateLoop());
		
		if(AManager.instance.COOP)
		{
			// Stopping by name before starting keeps a single closest-player check running.
			StopCoroutine("CheckClosestPlayersDistance");
			StartCoroutine("CheckClosestPlayersDistance");
		}
	}
	
	IEnumerator EnemyStateLoop()
	{
		if (limitSpawnedEnemies)
		{
			// Each Spawn call waits at least 0.5 s, so this polls about twice a second until the
			// total is reached.
			while(spawnedEnemiesNumber < spawnedEnemiesMaxTotal)
			{
				yield return StartCoroutine(Spawn());
			}
		}
		else
		{
			while(true)
			{
				yield return StartCoroutine(Spawn());
			}
		}
	}	
		
	IEnumerator Spawn()
	{
		yield return new WaitForSeconds(0.5f);
		
		if ((xForm.position - player.position).sqrMagnitude < spawnRange * spawnRange)
		{
			// The threshold gets a new random offset on every check: with spawnRate 4 and a last
			// spawn at 10 s, a spawn needs Time.time above a value between 13 and 19.
			if ((Time.time > spawnRate + lastSpawnedTime + pRNG.Range(-1.0f, 5.0f)))
			{
				for (i = 0; i < spawnedEnemiesNumberMax; i++)
				{
					// A slot is free once its enemy has been destroyed or gone back to its pool,
					// so at most spawnedEnemiesNumberMax spawned enemies are alive at once.
					if(spawnedEnemies[i] == null || !spawnedEnemies[i].gameObject.active)
					{
						// The counter is raised before the spawn call, so an attempt that returns
						// no enemy still counts toward the total.
						spawnedEnemiesNumber++;
						spawnedEnemies[i] = levelStatus.SpawnEnemyAtPosition(xForm.TransformPoint(spawnPosition), spawnEnemyType);
						
						if (spawnedEnemies[i])
						{
							spawnedEnemies[i].rotation = Quaternion.LookRotation(spawnDirection);
							Utils.PlaySoundClip(audio, soundPop);
							AManager.instance.ExtraSpawnedDamageReceivers++;
							lastSpawnedTime = Time.time;
						}
						break;
					}
				}
			}
		}
	}

	private void ApplyFireDamage(AttackerInfo ai)
	{
		ApplyDamage(ai);
	}
	
	private void ApplyDamage(AttackerInfo ai)
	{
		lastAggressor = ai;
		float damage = ai.Damage;
		
		// Hits after death are ignored, though lastAggressor is still updated above.
		if (hitPoints <= 0)
		{
			return;
		}
		
		hitPoints -= damage;
			
		// On a network game the kill goes through KillOnNetwork instead of calling Die directly.
		if (hitPoints <= 0)
		{
			if(Utils.IsNetworkGame)
				KillOnNetwork();
			else
				Die();
		}
		else
		{			
			if (soundHit)
			{
				Utils.PlaySoundClip(audio, soundHit);
			}
			
			if(childObjectWithMaterial)
				StartCoroutine(SwitchColorDamage());
		}
	}

	IEnumerator SwitchColorDamage()
	{
		if(childObjectWithMaterial)
		{
			childObjectWithMaterial.renderer.material = hurtMaterial;
		
			yield return new WaitForSeconds(0.1f);
		
			childObjectWithMaterial.renderer.material = normalMaterial;
		}
	}

	protected override void Die()
	{
		RemoveFromDestructablesList();
		
		if (soundExplode)
		{
			Utils.PlayClipAtPoint(soundExplode, xForm.position);
		}
		
		if (Camera.main)
		{
			Camera.main.SendMessage("ShakeCamera", 2.0f, SendMessageOptions.DontRequireReceiver);
		}
		
		AManager.instance.ScoreAdd(scorePoints, xForm.position, true, lastAggressor);
		
		levelStatus.RemoveKeyEnemy(gameObject);
		AManager.instance.enemyList.Remove(xForm);
		// Only a house with a dead replacement was counted as a damage receiver in Awake.
		if(deadReplacement)
			levelStatus.AddKilledDamageReceiver();
		
		// explosion effect
		Transform explosionEffect = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionSmoke);
		// The explosion comes from a pool and is placed and activated by message, so an empty pool
		// just skips it.
		if (explosionEffect)
		{
			explosionEffect.position = xForm.position;
			explosionEffect.rotation = Quaternion.identity;
			explosionEffect.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
		}
		
		if(deadReplacement)
		{
			deadReplacement.gameObject.active = true;
		}
		
		if(childObjectWithMaterial)
			GameObject.Destroy(childObjectWithMaterial.gameObject);
		
		// When pRNG.value is below 0.2, a random laugh is played.
		if(pRNG.value < 0.2f)
		{
			VoiceManager.instance.PlayRandomLaugh();
		}
		// This removes only this component; the GameObject and the activated dead replacement
		// remain.
		Destroy(this);

	}
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		// Red shows the spawn range around the spawn point; the small green sphere marks the spawn
		// point itself.
		Gizmos.DrawWireSphere(transform.TransformPoint(spawnPosition), spawnRange);

		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(transform.TransformPoint(spawnPosition), 0.2f);
	}
}
