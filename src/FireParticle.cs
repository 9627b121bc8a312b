using UnityEngine;

/// <summary>
/// Flames of a ParticleEmitter: while it emits, every target collider within range in front of
/// the emitter gets hitPoints fire damage each burnInterval.
/// </summary>
[RequireComponent(typeof(ParticleEmitter))]
public class FireParticle : MonoBehaviour
{
	public float hitPoints = 5f;
	public float range = 6f;
	// Cosine of the half angle of the flame cone.
	public float coneCosine = 0.8f;
	public float burnInterval = 0.1f;
	
	private ParticleEmitter emitter;
	private AttackerInfo ai;
	private float burnTimer;
	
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
		if (!emitter.emit)
		{
			burnTimer = 0;
			return;
		}
		burnTimer -= Time.deltaTime;
		if (burnTimer > 0)
			return;
		burnTimer = burnInterval;
		
		Vector3 origin = transform.position;
		Collider[] colliders = Physics.OverlapSphere(origin, range);
		foreach (Collider hit in colliders)
		{
			if (ProjectileHits.IsTarget(hit))
			{
				Vector3 toTarget = hit.ClosestPointOnBounds(origin) - origin;
				if (toTarget.sqrMagnitude == 0 || Vector3.Dot(toTarget.normalized, transform.forward) > coneCosine)
				{
					ai.Damage = hitPoints;
					hit.SendMessageUpwards("ApplyFireDamage", ai, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
