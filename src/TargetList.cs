using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The players or the enemies in play, in the order they were added. A crawling player is taken
/// out of the list, so enemies go for the other one, and put back when revived.
/// </summary>
public class TargetList
{
	private List<AttackerInfo> targets = new List<AttackerInfo>();
	private AttackerInfo crawlingPlayer = null;
	
	// An enemy in sight lies within this cosine of the looking direction.
	private const float inSightCosine = 0.9f;
	private const float noEnemyInSightDistance = 5f;
	
	public int Count {
		get {
			ClearDestroyed();
			return targets.Count;
		}
	}
	
	public Transform this[int index] {
		get { return targets[index].transform; }
	}
	
	/// <summary>
	/// A transform already in the list is not added twice.
	/// </summary>
	public void Add(AttackerInfo target)
	{
		if (IndexOf(target.transform) == -1)
			targets.Add(target);
	}
	
	public void Remove(Transform target)
	{
		int index = IndexOf(target);
		if (index != -1)
			targets.RemoveAt(index);
	}
	
	int IndexOf(Transform target)
	{
		for (int i = 0; i < targets.Count; i++)
		{
			if (targets[i].transform == target)
				return i;
		}
		return -1;
	}
	
	void ClearDestroyed()
	{
		targets.RemoveAll(t => t.transform == null);
	}
	
	/// <summary>
	/// The closest target to position; with onGround the height difference is left out.
	/// </summary>
	public Transform GetClosest(Vector3 position, bool onGround)
	{
		ClearDestroyed();
		Transform closest = null;
		float closestDistance = float.MaxValue;
		foreach (AttackerInfo target in targets)
		{
			Vector3 difference = target.transform.position - position;
			if (onGround)
				difference.y = 0;
			if (difference.sqrMagnitude < closestDistance)
			{
				closestDistance = difference.sqrMagnitude;
				closest = target.transform;
			}
		}
		return closest;
	}
	
	public float PlayerMaxZCoord()
	{
		ClearDestroyed();
		float maxZ = float.MinValue;
		foreach (AttackerInfo target in targets)
		{
			maxZ = Mathf.Max(maxZ, target.transform.position.z);
		}
		return maxZ;
	}
	
	public bool NoneOfThePlayersTransformsAreEqualTo(Transform other)
	{
		return IndexOf(other) == -1;
	}
	
	/// <summary>
	/// The distance to the target closest to the looking direction from position, or 5 when none
	/// is in sight.
	/// </summary>
	public float GetDistanceToMostInSightEnemy(Vector3 position, Vector2 lookingDirection)
	{
		ClearDestroyed();
		Vector3 look = new Vector3(lookingDirection.x, 0, lookingDirection.y).normalized;
		float bestCosine = inSightCosine;
		float distance = noEnemyInSightDistance;
		foreach (AttackerInfo target in targets)
		{
			Vector3 toTarget = target.transform.position - position;
			toTarget.y = 0;
			float targetDistance = toTarget.magnitude;
			if (targetDistance > 0)
			{
				float cosine = Vector3.Dot(look, toTarget / targetDistance);
				if (cosine > bestCosine)
				{
					bestCosine = cosine;
					distance = targetDistance;
				}
			}
		}
		return distance;
	}
	
	/// <summary>
	/// Both devices of a network game keep the server's player first, so a player index means the
	/// same player on each.
	/// </summary>
	public void ReArrangeList()
	{
		for (int i = 1; i < targets.Count; i++)
		{
			NetworkView view = (NetworkView)targets[i].transform.GetComponent(typeof(NetworkView));
			if (view && view.isMine == Network.isServer)
			{
				AttackerInfo serverPlayer = targets[i];
				targets.RemoveAt(i);
				targets.Insert(0, serverPlayer);
				return;
			}
		}
	}
	
	public void SetCrawlingPlayer(Transform player)
	{
		int index = IndexOf(player);
		if (index != -1)
		{
			crawlingPlayer = targets[index];
			targets.RemoveAt(index);
		}
	}
	
	public void AddPlayerFromCrawling()
	{
		if (crawlingPlayer != null)
		{
			targets.Add(crawlingPlayer);
			crawlingPlayer = null;
			if (Utils.IsNetworkGame)
				ReArrangeList();
		}
	}
}
