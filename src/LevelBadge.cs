using UnityEngine;

public class LevelBadge : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// Every clip plays once except pulse, which loops.
		animation.wrapMode = WrapMode.Once;
		animation["pulse"].wrapMode = WrapMode.Loop;
	}
}
