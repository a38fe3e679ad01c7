/*
 * Opens the pause menu on click when a PauseMenu instance exists.
 */
using UnityEngine;

public class PauseButton : NoFocusButton
{
    protected override void OnClick()
    {
		if(BaseWindowSingleton<PauseMenu>.Instance != null)
        {
            BaseWindowSingleton<PauseMenu>.Instance.Open();
        }
    }
}
