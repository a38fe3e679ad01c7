/*
 * Opens the affairs screen unless a window is open or the shift has ended.
 */
using UnityEngine;

public class AffairsButton : TopButtonsBase
{
	public void OpenAffairsScreen()
	{
		if (WindowManager.AnyWindowOpen || GameManager.State.ShiftFinished)
		{
			return;
		}
		BaseWindowSingleton<AffairsScreen>.Instance.Open();
	}
}
