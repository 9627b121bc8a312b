using UnityEngine;

/// <summary>
/// A rocket from a pool: its rigidbody carries it, and on touching a solid collider,
/// or at the end of its life, it blows up: explosionDamage, falling off to none at
/// explosionRadius, to every target collider around. Then it goes back to the pool, inactive.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class BulletReact : MonoBehaviour
{
	public float explosionDamage = 150f;
	public float explosionRadius = 3f;
	public float hitRadius = 1f;
	public float lifeTime = 3f;
	
	private bool flying = false;
	private float flightTime;
	private AttackerInfo ai;
	
	void Update()
	{
		// A projectile that shows up active again has been fired anew.
		if (!flying)
		{
			flying = true;
			flightTime = 0;
		}
		flightTime += Time.deltaTime;
		
		if (flightTime > lifeTime || ProjectileHits.SolidAround(transform, hitRadius))
			Explode();
	}
	
	void Explode()
	{
		if (ai == null)
			ai = new AttackerInfo(transform);
		ProjectileHits.DamageAround(ai, transform.position, explosionRadius, explosionDamage, true, "ApplyDamage");
		flying = false;
		gameObject.SetActiveRecursively(false);
	}
}
