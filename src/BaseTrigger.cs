using UnityEngine;

/// <summary>
/// A line across the level (the levels run along +z) that fires once when a player passes it. In a
/// network game the activation is sent to both devices through LevelStatus, keyed by NetworkID.
/// </summary>
public class BaseTrigger : MonoBehaviour
{
	private static int lastNetworkID = 0;
	private int networkID = 0;
	
	protected LevelStatus levelStatus;
	protected bool activatedByPlayerOne = false;
	protected bool activatedByPlayerTwo = false;
	
	public int NetworkID
	{
		get
		{
			if (networkID == 0)
				networkID = ++lastNetworkID;
			return networkID;
		}
	}
	
	protected void Awake()
	{
		levelStatus = Utils.LevelStatusSingleton;
		levelStatus.TriggersDictionary[NetworkID] = this;
	}
	
	protected void Update()
	{
		MainController mainController = levelStatus.CachedMainController;
		if (!activatedByPlayerOne && PlayerPassed(mainController.PlayerOneTransform))
		{
			if (Utils.IsNetworkGame)
				levelStatus.networkView.RPC(Network.isServer ? "CS_TriggerActivatedByServer" : "CS_TriggerActivatedByClient", RPCMode.All, NetworkID, true);
			else
				SetActivatedByPlayer(1, true);
		}
		if (!activatedByPlayerTwo && AManager.instance.SplitScreen && PlayerPassed(mainController.PlayerTwoTransform))
		{
			SetActivatedByPlayer(2, true);
		}
	}
	
	bool PlayerPassed(Transform player)
	{
		return player && player.position.z > transform.position.z;
	}
	
	public void SetActivatedByPlayer(int player, bool value)
	{
		bool wasActivated = activatedByPlayerOne || activatedByPlayerTwo;
		
		if (player == 1)
			activatedByPlayerOne = value;
		else
			activatedByPlayerTwo = value;
		
		if (value && !wasActivated)
			Activated(player);
	}
	
	protected virtual void Activated(int player)
	{
	}
}
