using UnityEngine;

/// <summary>
/// Sends the owner's position and rotation through the player's NetworkView; the other device's
/// copy jumps to each state received, or, once lerpTowardsPosition is set, moves smoothly to it.
/// </summary>
public class NetworkPlayerStatesSync : MonoBehaviour
{
	public float lerpSpeed = 10f;
	
	private bool lerping = false;
	private Vector3 receivedPosition;
	private Quaternion receivedRotation;
	
	public bool lerpTowardsPosition {
		set { lerping = value; }
	}
	
	void Awake()
	{
		receivedPosition = transform.position;
		receivedRotation = transform.rotation;
	}
	
	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		Vector3 position = transform.position;
		Quaternion rotation = transform.rotation;
		stream.Serialize(ref position);
		stream.Serialize(ref rotation);
		if (stream.isReading)
		{
			receivedPosition = position;
			receivedRotation = rotation;
			if (!lerping)
			{
				transform.position = position;
				transform.rotation = rotation;
			}
		}
	}
	
	void Update()
	{
		if (lerping && !networkView.isMine)
		{
			float amount = Mathf.Clamp01(lerpSpeed * Time.deltaTime);
			transform.position = Vector3.Lerp(transform.position, receivedPosition, amount);
			transform.rotation = Quaternion.Slerp(transform.rotation, receivedRotation, amount);
		}
	}
}
