/*
 * Enemy kinds; ShootingEnemy's choice picks its death voice line.
 */
using UnityEngine;

public enum SpawnEnemyType {EnemyDemolition, EnemyShooting, EnemyBomber, EnemyFlamer, EnemyBoss};
