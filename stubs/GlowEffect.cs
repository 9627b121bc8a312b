// Stand-in for the image-effect script GlowEffect (a camera render effect): no rendering here, so it holds nothing.
using UnityEngine;

public class GlowEffect : MonoBehaviour
{
}
