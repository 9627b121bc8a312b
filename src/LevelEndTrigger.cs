using UnityEngine;

/// <summary>
/// At the end of a story level, past the last area's wall: reaching it wins the level.
/// </summary>
public class LevelEndTrigger : BaseTrigger
{
	protected override void Activated(int player)
	{
		levelStatus.CachedMainController.StartWinLevelCoroutine();
	}
}
