using UnityEngine;

/// <summary>
/// An arrow from a pool: its rigidbody carries it, and it gives explosionDamage to the
/// first target collider it touches; any solid collider, or the end of its life, stops it and
/// sends it back to the pool, inactive.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class ArrowReact : MonoBehaviour
{
	public float explosionDamage = 175f;
	public float hitRadius = 0.3f;
	public float lifeTime = 2f;
	
	private bool flying = false;
	private float flightTime;
	private AttackerInfo ai;
	
	void Update()
	{
		if (!flying)
		{
			flying = true;
			flightTime = 0;
		}
		flightTime += Time.deltaTime;
		
		Collider hit = ProjectileHits.SolidAround(transform, hitRadius);
		if (hit)
		{
			if (ProjectileHits.IsTarget(hit))
			{
				if (ai == null)
					ai = new AttackerInfo(transform);
				ai.Damage = explosionDamage;
				hit.SendMessageUpwards("ApplyDamage", ai, SendMessageOptions.DontRequireReceiver);
			}
			flightTime = lifeTime;
		}
		
		if (flightTime >= lifeTime)
		{
			flying = false;
			gameObject.SetActiveRecursively(false);
		}
	}
}
