/*
 * Opens the password window while Ctrl+Shift+S is held and no window is open. StreamerCopId holds
 * the id that window last set.
 */
using UnityEngine;

public class StreamerWindowActivator : MonoBehaviour
{
	public static string StreamerCopId { get; set; }

	private void Update()
	{
		if (WindowManager.AnyWindowOpen)
		{
			return;
		}
		if (Input.GetKey(KeyCode.S) && (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
		{
			BaseWindowSingleton<StreamerPasswordWindow>.Instance.Open();
		}
	}
}
