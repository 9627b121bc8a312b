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
		
		foreach (Collider hit in Physics.OverlapSphere(transform.position, hitRadius))
		{
			if (!hit.isTrigger && hit.gameObject.layer != 12 && hit.transform != transform)
			{
				int layer = hit.gameObject.layer;
				if (layer == 11 || layer == 13 || layer == 15)
				{
					if (ai == null)
						ai = new AttackerInfo(transform);
					ai.Damage = explosionDamage;
					hit.SendMessageUpwards("ApplyDamage", ai, SendMessageOptions.DontRequireReceiver);
				}
				flightTime = lifeTime;
				break;
			}
		}
		
		if (flightTime >= lifeTime)
		{
			flying = false;
			gameObject.SetActiveRecursively(false);
		}
	}
}
