using UnityEngine;
using System.Collections;

/// <summary>
/// Anything in a level that the players can destroy (enemies, spawn houses). Subclasses call
/// Initialize from their Awake; Activate starts the periodic CheckIfItsCloseToPlayer. In a network
/// game kills and destruction go through LevelStatus' RPCs, keyed by NetworkID.
/// </summary>
public class BaseDestructable : MonoBehaviour
{
	private static int lastNetworkID = 0;
	private int networkID = 0;
	
	public bool networkViewInitializedOnServer = false;
	public bool networkViewInitializedOnClient = false;
	public bool markedForDestruction = false;
	protected bool clientMarkedForDestruction = false;
	
	public float checkCloseToPlayerTime = 0.5f;
	
	protected AttackerInfo attackerInfo;
	
	// Pool members that never got active have had no Awake, and still reach the level.
	protected LevelStatus levelStatus
	{
		get { return Utils.LevelStatusSingleton; }
	}
	
	/// <summary>
	/// Handed out in the order LevelStatus first asks for them, which is the same on both devices.
	/// </summary>
	public int NetworkID
	{
		get
		{
			if (networkID == 0)
				networkID = ++lastNetworkID;
			return networkID;
		}
	}
	
	public bool ClientMarkedForDestruction
	{
		set { clientMarkedForDestruction = value; }
	}
	
	protected void Initialize()
	{
		attackerInfo = new AttackerInfo(transform);
	}
	
	protected virtual void CheckIfItsCloseToPlayer()
	{
	}
	
	protected IEnumerator CheckIfItsCloseToPlayerLoop()
	{
		while (true)
		{
			CheckIfItsCloseToPlayer();
			yield return new WaitForSeconds(checkCloseToPlayerTime);
		}
	}
	
	public virtual void Activate()
	{
		SetActive();
	}
	
	protected void SetActive()
	{
		gameObject.active = true;
		StopCoroutine("CheckIfItsCloseToPlayerLoop");
		StartCoroutine("CheckIfItsCloseToPlayerLoop");
	}
	
	protected virtual void Die()
	{
		RemoveFromDestructablesList();
		Destroy(gameObject);
	}
	
	public void Kill()
	{
		Die();
	}
	
	/// <summary>
	/// The server kills on both devices at once; a client asks the server to do it.
	/// </summary>
	public void KillOnNetwork()
	{
		if (!Utils.IsNetworkGame)
			Kill();
		else if (Network.isServer)
			levelStatus.networkView.RPC("CS_CallDieOnBaseDestructable", RPCMode.All, NetworkID);
		else
			levelStatus.networkView.RPC("C_TellServerTheClientKilledABaseDestructable", RPCMode.Server, NetworkID);
	}
	
	/// <summary>
	/// Until both devices know the object's view, the destruction is only marked; LevelStatus calls
	/// this again once the view is initialized.
	/// </summary>
	public void NetworkDestroy()
	{
		if (!Utils.IsNetworkGame)
		{
			RemoveFromDestructablesList();
			Destroy(gameObject);
		}
		else if (networkViewInitializedOnServer && networkViewInitializedOnClient)
		{
			levelStatus.networkView.RPC("DestroyOnNetworkOnBothClientAndServerAtTheSameTime", RPCMode.All, NetworkID);
		}
		else
		{
			markedForDestruction = true;
		}
	}
	
	protected void RemoveFromDestructablesList()
	{
		levelStatus.DestructablesDictionary.Remove(NetworkID);
	}
}
