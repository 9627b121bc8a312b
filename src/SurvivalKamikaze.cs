/*
 * Drives a suicide enemy that runs at its current target and explodes on contact. Activate sets
 * its speed from difficulty and starts Move and, offline, Attack: Attack refreshes rotation and
 * direction every fourth frame, while online Move does it every frame itself. Move walks the
 * character controller, steers around obstacles and triggers death within kamikazeRadius. DieCR
 * deals distance-scaled damage to everything in kamikazeExplosionRadius and gives score or
 * power-ups only if no collider on layer 12 was hit. AutoKill explodes without damage or reward.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class SurvivalKamikaze : BaseEnemy
{
	// kamikaze action
	public AudioClip soundAttack;
	public AudioClip soundExplode;
	
	public float kamikazeRadius = 1.4f;

	private Transform explosionEffect;
	
	public float kamikazeExplosionRadius = 3.1f;
	public float kamikazeExplosionPower = 10.0f;
	public float kamikazeExplosionDamage = 100f;

	private float chanceToDropMoney = 0.3f;
	
	public override void Activate(int indexEnemyLevel)
	{
		base.Activate(indexEnemyLevel);
		
		chanceToDropPowerUp = 0.1f;
		
		// will attack
		attackSpeed += AManager.difficultyLevel;
		// Speed is raised by the difficulty and then kept within 60–100% of maxAttackSpeed: with
		// max 10, a speed of 4 plus difficulty 1 gives 5, which becomes 6.
		attackSpeed = Mathf.Clamp(attackSpeed, maxAttackSpeed * 0.6f, maxAttackSpeed);
	
		Utils.PlaySoundClip(audio, soundAttack);
		
		StopCoroutine("Move");
		StartCoroutine("Move");	
		StartLerpingOnNetwork();
		
		if(!Utils.IsNetworkGame)
		{
			StopCoroutine("Attack");
			StartCoroutine("Attack");
		}
	}
	
	IEnumerator Attack()
	{
		// The dead flag set in DieCR or AutoKill ends this loop; the four yields make each refresh
		// four frames apart.
		while(!dead)
		{
			if (!goingAroundObstacles)
			{
				targetRotation = Quaternion.LookRotation(targetDir);
				
				direction = xForm.TransformDirection(Vector3.forward * attackSpeed);	
			}
			
			yield return null;
			yield return null;
			yield return null;
			yield return null;
		}
	}
		
	IEnumerator Move()
	{
		while(!dead)
		{
			// The target direction is flattened to the ground plane, so height differences don't
			// affect steering or the contact distance.
			targetDir = currentTarget.position - xForm.position;
			targetDir.y = 0.0f;
			
			if(gameObject.active)
			{
					
				// Contact uses squared lengths: with kamikazeRadius 1.4, death happens once the
				// target is closer than 1.4 units horizontally.
				if (targetDir.sqrMagnitude < kamikazeRadius * kamikazeRadius)
				{
					if(Utils.IsNetworkGame)
						KillOnNetwork();	
					else
						Die();
					
					break;
				}
				
				if(Utils.IsNetworkGame)
				{
					targetRotation = Quaternion.LookRotation(targetDir);
				
					direction = xForm.TransformDirection(Vector3.forward * attackSpeed);
				}
				
				xForm.rotation = Quaternion.Slerp(xForm.rotation, targetRotation, Time.deltaTime * attackRotateSpeed);
				characterController.SimpleMove(direction);
				
				// The enemy counts as blocked when its speed drops below about 0.71 of
				// attackSpeed, e.g. under 4.24 at speed 6, and a collision has flagged an
				// obstacle.
				if((characterController.velocity.sqrMagnitude < (attackSpeed * attackSpeed * 0.5f)) && checkBlocking 
					&& (lastColliderHit != null) && foundObstacle && !goingAroundObstacles)
				{
					foundObstacle = false;
					SelectGoAroundWaypoint();
					
					// The go-around route is only followed when the chosen waypoint isn't one of
					// the players.
					if (AManager.instance.playerList.NoneOfThePlayersTransformsAreEqualTo(currentWaypoint))
						yield return StartCoroutine("GoAround");
				}
			}
			
			yield return null;
		}
	}
	
	public override IEnumerator ApplyDamage(AttackerInfo ai)
	{
		StartCoroutine(base.ApplyDamage(ai));
		
		// get the damage amount
		float damage = ai.Damage;
		
		hitPoints -= damage;

		// The dead check keeps a second hit during the death sequence from starting Die again.
		if ((dead == false) && (hitPoints <= 0))
		{
			if(Utils.IsNetworkGame)
				KillOnNetwork();	
			else
				Die();
		}
		else
		{
		    // inform the player somehow that the hit was successfull
		    if (!fireDamage)
		    {
		        AManager.instance.PlayClipAtPointNotLooping(soundHit, xForm.position);
		    }

		    // The flag is cleared after each hit, so only the fire hit itself skips the hit sound.
		    fireDamage = false;

		    StartCoroutine(SwitchColorDamage());
		}
		
		yield return null;
	}
	
	protected override IEnumerator DieCR()
	{
		// Setting dead first ends the Move and Attack loops even if a StopCoroutine call misses
		// them.
		dead = true;
		
		StopCoroutine("Move");
		
		if(!Utils.IsNetworkGame)
			StopCoroutine("Attack");
		
		// The position is captured before the wait so the blast centres where the enemy exploded.
		Vector3 transformPosition = xForm.position;
		Utils.PlayClipAtPoint(soundExplode, transformPosition);
		
		//explosion effect
		explosionEffect = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionKamikaze);
		if (explosionEffect)
		{
			explosionEffect.position = xForm.position;
			explosionEffect.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
		}
		
		// wait so that collider broke before scoreadd etc.
		yield return new WaitForSeconds(0.05f);
		
		// explosion damage
		Collider[] colliders =  Physics.OverlapSphere (transformPosition, kamikazeExplosionRadius);

		bool playerDeservesPoints = true;
			
		foreach(Collider hit in colliders)
		{	
			// calculate damage based on how close we hit the enemy
    		Vector3 closestPoint = hit.ClosestPointOnBounds(transformPosition);
            float distance = Vector3.Distance(closestPoint, transformPosition);

            // Damage falls linearly with distance to the collider's bounds: at radius 3.1 and
            // damage 100, a collider 1.55 units away takes 50 and one 3.1 or more away takes 0.
            float hitpointsExplode =  1.0f - Mathf.Clamp01(distance / kamikazeExplosionRadius);
			hitpointsExplode *= kamikazeExplosionDamage;

			// The same attackerInfo object is reused for every collider, with Damage overwritten
			// before each message.
			attackerInfo.Damage = hitpointsExplode;
			hit.SendMessage("ApplyDamage", attackerInfo, SendMessageOptions.DontRequireReceiver);

			// we dont want player damage affect score
			if (hit.gameObject.layer == 12)
			{
				// A single layer-12 collider in range cancels all score and drops for this
				// explosion.
				playerDeservesPoints = false;
			}
		}
		
		if (playerDeservesPoints)
		{
			if(pRNG.value < 0.2f)
			{
				VoiceManager.instance.PlayRandomLaugh();
			}
			
			// Survival and arcade always pay; otherwise score is paid only when a pRNG.value roll
			// falls below chanceToDropMoney.
			if (survivalMode || AManager.ArcadeMode)
			{
				AManager.instance.ScoreAdd(scorePoints, xForm.position, false, lastAggressor);
			}
			else 
			{
				if (pRNG.value < chanceToDropMoney)
					AManager.instance.ScoreAdd(scorePoints, xForm.position, false, lastAggressor);
			}
			
			// The power-up roll uses the chance set in Activate and applies only in survival mode.
			if (pRNG.value < chanceToDropPowerUp && AManager.instance.SurvivalMode)
			{
				DropPowerUp(AManager.PoolObjectType.PowerUpBoost);
			}
			
			AManager.TotalKilledEnemies++;
		}
		
		// mark enemy as dead if it blew up, not the case for respawn
		NetworkDeactivate(false);
		// The death is reported to the level status only on this path; AutoKill doesn't report it.
		levelStatus.EnemyDied(enemyIndex, SpawnEnemyType.EnemyDemolition);
	}
	
	void AutoKill()
	{
		dead = true;
		Utils.PlayClipAtPoint(soundExplode, xForm.position);
		
		//explosion effect
		explosionEffect = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionKamikaze);
		if (explosionEffect)
		{
			explosionEffect.position = xForm.position;
			explosionEffect.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
		}
		
		// Unlike DieCR, this path deals no blast damage, gives no reward and passes true to
		// NetworkDeactivate.
		NetworkDeactivate(true);
	}
}
