using UnityEngine;

/// <summary>
/// Who hits and how hard: sent with "ApplyDamage", and kept in the player and enemy lists.
/// </summary>
public class AttackerInfo
{
	private Transform attackerTransform;
	private float damage;
	
	public AttackerInfo(Transform attacker)
	{
		attackerTransform = attacker;
	}
	
	public AttackerInfo(Transform attacker, float attackDamage)
	{
		attackerTransform = attacker;
		damage = attackDamage;
	}
	
	public Transform transform {
		get { return attackerTransform; }
	}
	
	public Vector3 position {
		get { return attackerTransform.position; }
	}
	
	public float Damage {
		get { return damage; }
		set { damage = value; }
	}
}
