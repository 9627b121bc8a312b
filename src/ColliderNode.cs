using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Menu item wrapping a collider, with neighbour links used for stick and arrow-key navigation
/// between items.
/// </summary>
public class ColliderNode
{
	/// <summary>
	/// Every node constructed is kept here until ClearColliderNodesList, so lookups by collider can
	/// also match nodes from an earlier menu.
	/// </summary>
	private static List<ColliderNode> colliderNodesInScene = new List<ColliderNode>();
	
	private Collider iCollider;
	public Collider collider
	{
		get
		{
			return iCollider;
		}
	}
	
	private ColliderNode[] iNeighbours;
	private delNodeSelected onNodeSelected;
	private delNodeUnselected onNodeUnselected;
	private Vector3 initialScale;
	private Vector3 initialParentScale;
	// each node has 
	// - a collider to allow for interaction
	// - a list of neighbours so that you can use the stick to move around
	public ColliderNode(Collider theCollider)
	{
		iCollider = theCollider;
		
		// Six slots indexed by NodeDirections: four main directions plus UpAux and RightAux.
		iNeighbours = new ColliderNode[6];

		iNeighbours[(int)NodeDirections.Right] = null;
		iNeighbours[(int)NodeDirections.Left] = null;
		iNeighbours[(int)NodeDirections.Up] = null;
		iNeighbours[(int)NodeDirections.Down] = null;
		iNeighbours[(int)NodeDirections.UpAux] = null;
		iNeighbours[(int)NodeDirections.RightAux] = null;
		
		// By default a selected item grows to 1.2 times its size and shrinks back when deselected.
		onNodeSelected = GrowScale;
		onNodeUnselected = ResetScale;
		
		// Scales are recorded at construction so the grow and reset methods are always relative to
		// the original size, not compounding.
		initialScale = iCollider.transform.localScale;
		if (iCollider.transform.parent != null)
			initialParentScale = iCollider.transform.parent.localScale;
		else
			initialParentScale = Vector3.one;
		
		colliderNodesInScene.Add(this);
	}
	
	public void SetDelegateWhenSelectionOccurs (delNodeSelected aDelegate)
	{
		onNodeSelected = aDelegate;
	}
	
	public void SetDelegateWhenDeselectionOccurs (delNodeUnselected aDelegate)
	{
		onNodeUnselected = aDelegate;
	}
		
	/// <summary>
	/// Copies only the four main directions; UpAux and RightAux of this node are left as they were.
	/// </summary>
	public void SetNeighbours(ColliderNode colliderNodeWithSameNeighbours)
	{
		iNeighbours[(int)NodeDirections.Right] = colliderNodeWithSameNeighbours.iNeighbours[(int)NodeDirections.Right];
		iNeighbours[(int)NodeDirections.Left] = colliderNodeWithSameNeighbours.iNeighbours[(int)NodeDirections.Left];
		iNeighbours[(int)NodeDirections.Up] = colliderNodeWithSameNeighbours.iNeighbours[(int)NodeDirections.Up];
		iNeighbours[(int)NodeDirections.Down] = colliderNodeWithSameNeighbours.iNeighbours[(int)NodeDirections.Down];
	}
	
	public void SetNeighbours(ColliderNode up, ColliderNode down, ColliderNode left, ColliderNode right)
	{
		iNeighbours[(int)NodeDirections.Right] = right;
		iNeighbours[(int)NodeDirections.Left] = left;
		iNeighbours[(int)NodeDirections.Up] = up;
		iNeighbours[(int)NodeDirections.Down] = down;
	}
	
	public void SetNeighbours(ColliderNode up, ColliderNode up2, ColliderNode down, ColliderNode left, ColliderNode right)
	{
		this.SetNeighbours(up, down, left, right);
		iNeighbours[(int)NodeDirections.UpAux] = up2;
	}
	
	public void SetNeighbours(ColliderNode up, ColliderNode up2, ColliderNode down, ColliderNode left, ColliderNode right, ColliderNode right2)
	{
		this.SetNeighbours(up, up2, down, left, right);
		iNeighbours[(int)NodeDirections.RightAux] = right2;
	}
	
