/*
 * Polls FX quality every frame and, only when it changes, enables Script at or above MinQuality
 * (with 1: quality 0 off, 2 on). previousQuality starts at -1, so the first frame with settings
 * available applies the rule.
 */
using System;
using UnityEngine;

public class ScriptEnablerBasedOnQuality : MonoBehaviour
{
	private void Update()
	{
		if (GameSettings.Current != null && this.previousQuality != GameSettings.Current.FXQuality)
		{
			this.previousQuality = GameSettings.Current.FXQuality;
			this.Script.enabled = (this.previousQuality >= this.MinQuality);
		}
	}

	[SerializeField]
	private MonoBehaviour Script;

	[SerializeField]
	private Int32 MinQuality = 1;

	private Int32 previousQuality = -1;
}
