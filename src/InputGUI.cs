/*
 * Turns mouse, touch, keyboard and joystick input into one per-frame result held in static fields:
 * inputActivity says whether something was pressed, and hitCollider says which collider was hit or
 * chosen. The base CheckForInputActivity resets both, then tests a mouse click in the editor or a
 * newly begun first touch, raycasting from the given camera. Its overloads add Escape and, given a
 * current ColliderNode, arrow-key navigation over the node graph and a confirm button. Call one
 * overload per frame and read the fields afterwards.
 */
using UnityEngine;

public class InputGUI
{
	public static Touch touch;
	public static bool inputActivity = false;
	private static bool debugMouseMode = false;
		
	public static Collider hitCollider = null;
		
	/// <summary>
	/// This one instance is returned by every GetTouch call, so a value already returned is
	/// overwritten by the next call.
	/// </summary>
	private static TouchGUI tch = new TouchGUI();
	
	public static Collider GetHitCollider(Vector2 screenPosition, Camera currentCamera)
	{
		Ray ray = currentCamera.ScreenPointToRay(screenPosition);
		RaycastHit hit;
		
		// Only the nearest collider within 10000 units along the ray is returned; a miss gives
		// null.
		if (Physics.Raycast(ray, out hit, 10000))
		{
			return hit.collider;
		}
		else
		{
			return null;
		}
	}	
	
	public static int touchCount
    {
		get
		{
			int realTouchCount = Input.touchCount;
			
			if (realTouchCount > 0)
				return realTouchCount;
			else
				return 0;
		}
    }

	public static TouchGUI GetTouch(int aID)
	{	
		// When aID is out of range, the shared object comes back unchanged, still holding the last
		// touch copied into it.
		if (Input.touchCount > aID)
		{
			Touch realTouch = Input.GetTouch(aID);
			
			tch.position = realTouch.position;
			tch.phase = realTouch.phase;
			tch.fingerId = realTouch.fingerId;
			
			return tch;
		}
		else
		{
			return tch;
		}
	}
	
	public static void CheckForArrowMovement(ref ColliderNode currentColliderNode, AudioSource audioSource, AudioClip audioClip)
	{
		ColliderNode newHoverNode = null; 
			
		// At most one arrow key is handled per frame, tested in the order Left, Right, Down, Up.
		if (Input.GetKeyDown(KeyCode.LeftArrow))
		{
			newHoverNode = currentColliderNode.Neighbour(NodeDirections.Left);
		}
		else if (Input.GetKeyDown(KeyCode.RightArrow))
		{
			newHoverNode = currentColliderNode.Neighbour(NodeDirections.Right);
		}
		else if (Input.GetKeyDown(KeyCode.DownArrow))
		{
			newHoverNode = currentColliderNode.Neighbour(NodeDirections.Down);
		}
		else if (Input.GetKeyDown(KeyCode.UpArrow))
		{
			newHoverNode = currentColliderNode.Neighbour(NodeDirections.Up);
		}
		
		// Neighbour returns the node itself when no active neighbour exists, so a blocked move
		// plays no sound and doesn't reselect.
		if (newHoverNode != null && newHoverNode != currentColliderNode)
		{
			Utils.PlaySoundClip(audioSource, audioClip);
			
			ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, newHoverNode);
		}
	}

	public static void CheckForInputActivity(Camera currentCamera, ref ColliderNode currentColliderNode, ColliderNode escapeColliderNode, AudioSource audioSource, AudioClip audioClip)
	{
		InputGUI.CheckForInputActivity(currentCamera);
		
		if (inputActivity == false)
		{
			CheckForArrowMovement(ref currentColliderNode, audioSource, audioClip);
			
			// Arrow movement above has already updated currentColliderNode, so a confirm pressed
			// in the same frame selects the node just moved to.
			if (Input.GetKeyDown("joystick button 0") || ((Input.GetKeyUp(KeyCode.Return)) && Application.isEditor))
			{
				// enter - of xbox
				Collider tempHitCollider = currentColliderNode.collider;
				
				inputActivity = true;
				hitCollider = tempHitCollider;
			}
			else
			{
				// escape?
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					// Escape only counts while the escape node's object is active; otherwise
					// nothing is reported.
					if (escapeColliderNode != null && escapeColliderNode.collider.gameObject.active)
					{
						inputActivity = true;
						hitCollider = escapeColliderNode.collider;
					}
				}
			}
		}
	}
	
	public static void CheckForInputActivity(Camera currentCamera, ColliderNode escapeColliderNode)
	{
		InputGUI.CheckForInputActivity(currentCamera);
		
		if (inputActivity == false)
		{
			// escape?
			if (Input.GetKeyDown(KeyCode.Escape))
			{

				if (escapeColliderNode != null && escapeColliderNode.collider.gameObject.active)
				{
					inputActivity = true;
					hitCollider = escapeColliderNode.collider;
				}
			}
		}
	}
	
	public static void CheckForInputActivity(Camera currentCamera)
	{
		//reset result values
		inputActivity = false;
		hitCollider = null;
		
		//mouse		
		if(debugMouseMode)
		{	
			if (Input.GetMouseButtonDown(0))
			{
				hitCollider = GetHitCollider(Input.mousePosition, currentCamera);
				inputActivity = true;
			}
		}
		else
		{
			// The flag is only set here, so in the editor mouse clicks are read from the second
			// call onward.
			debugMouseMode = Application.isEditor;
		}
		
		//touch
		if (inputActivity == false && Input.touchCount > 0)
		{
			// Only the first touch is read, and only the frame in which it begins counts as
			// activity.
			touch = Input.GetTouch(0);
			
			if (touch.phase == TouchPhase.Began)
			{
				inputActivity = true;
				hitCollider = GetHitCollider(touch.position, currentCamera);
			}
			else
			{
				inputActivity = false;
			}
		}
	} 
	
	public static void HandleMouseHoveringEvents(Camera mainMenuCamera, MonoBehaviour aMonoBehavior)
	{
	}
	
}
