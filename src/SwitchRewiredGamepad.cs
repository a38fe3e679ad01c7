/*
 * Only deactivates its own GameObject as soon as it awakes.
 */
using UnityEngine;

public class SwitchRewiredGamepad : MonoBehaviour
{
	private void Awake()
	{
		gameObject.SetActive(false);
	}
}
