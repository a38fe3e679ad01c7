/*
 * Clears the camera to black on Awake and draws objects with the OverdrawShader subshader that
 * matches their RenderType tag.
 */
using UnityEngine;

public class OverdrawVisualizer : MonoBehaviour
{
	[SerializeField]
	private Shader OverdrawShader;

	[SerializeField]
	private Camera Camera;

	private void Reset()
	{
		Camera = GetComponent<Camera>();
	}

	private void Awake()
	{
		Camera.clearFlags = CameraClearFlags.SolidColor;
		Camera.backgroundColor = Color.black;
		Camera.SetReplacementShader(OverdrawShader, "RenderType");
	}
}
