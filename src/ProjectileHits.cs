using UnityEngine;

/// <summary>
/// What the player's shots hit, shared by bullets, flames, arrows, rockets and grenades.
/// </summary>
public static class ProjectileHits
{
	// Spawn houses (11), enemies (13) and bosses (15) take the player's damage.
	public static bool IsTarget(Collider hit)
	{
		int layer = hit.gameObject.layer;
		return layer == 11 || layer == 13 || layer == 15;
	}
	
	// The first solid collider within radius of the projectile, passing through itself and the players (12).
	public static Collider SolidAround(Transform projectile, float radius)
	{
		foreach (Collider hit in Physics.OverlapSphere(projectile.position, radius))
		{
			if (!hit.isTrigger && hit.gameObject.layer != 12 && hit.transform != projectile)
				return hit;
		}
		return null;
	}
	
	// damage to every target within radius of center, falling off to none at the edge when falloff is set.
	public static void DamageAround(AttackerInfo ai, Vector3 center, float radius, float damage, bool falloff, string message)
	{
		foreach (Collider hit in Physics.OverlapSphere(center, radius))
		{
			if (IsTarget(hit))
			{
				float share = 1f;
				if (falloff)
					share -= Mathf.Clamp01(Vector3.Distance(hit.ClosestPointOnBounds(center), center) / radius);
				ai.Damage = damage * share;
				hit.SendMessageUpwards(message, ai, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
