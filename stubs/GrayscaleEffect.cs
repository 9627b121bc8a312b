// Stand-in for the image-effect script GrayscaleEffect (a camera render effect): no rendering here, so it holds nothing.
using UnityEngine;

public class GrayscaleEffect : MonoBehaviour
{
}
