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
		
		if (flightTime > lifeTime || Touching(transform.position, hitRadius))
			Explode();
	}
	
	bool Touching(Vector3 position, float radius)
	{
		foreach (Collider hit in Physics.OverlapSphere(position, radius))
		{
			if (!hit.isTrigger && hit.gameObject.layer != 12 && hit.transform != transform)
				return true;
		}
		return false;
	}
	
	void Explode()
	{
		if (ai == null)
			ai = new AttackerInfo(transform);
		Vector3 center = transform.position;
		foreach (Collider hit in Physics.OverlapSphere(center, explosionRadius))
		{
			int layer = hit.gameObject.layer;
			if (layer == 11 || layer == 13 || layer == 15)
			{
				float distance = Vector3.Distance(hit.ClosestPointOnBounds(center), center);
				ai.Damage = explosionDamage * (1.0f - Mathf.Clamp01(distance / explosionRadius));
				hit.SendMessageUpwards("ApplyDamage", ai, SendMessageOptions.DontRequireReceiver);
			}
		}
		flying = false;
		gameObject.SetActiveRecursively(false);
	}
}
