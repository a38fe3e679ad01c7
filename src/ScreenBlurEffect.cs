/*
 * Turns a screen blur on or off through an Animator bool. The blur shows when either IsBlurred or
 * OverrideBlurred is set, and each setter re-evaluates the result. Blur is suppressed when
 * FXQuality is below Medium; with no settings loaded yet, it is allowed.
 */
using UnityEngine;

public class ScreenBlurEffect : MonoBehaviour
{
    [SerializeField]
    private Animator ScreenBlur;

    private static int IsBlurredHash = Animator.StringToHash("IsBlurred");

    private bool isBlurred;
    private bool overrideBlurred;

    public bool IsBlurred
    {
        get
        {
            return isBlurred;
        }
        set
        {
            isBlurred = value;
            UpdateBlur();
        }
    }

    public bool OverrideBlurred
    {
        get
        {
            return overrideBlurred;
        }
        set
        {
            overrideBlurred = value;
            UpdateBlur();
        }
    }

    private void Awake()
    {
        // Unscaled time lets the blur animation play while timeScale is 0.
        ScreenBlur.updateMode = AnimatorUpdateMode.UnscaledTime;
    }

    private void UpdateBlur()
    {
        // The result is recomputed only when a flag is set, so a change to FXQuality takes effect
        // on the next set.
        ScreenBlur.SetBool(IsBlurredHash, (isBlurred || OverrideBlurred) && (GameSettings.Current == null || GameSettings.Current.FXQuality >= QualitySetting.Medium));
    }

    private void Reset()
    {
        ScreenBlur = GetComponent<Animator>();
    }
}
