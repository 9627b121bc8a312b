/*
 * An enemy driven by one Attack coroutine, which Activate restarts. Each frame it turns toward
 * currentTarget on the ground plane and walks forward until within attackShootDistance, detouring
 * around obstacles. Once in range, it sends ApplyDamage to the target every shootRateSeconds.
 * Incoming damage lowers hitPoints until a network kill or DieCR takes over, which stops the loop
 * and returns the enemy through NetworkDeactivate.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Enemy that closes in to attackShootDistance of its target and shoots it every shootRateSeconds.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class ShootingEnemy : BaseEnemy
{
	public float shootRateSeconds = 2.0f;
	public float shootDamage = 10.0f;
	public AudioClip soundShoot;
	public AudioClip soundExplode;
	
	// Bombers and flamers are shooting enemies of their own pools.
	public SpawnEnemyType enemyType = SpawnEnemyType.EnemyShooting;
	
	public override void Activate(int indexEnemyLevel)
	{
		base.Activate(indexEnemyLevel);
		
		// Stopping first keeps a reactivated enemy from running two Attack loops. Stopping by name
		// works because Attack is also started by name.
		StopCoroutine("Attack");
		StartCoroutine("Attack");
		StartLerpingOnNetwork();
	}
	
	protected IEnumerator Attack()
	{
		// The first shot comes only after a full shootRateSeconds has passed.
		float lastShotTime = Time.time;
		
		while (!dead)
		{
			targetDir = currentTarget.position - xForm.position;
			targetDir.y = 0.0f;
			targetRotation = Quaternion.LookRotation(targetDir);
			xForm.rotation = Quaternion.Slerp(xForm.rotation, targetRotation, Time.deltaTime * attackRotateSpeed);
			
			// Squared lengths avoid a square root: with attackShootDistance 4, the enemy walks
			// while targetDir.sqrMagnitude exceeds 16.
			if (targetDir.sqrMagnitude > attackShootDistance * attackShootDistance)
			{
				direction = xForm.TransformDirection(Vector3.forward * attackSpeed);
				characterController.SimpleMove(direction);
				
				if (foundObstacle && !goingAroundObstacles)
				{
					// Cleared so that one obstacle starts one detour. The yield waits for GoAround
					// to end, so the enemy fires no shots meanwhile.
					foundObstacle = false;
					SelectGoAroundWaypoint();
					if (AManager.instance.playerList.NoneOfThePlayersTransformsAreEqualTo(currentWaypoint))
						yield return StartCoroutine("GoAround");
				}
			}
			else if (Time.time > lastShotTime + shootRateSeconds)
			{
				lastShotTime = Time.time;
				Utils.PlaySoundClip(audio, soundShoot);
				attackerInfo.Damage = shootDamage;
				currentTarget.SendMessage("ApplyDamage", attackerInfo, SendMessageOptions.DontRequireReceiver);
			}
			
			yield return null;
		}
	}
	
	public override IEnumerator ApplyDamage(AttackerInfo ai)
	{
		StartCoroutine(base.ApplyDamage(ai));
		
		// A hit on an enemy that is already dead runs only the base handling, so death is not
		// reached twice.
		if (!dead)
		{
			hitPoints -= ai.Damage;
			
			if (hitPoints <= 0)
			{
				if (Utils.IsNetworkGame)
					KillOnNetwork();
				else
					Die();
			}
			else
			{
				// A fire hit skips the hit sound once, and the flag is then reset.
				if (!fireDamage)
					AManager.instance.PlayClipAtPointNotLooping(soundHit, xForm.position);
				fireDamage = false;
				StartCoroutine(SwitchColorDamage());
			}
		}
		yield return null;
	}
	
	protected override IEnumerator DieCR()
	{
		dead = true;
		StopCoroutine("Attack");
		Utils.PlayClipAtPoint(soundExplode, xForm.position);
		
		Transform explosionEffect = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionSmoke);
		if (explosionEffect)
		{
			explosionEffect.position = xForm.position;
			explosionEffect.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
		}
		
		AManager.instance.ScoreAdd(scorePoints, xForm.position, false, lastAggressor);
		if (pRNG.value < 0.2f)
		{
			if (enemyType == SpawnEnemyType.EnemyShooting)
				VoiceManager.instance.PlayRandomEnemyDied();
			else if (enemyType == SpawnEnemyType.EnemyBomber)
				VoiceManager.instance.PlayRandomBomberDied();
			else if (enemyType == SpawnEnemyType.EnemyFlamer)
				VoiceManager.instance.PlayRandomPyroDied();
		}
		// Power-ups drop only in survival mode.
		if (pRNG.value < chanceToDropPowerUp && AManager.instance.SurvivalMode)
			DropPowerUp(AManager.PoolObjectType.PowerUpBoost);
		AManager.TotalKilledEnemies++;
		
		NetworkDeactivate(false);
		levelStatus.EnemyDied(enemyIndex, enemyType);
		yield return null;
	}
	
	// Sent by LevelStatus when the level is won: gone without score.
	protected void AutoKill()
	{
		// Unlike DieCR, this gives no score, sound, explosion or EnemyDied call.
		dead = true;
		NetworkDeactivate(true);
	}
}
