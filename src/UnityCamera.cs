using UnityEngine;

public class UnityCamera : MonoBehaviour
{
	/// <summary>
	/// 16:9 aspect ratio, since 0.5625 equals 9/16.
	/// </summary>
	public const float DEFAULT_RATIO = 1.0f/0.5625f;
	
	public Camera the_camera;
	public Vector3 cam_position;
	public Vector3 cam_focus;
	public Quaternion cam_rotation;
	public BloomFlares bloom_script;
	
	public void Init(float ratio)
	{
		the_camera = (Camera)GetComponent(typeof(Camera));
		// Half the height is 360 at 16:9. A wider ratio shrinks it, for example 360/(1.6/1.778)
		// becomes 400 at 16:10, rounded to the nearest whole size since the quotient lands just below.
		the_camera.orthographicSize = (int)(360/(ratio/DEFAULT_RATIO)+0.5f);
		cam_position = the_camera.transform.position;
		cam_rotation = the_camera.transform.rotation;
		bloom_script = (BloomFlares)the_camera.GetComponent(typeof(BloomFlares));
		bloom_script.enabled = UnityLoadingScreen.bloom   ;
	}
	
	/// <summary>
	/// overload is clamped to 0..1. At 1, intensity rises to 2.45 and the threshold drops to 0.02,
	/// so more pixels bloom.
	/// </summary>
	public void UpdateBloom(float overload)
	{
		overload = Mathf.Clamp01(overload);
		bloom_script.bloomIntensity = 1.45f+1.0f*overload;
		bloom_script.bloomThreshhold = 0.2f-0.18f*overload;
	}
}
