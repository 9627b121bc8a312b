// Stand-in for the image-effect script BloomAndFlares (a camera render effect): no rendering here, so it holds nothing.
using UnityEngine;

public class BloomAndFlares : MonoBehaviour
{
}
