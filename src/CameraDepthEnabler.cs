/*
 * Turns on the camera's depth texture in Awake; Reset fills Camera from this object.
 */
using UnityEngine;

public class CameraDepthEnabler : MonoBehaviour
{
	[SerializeField] private Camera Camera;

	private void Reset()
	{
		Camera = GetComponent<Camera>();
	}

	private void Awake()
	{
		Camera.depthTextureMode = DepthTextureMode.Depth;
	}
}
