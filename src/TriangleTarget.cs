using UnityEngine;

/// <summary>
/// A marker that stays over its target: the auto-aim lock, or the downed partner to revive.
/// </summary>
public class TriangleTarget : MonoBehaviour
{
	public Transform targetXForm;
	public Vector3 offset = new Vector3(0, 0.1f, 0);
	
	public void SetTarget(Transform newTarget)
	{
		targetXForm = newTarget;
		LateUpdate();
	}
	
	void LateUpdate()
	{
		if (targetXForm)
			transform.position = targetXForm.position + offset;
	}
}
