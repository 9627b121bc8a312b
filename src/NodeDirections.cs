using UnityEngine;

// Indexes a ColliderNode's neighbour array.
public enum NodeDirections
{
	Right,
	Left,
	Up,
	Down,
	UpAux,
	RightAux
}
