// Stand-in for BloomFlares, the camera's bloom image effect (a renderer part, not rebuilt): it keeps
// the values that UnityCamera sets and draws nothing.
using UnityEngine;

public class BloomFlares : MonoBehaviour
{
	public float bloomIntensity = 1.0f;
	public float bloomThreshhold = 0.5f;
}