	/// <summary>
	/// Returns the first active node up to four steps along the given direction, then tries the aux
	/// link for Up or Right; returns this node when none is found, never null.
	/// </summary>
	public ColliderNode Neighbour(NodeDirections aDirection)
	{
		//we check if there is a direct neighbour in the direction we want
		if (iNeighbours[(int)aDirection] != null)
		{
			// the neighbour exists, we check if it is active, if that is the case then we are good
			if (iNeighbours[(int)aDirection].collider.gameObject.active)
				return iNeighbours[(int)aDirection];
			//we check again for neighbours in the same direction
			if (iNeighbours[(int)aDirection].iNeighbours[(int)aDirection] != null)
			{
				//we found a neighbour, check if active
				if (iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].collider.gameObject.active)
					return  iNeighbours[(int)aDirection].iNeighbours[(int)aDirection];
				//second neighbour was not active, we go for the third one
				if(iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].iNeighbours[(int)aDirection] != null)
				{
					if (iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].collider.gameObject.active)
						return iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].iNeighbours[(int)aDirection];
					//third neighbour was not active, we go for the fourth one (max distance)
					if ((iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].iNeighbours[(int)aDirection] != null) &&
							(iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].collider.gameObject.active))
						return iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].iNeighbours[(int)aDirection];
				}
			}
		}
		
		//SMART HACK
		//when we navigate UP or RIGHT there are 2 collider nodes in the way
		//however when we navigate DOWN or LEFT there is only one
		//the hack is that for every Up/Right node we will add the reference to the first node in the chain so we may navigate the maze perfectly
				
		//case for up node we add up2
		if ((aDirection == NodeDirections.Up) && (iNeighbours[(int)NodeDirections.UpAux] != null) && (iNeighbours[(int)NodeDirections.UpAux].collider.gameObject.active))
			return iNeighbours[(int)NodeDirections.UpAux];
		
		//case for right node we add right2
		if ((aDirection == NodeDirections.Right) && (iNeighbours[(int)NodeDirections.RightAux] != null) && (iNeighbours[(int)NodeDirections.RightAux].collider.gameObject.active))
			return iNeighbours[(int)NodeDirections.RightAux];

		//no active neighbour found, we stay on the current node
		return this;
	}
	
	public void SetColorAccordingToSelectedStatus(bool isSelected)
	{
	}
		
	public void GrowScale(Collider aCollider)
	{
		aCollider.transform.localScale = (initialScale * 1.2f);
	}
	
	public void GrowScaleByLittle(Collider aCollider)
	{
		aCollider.transform.localScale = (initialScale * 1.1f);
	}
	
	public void ResetScale(Collider aCollider)
	{
		aCollider.transform.localScale = initialScale;
	}
	
	public void DoNothing(Collider aCollider)
	{
	}
	
	public void GrowParentScale(Collider aCollider)
	{
		aCollider.transform.parent.localScale = (initialParentScale * 1.2f);
	}
	
	public void ResetParentScale(Collider aCollider)
	{
		aCollider.transform.parent.localScale = initialParentScale;
	}
	
	/// <summary>
	/// Calls the old node's deselect handler before the new one's select handler; aNewNode must not
	/// be null.
	/// </summary>
	public static void SetCurrentNodeColliderTo(ref ColliderNode aCurrentNode, ColliderNode aNewNode)
	{
		if (aCurrentNode != null)
		{
			aCurrentNode.onNodeUnselected(aCurrentNode.collider);
		}
		aCurrentNode = aNewNode;
		aCurrentNode.onNodeSelected(aNewNode.collider);
	}
	
	/// <summary>
	/// Does nothing when no registered node owns hitCollider, so the current selection stays.
	/// </summary>
	public static void SetCurrentNodeColliderTo(ref ColliderNode currentColliderNode, Collider hitCollider)
	{
		foreach (ColliderNode colliderNode in colliderNodesInScene)
		{
			if (colliderNode.collider == hitCollider)
			{
				ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, colliderNode);
				break;
			}
		}
	}
		
	public static void ClearColliderNodesList()
	{
		colliderNodesInScene.Clear();
	}
	
}
