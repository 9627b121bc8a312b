using UnityEngine;
using System.Collections;

/// <summary>
/// The boss: a tough shooting enemy from the boss pool. On the football field it kicks the head of
/// the player it has beaten.
/// </summary>
public class BossJohnGore : ShootingEnemy
{
	public override void Activate(int indexEnemyLevel)
	{
		enemyType = SpawnEnemyType.EnemyBoss;
		base.Activate(indexEnemyLevel);
		VoiceManager.instance.PlayRandomBossTaunt();
	}
	
	public void StartKickingPlayerHead()
	{
		StopCoroutine("Attack");
		CurrentState = EnemyState.Idle;
		if (animation)
			animation.Play("kick");
	}
}
