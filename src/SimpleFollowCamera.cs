using UnityEngine;
using System.Collections;

/// <summary>
/// The main camera: looks down at its target (between both targets in co-op) from distance along
/// its own view direction, kept between the level's z limits, and plays the level music.
/// </summary>
public class SimpleFollowCamera : MonoBehaviour
{
	public float distance = 14f;
	public float followSpeed = 5f;
	// How fast the front limit moves on to the next wall once an area is cleared.
	public float constraintSpeed = 5f;
	// In co-op, edge colliders keep both players inside the view, this far in from its edges.
	public Collider[] screenEdgeColliders;
	public float screenEdgeInset = 0.05f;
	
	public Transform radarPointAlive;
	public Transform radarPointDead;
	
	public float frontZConstrain = float.MaxValue;
	public float currentFrontRespawnZConstrain = float.MaxValue;
	private float backZConstrain = float.MinValue;
	
	private Transform target;
	private Transform targetSecondary;
	
	public Transform Target {
		set { target = value; }
	}
	
	public Transform TargetSecondary {
		set { targetSecondary = value; }
	}
	
	public void SetCameraZBackConstraint(float zBack)
	{
		backZConstrain = zBack;
	}
	
	Vector3 FollowPoint()
	{
		Vector3 point = target.position;
		if (targetSecondary)
			point = (point + targetSecondary.position) / 2;
		point.z = Mathf.Clamp(point.z, backZConstrain, currentFrontRespawnZConstrain);
		return point;
	}
	
	public void TeleportTo(Vector3 point)
	{
		transform.position = point - transform.forward * distance;
	}
	
	void LateUpdate()
	{
		float step = constraintSpeed * Time.deltaTime;
		currentFrontRespawnZConstrain = Mathf.Clamp(frontZConstrain, currentFrontRespawnZConstrain - step, currentFrontRespawnZConstrain + step);
		if (target)
		{
			Vector3 wanted = FollowPoint() - transform.forward * distance;
			transform.position = Vector3.Lerp(transform.position, wanted, Mathf.Clamp01(followSpeed * Time.deltaTime));
		}
	}
	
	public void StartUpdatingCollidersPositions()
	{
		StartCoroutine(UpdateCollidersPositions());
	}
	
	/// <summary>
	/// Places the edge colliders (left, right, bottom, top) where the view meets the ground.
	/// </summary>
	IEnumerator UpdateCollidersPositions()
	{
		Vector2[] viewportPoints = {new Vector2(screenEdgeInset, 0.5f), new Vector2(1 - screenEdgeInset, 0.5f),
			new Vector2(0.5f, screenEdgeInset), new Vector2(0.5f, 1 - screenEdgeInset)};
		while (true)
		{
			for (int i = 0; i < screenEdgeColliders.Length && i < viewportPoints.Length; i++)
			{
				Ray ray = camera.ScreenPointToRay(new Vector3(viewportPoints[i].x * Screen.width, viewportPoints[i].y * Screen.height, 0));
				// Where the ray meets the ground (y = 0).
				if (ray.direction.y < 0)
					screenEdgeColliders[i].transform.position = ray.origin - ray.direction * (ray.origin.y / ray.direction.y);
			}
			yield return null;
		}
	}
	
	public void StartMusic()
	{
		if (audio)
		{
			audio.loop = true;
			if (!audio.isPlaying)
				audio.Play();
		}
	}
	
	public void StopMusic()
	{
		if (audio)
			audio.Stop();
	}
}
