using UnityEngine;

/// <summary>
/// On a respawn point: the player reaching it makes it the current one (checkpoint), unless the
/// level already stands further on.
/// </summary>
public class RespawnPointTrigger : BaseTrigger
{
	protected override void Activated(int player)
	{
		if (transform.position.z > levelStatus.GetCurrentRespawnPoint().position.z)
			levelStatus.setCurrentRespawnPoint(transform);
	}
}
