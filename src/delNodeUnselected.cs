/*
 * Delegate type for handlers given one Collider, returning nothing.
 */
using UnityEngine;

public delegate void delNodeUnselected(Collider c);
