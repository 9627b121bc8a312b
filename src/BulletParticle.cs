using UnityEngine;

/// <summary>
/// Bullets of a ParticleEmitter: while it emits, shotsPerSecond bullets fly along the emitter's
/// forward, and each particle sent out with Emit is one more. A bullet hits the first solid
/// collider in range and gives hitPoints damage to it when it is on a target layer.
/// </summary>
[RequireComponent(typeof(ParticleEmitter))]
public class BulletParticle : MonoBehaviour
{
	public float hitPoints = 10f;
	public float range = 20f;
	public float shotsPerSecond = 10f;
	// Sideways scatter of each bullet, as a share of its forward direction.
	public float spread = 0f;
	
	private ParticleEmitter emitter;
	private AttackerInfo ai;
	private int lastParticleCount;
	private float shotTimer;
	
	void Awake()
	{
		emitter = (ParticleEmitter)GetComponent(typeof(ParticleEmitter));
		Transform shooter = transform;
		while (shooter.parent)
			shooter = shooter.parent;
		ai = new AttackerInfo(shooter);
	}
	
	void Update()
	{
		int particleCount = emitter.particleCount;
		int bullets = 0;
		if (emitter.emit)
		{
			shotTimer += Time.deltaTime * shotsPerSecond;
			bullets = (int)shotTimer;
			shotTimer -= bullets;
		}
		else if (particleCount > lastParticleCount)
		{
			bullets = particleCount - lastParticleCount;
		}
		lastParticleCount = particleCount;
		
		for (int i = 0; i < bullets; i++)
			Shoot();
	}
	
	void Shoot()
	{
		Vector3 direction = (transform.forward + transform.right * Random.Range(-spread, spread)).normalized;
		Vector3 origin = transform.position;
		float left = range;
		RaycastHit hit;
		// Triggers and players are passed through; the first other collider stops the bullet.
		for (int tries = 0; tries < 8 && Physics.Raycast(new Ray(origin, direction), out hit, left); tries++)
		{
			if (!hit.collider.isTrigger && hit.collider.gameObject.layer != 12)
			{
				if (ProjectileHits.IsTarget(hit.collider))
				{
					ai.Damage = hitPoints;
					hit.collider.SendMessageUpwards("ApplyDamage", ai, SendMessageOptions.DontRequireReceiver);
				}
				return;
			}
			float step = Mathf.Max(hit.distance, 0.05f);
			origin += direction * step;
			left -= step;
		}
	}
}
