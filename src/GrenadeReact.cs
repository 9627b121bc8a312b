using UnityEngine;

/// <summary>
/// A grenade, bomb or molotov from a pool: thrown with its rigidbody (under gravity), it
/// blows up on reaching the ground, on touching a solid collider, or when its fuse runs out:
/// explosionDamage, falling off to none at explosionRadius, to every target collider around. With
/// a burnTime it then keeps burning there, giving explosionDamage fire damage each burnInterval.
/// Afterwards it goes back to the pool, inactive.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class GrenadeReact : MonoBehaviour
{
	public float explosionDamage = 175f;
	public float explosionRadius = 3f;
	public float hitRadius = 0.3f;
	public float fuseTime = 3f;
	public float burnTime = 0f;
	public float burnInterval = 0.25f;
	
	private bool thrown = false;
	private float timer;
	private float burnTimer = -1f;
	private Vector3 burnPosition;
	private AttackerInfo ai;
	
	void Update()
	{
		if (!thrown)
		{
			thrown = true;
			timer = 0;
			burnTimer = -1f;
		}
		timer += Time.deltaTime;
		
		if (burnTimer >= 0)
		{
			Burn();
			return;
		}
		
		Vector3 position = transform.position;
		if (position.y <= 0 || timer > fuseTime || ProjectileHits.SolidAround(transform, hitRadius))
			Explode();
	}
	
	void DamageAround(string message, bool falloff)
	{
		if (ai == null)
			ai = new AttackerInfo(transform);
		ProjectileHits.DamageAround(ai, transform.position, explosionRadius, explosionDamage, falloff, message);
	}
	
	void Explode()
	{
		rigidbody.velocity = Vector3.zero;
		burnPosition = transform.position;
		if (burnPosition.y < 0)
			burnPosition.y = 0;
		transform.position = burnPosition;
		DamageAround("ApplyDamage", true);
		if (burnTime > 0)
		{
			timer = 0;
			burnTimer = 0;
		}
		else
		{
			Finish();
		}
	}
	
	void Burn()
	{
		// The fire stays where it landed.
		transform.position = burnPosition;
		rigidbody.velocity = Vector3.zero;
		burnTimer -= Time.deltaTime;
		if (burnTimer <= 0)
		{
			burnTimer = burnInterval;
			DamageAround("ApplyFireDamage", false);
		}
		if (timer > burnTime)
			Finish();
	}
	
	void Finish()
	{
		thrown = false;
		gameObject.SetActiveRecursively(false);
	}
}
