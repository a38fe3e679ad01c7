/*
 * Shows the highlighted action's title, description and icon in a panel that fades in and out.
 * Show and Hide only set the target state; Update moves the CanvasGroup alpha toward it and
 * deactivates the panel once fully faded out.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RadialMenuActionInfo : MonoBehaviour
{
    [SerializeField] private Image Icon = null;
    [SerializeField] private TextMeshProUGUI Title = null;
    [SerializeField] private TextMeshProUGUI Description = null;
    [SerializeField] private CanvasGroup Group = null;

    private bool isVisible;
    private const float FadeSpeed = 3;

    public void Show(TacticsAction action)
    {
        Title.text = action.Title;

        if (action.AdditionalInfo != null)
        {
            // Additional info goes after a blank line in colored, smaller, bold text using
            // TextMeshPro rich-text tags.
            Description.text = $"{action.Description}<color=#cf5d28><size=80%><line-height=80%><b>\n\n{action.AdditionalInfo}";
        }
        else
        {
            Description.text = action.Description;
        }
        Icon.sprite = action.Icon;

        isVisible = true;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        // Already faded and inactive: state is forced. Otherwise only the flag is cleared and
        // Update does the fade.
        if (Group.alpha == 0 && !gameObject.activeSelf)
        {
            Group.alpha = 0;
            gameObject.SetActive(false);
            isVisible = false;
        }
        else
        {
            isVisible = false;
        }
    }

    private void Awake()
    {
        Group.alpha = 0.0f;
        isVisible = false;
    }

    private void Update()
    {
        float alpha = Group.alpha;
        if (isVisible)
        {
            // Unscaled time keeps the fade running while the game is paused; at 3 per second a
            // full fade takes about 0.33 s.
            alpha += FadeSpeed * Time.unscaledDeltaTime;
        }
        else
        {
            alpha -= FadeSpeed * Time.unscaledDeltaTime;
        }
        alpha = Mathf.Clamp01(alpha);

        Group.alpha = alpha;

        if (!isVisible && alpha == 0)
        {
            // Once inactive Update stops, so only Show brings the panel back.
            gameObject.SetActive(false);
        }
    }
}
