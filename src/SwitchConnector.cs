/*
 * Deactivates its GameObject on Awake and always reports English; Initialized stays false, since
 * only this class can set it.
 */
using System;
using UnityEngine;

public class SwitchConnector : MonoBehaviour
{
	private void Awake()
	{
		gameObject.SetActive(false);
	}

	public static SystemLanguage GetDesiredLanguage()
	{
		return SystemLanguage.English;
	}

	public static Boolean Initialized { get; private set; }

	public static Boolean UsedTouchScreenToStart { get; set; }
}
