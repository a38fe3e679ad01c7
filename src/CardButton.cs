/*
 * Gives a button a custom look. On each selection state change it records the overlay's current
 * colour and the transform's scale, and picks a target colour and uniform scale for the new state.
 * LateUpdate then blends toward those targets over BlendTime seconds and snaps to them when the
 * timer runs out.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardButton : Button
{
    [SerializeField]
    private float BlendTime = 0.2f;
    [SerializeField]
    private float HighlightedScale = 1.1f;
    [SerializeField]
    private float HighlightedOverlay = 0.2f;
    [SerializeField]
    private float DisabledOverlay = 0.4f;

    [SerializeField]
    private Image Overlay;

    /// <summary>
    /// Last state handled; a repeated notification for the same state is ignored, so a running
    /// blend is not restarted.
    /// </summary>
    SelectionState cState;

    Color initialColor;

    float initialScale;

    Color targetColor;

    float targetScale;

    bool transitioning = false;

    float duration;

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        if (Overlay == null)
            return;

        if (state == cState)
            return;

        cState = state;

        // An instant transition sets the duration to zero, so the next LateUpdate snaps straight
        // to the target. Taking the start values from the overlay's current colour lets a
        // transition that interrupts another continue from where the first one stopped.
        duration = instant ? 0 : this.BlendTime;
        initialColor = Overlay.color;
        // Only the x axis is read, since the scale is always written uniformly.
        initialScale = this.transform.localScale.x;

        transitioning = true;

        switch (state)
        {
            case SelectionState.Normal:
                targetColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                targetScale = 1.0f;
                break;
            case SelectionState.Highlighted:
                targetColor = new Color(1.0f, 1.0f, 1.0f, HighlightedOverlay);
                targetScale = HighlightedScale;
                break;
            case SelectionState.Pressed:
                targetColor = new Color(1.0f, 1.0f, 1.0f, HighlightedOverlay);
                targetScale = HighlightedScale;
                break;
            case SelectionState.Disabled:
                targetColor = new Color(0.0f, 0.0f, 0.0f, DisabledOverlay);
                targetScale = 1f;
                break;
        }
    }

    void LateUpdate()
    {
        if (!transitioning)
            return;

        duration -= Time.deltaTime;
        if (duration <= 0.0f)
        {
            this.transform.localScale = new Vector3(targetScale, targetScale, targetScale);
            Overlay.color = targetColor;
            Overlay.gameObject.SetActive(targetColor.a > 0.0f);
            transitioning = false;
            return;
        }

        // t runs from 1 down to 0, so each Lerp moves from the initial value to the target. With
        // BlendTime 0.2 and 0.15 s left, t is 0.75, and a scale going from 1.0 to 1.1 is 1.1 +
        // (1.0 - 1.1) * 0.75 = 1.025.
        float t = duration / BlendTime;

        float newScale = Mathf.Lerp(targetScale, initialScale, t);
        this.transform.localScale = new Vector3(newScale, newScale, newScale);
        
        Color newColor = Color.Lerp(targetColor, initialColor, t);
        Overlay.color = newColor;
        Overlay.gameObject.SetActive(newColor.a > 0.0f);
    }
}
