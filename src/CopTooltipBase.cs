/*
 * Two-stage tooltip for a cop, with a small input hint and an expanded details panel. Each part is
 * switched by a flag, and Update turns the flags into per-frame fades. The root object is
 * activated on show and deactivated by Update once everything has faded out. The panel grows from
 * the hint's size to the full size as the details fade in, and subclasses override ShowDetails to
 * fill content and may replace that full size.
 */
using UnityEngine;

public class CopTooltipBase : MonoBehaviour
{
    [SerializeField]
    public CanvasGroup InputHintGroup;
    [SerializeField]
    public RectTransform InputHintRect;

    [SerializeField]
    public CanvasGroup CanvasGroup;

    [SerializeField]
    public CanvasGroup DetailsGroup;
    [SerializeField]
    public RectTransform RectTransform;

    [SerializeField]
    public float InputHintFadeSpeed = 4.0f;
    [SerializeField]
    public float FadeSpeed = 4.0f;

    private bool inputHintVisible;
    /// <summary>
    /// Cop the tooltip is showing. Hide calls for another cop are ignored, and the field is cleared
    /// only once both the hint and the details are hidden.
    /// </summary>
    private Employee cop;

    protected bool detailsVisible;

    private Vector2 fullSize;
    private float detailsVisibility;

    public void ShowInputHint(Employee cop)
    {
        gameObject.SetActive(true);
        inputHintVisible = true;
        detailsVisible = false;
    }

    public virtual void ShowDetails(Employee cop)
    {
        this.cop = cop;

        gameObject.SetActive(true);
        detailsVisible = true;
    }

    public void HideDetails(Employee cop)
    {
        if (this.cop == cop || this.cop == null)
        {
            detailsVisible = false;
            
            if(!inputHintVisible)
                this.cop = null;
        }
    }

    public void HideInputHint(Employee cop)
    {
        if (this.cop == cop || this.cop == null)
        {
            inputHintVisible = false;

            if (!detailsVisible)
                this.cop = null;
        }
    }

    public virtual void Start()
    {
        fullSize = RectTransform.sizeDelta;

        CanvasGroup.alpha = 0;
        InputHintGroup.alpha = 0;
        DetailsGroup.alpha = 0;
    }

    protected void UpdateFullTooltipSize(Vector2 newSize)
    {
        fullSize = newSize;
    }

    public virtual void Update()
    {
        // Unscaled time keeps the fades running when the time scale is zero. At FadeSpeed 4 a full
        // fade takes 0.25 s.
        if(detailsVisible)
            detailsVisibility = Mathf.Clamp01(detailsVisibility + FadeSpeed * Time.unscaledDeltaTime);
        else
            detailsVisibility = Mathf.Clamp01(detailsVisibility - FadeSpeed * Time.unscaledDeltaTime);

        DetailsGroup.alpha = detailsVisibility;
        // Squaring the visibility makes the box grow slowly at first: at 0.5 visibility it is a
        // quarter of the way from the hint size to the full size.
        RectTransform.sizeDelta = Vector2.Lerp(InputHintRect.sizeDelta, fullSize, detailsVisibility * detailsVisibility);
        
        if (inputHintVisible && !detailsVisible)
            InputHintGroup.alpha = InputHintGroup.alpha + InputHintFadeSpeed * Time.unscaledDeltaTime;
        else
            InputHintGroup.alpha = InputHintGroup.alpha - FadeSpeed * Time.unscaledDeltaTime;


        if (detailsVisible || inputHintVisible)
        {
            CanvasGroup.alpha = CanvasGroup.alpha + FadeSpeed * Time.unscaledDeltaTime;
        }
        else
        {
            CanvasGroup.alpha = CanvasGroup.alpha - FadeSpeed * Time.unscaledDeltaTime;
            if (CanvasGroup.alpha == 0.0f)
            {
                gameObject.SetActive(false);
            }
        }
    }

}
