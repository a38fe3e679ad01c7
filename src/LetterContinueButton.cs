/*
 * Continue prompt that fades in while WaitForContinue waits for ButtonClick, then fades out and
 * deactivates itself.
 */
using System.Collections;
using UnityEngine;

public class LetterContinueButton : NoFocusButton
{
    public bool WaitingForInput { get; private set; }

    [SerializeField] private CanvasGroup CanvasGroup;

    public void Hide()
    {
        gameObject.SetActive(false);
        CanvasGroup.alpha = 0f;
    }

    public IEnumerator WaitForContinue()
    {
        gameObject.SetActive(true);
        CanvasGroup.alpha = 0f;
        WaitingForInput = true;
        
        while (WaitingForInput)
        {
            // Alpha rises 2 per second, so fading in takes half a second; the hide coroutine's
            // rate of 4 takes a quarter second.
            CanvasGroup.alpha = Mathf.Clamp01(CanvasGroup.alpha + Time.deltaTime * 2f);
            yield return null;
        }

        // WaitForContinue ends here without waiting for the fade out.
        StartCoroutine(HideCoroutine());
    }

    public void ButtonClick()
    {
        WaitingForInput = false;
    }

    private IEnumerator HideCoroutine()
    {
        while (CanvasGroup.alpha > 0f)
        {
            CanvasGroup.alpha = Mathf.Clamp01(CanvasGroup.alpha - Time.deltaTime * 4f);
            yield return null;
        }

        gameObject.SetActive(false);
    }
}
