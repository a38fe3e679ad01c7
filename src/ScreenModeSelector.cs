/*
 * Maps the options list's index 0 to windowed and 1 to fullscreen, resyncing from
 * Screen.fullScreen on enable and start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenModeSelector : MonoBehaviour
{
    [SerializeField]
    private OptionsList List;

    public bool SelectedFullScreenMode
    {
        get
        {
            return List.CurrentIndex == 1;
        }
    }

    private void OnEnable()
    {
        SetCurrentMode();
    }

    private void Start()
    {
        SetCurrentMode();
    }

    private void SetCurrentMode()
    {
        if (Screen.fullScreen)
        {
            List.CurrentIndex = 1;
        }
        else
        {
            List.CurrentIndex = 0;
        }
    }
}
