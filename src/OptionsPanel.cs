/*
 * Pages through the options groups as a wrapping carousel and applies the settings of the page in
 * view. ShowFirst waits one frame, loads the stored settings into the selectors and shows only the
 * first group. ShowNext and ShowPrevious slide between groups and are rate-limited by
 * timeSinceLastMove, which Update advances in unscaled time.
 */
using System.Collections;
using UnityEngine;

public class OptionsPanel : MonoBehaviour
{
    [SerializeField]
    private OptionsGroup[] Groups;

    [SerializeField]
    private OptionsManager OptionsManager;

    [SerializeField]
    private PageCounter PageCounter;

    private int currentIndex;
    private float timeSinceLastMove = 1f;

    public IEnumerator ShowFirst()
    {
        yield return null;

        OptionsManager.InitializeSettings();

        for (int i = 0; i < Groups.Length; i++)
        {
            if(i == 0)
            {
                Groups[i].Show();
            }
            else
            {
                Groups[i].Hide();
            }
        }

        currentIndex = 0;
        PageCounter.SetIndex(currentIndex, Groups.Length);
        // Resetting the timer blocks page moves for 0.35 s after the panel opens.
        timeSinceLastMove = 0;
    }

    public void ShowNext()
    {
        // Moves less than 0.35 s apart are ignored, a limit longer than the 0.3 s slide delays in
        // OptionsGroup.
        if (timeSinceLastMove < 0.35f)
        {
            return;
        }

        timeSinceLastMove = 0;

        int lastIndex = currentIndex;
        currentIndex++;

        if(currentIndex > Groups.Length - 1)
        {
            // The index wraps around; with 3 groups, moving next from index 2 goes to 0.
            currentIndex = 0;
        }

        Groups[lastIndex].HideToLeft();
        Groups[currentIndex].ShowFromRight();
        PageCounter.SetIndex(currentIndex, Groups.Length);
        SoundEffectManager.PlaySound("Click");
    }

    public void ShowPrevious()
    {
        if (timeSinceLastMove < 0.35f)
        {
            return;
        }

        timeSinceLastMove = 0;

        int lastIndex = currentIndex;
        currentIndex--;

        if (currentIndex < 0)
        {
            currentIndex = Groups.Length - 1;
        }

        Groups[lastIndex].HideToRight();
        Groups[currentIndex].ShowFromLeft();
        PageCounter.SetIndex(currentIndex, Groups.Length);
        SoundEffectManager.PlaySound("Click");
    }

    public void ApplySettings()
    {
        // Index 0 applies other options, 1 audio and 2 graphics, so Groups must be ordered that
        // way; any other index applies nothing.
        if(currentIndex == 0)
        {
            OptionsManager.ApplyOtherOptions();
        }
        else if (currentIndex == 1)
        {
            OptionsManager.ApplyAudioOptions();
        }
        else if (currentIndex == 2)
        {
            OptionsManager.ApplyGraphicsOptions();
        }
    }

    private void Update()
    {
        timeSinceLastMove += Time.unscaledDeltaTime;
    }
}
