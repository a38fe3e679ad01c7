/*
 * Animates a gauge toward a required point total. A needle and number for the current points slide
 * along the gauge width, while a fixed marker shows the points needed. Initialize must run first,
 * because it sets the needed total, the colors and the RectTransform used for positioning.
 * SetCurrentPoints only sets a target. Each frame, Update eases the shown value toward that
 * target, and SetNeedlePosition moves the parts, recolors them and fades them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AssignmentGauge : MonoBehaviour
{
    [SerializeField]
    Color NormalColor;

    [SerializeField]
    Color ProgressColor;

    [SerializeField]
    Color ActiveColor;

    [Space]
    [SerializeField]
    RectTransform CurrentTransform;

    [SerializeField]
    TextMeshProUGUI CurrentText;

    [SerializeField]
    Image CurrentStar;

    [SerializeField]
    Image CurrentNeedle;

    [Space]
    [SerializeField]
    RectTransform NeededTransform;

    [SerializeField]
    TextMeshProUGUI NeededText;

    [SerializeField]
    Image NeededStar;

    [SerializeField]
    Image NeededNeedle;

    [Space]
    [SerializeField]
    [InspectorButton("Add", "TestAdd", false, 50f)]
    Image ButtonFill;

    int neededPoints;
    RectTransform rectTransform;
    int targetPoints;
    float animatedPoints;
    float currentNeedleAlpha;
    float currentTextAlpha;
    float neededTextBlend;

    /// <summary>
    /// Change in alpha or blend per second, so a full fade from 0 to 1 takes a quarter of a second.
    /// </summary>
    const float FadeSpeed = 4f;

    public void Initialize(int neededPoints, Assignment assignment = null)
    {
        if (assignment != null)
        {
            ActiveColor = assignment.Color;
            // With an assignment, the in-progress color sits halfway between the normal color and
            // the assignment's color.
            ProgressColor = Color.Lerp(NormalColor, ActiveColor, 0.5f);
        }

        rectTransform = transform as RectTransform;
        this.neededPoints = neededPoints;

        NeededText.text = neededPoints.ToString();
        NeededText.color = NormalColor;
        neededTextBlend = 0;

        CurrentTransform.anchoredPosition = Vector2.zero;

        var color = ProgressColor;
        color.a = 0;
        CurrentText.color = color;
        CurrentStar.color = color;
        CurrentNeedle.color = color;

        animatedPoints = targetPoints = 0;
        currentNeedleAlpha = 0;
        currentTextAlpha = 0;

        SetNeedlePosition();
    }

    public void SetCurrentPoints(int points)
    {
        targetPoints = points;
    }

    [ContextMenu("TestInitialize")]
    void TestInitialize()
    {
        Initialize(1000);
    }

    [ContextMenu("TestAdd")]
    void TestAdd()
    {
        SetCurrentPoints(targetPoints + 100);
    }

    void Update()
    {
        // Moves a quarter of the remaining distance each frame, then snaps to the target once
        // within one point. From 0 toward 100 the shown value goes 25, 43.75, 57.8 and so on.
        animatedPoints += (targetPoints - animatedPoints) * 0.25f;
        if (Mathf.Abs(animatedPoints - targetPoints) <= 1)
        {
            animatedPoints = targetPoints;
        }

        SetNeedlePosition();
    }

    void SetNeedlePosition()
    {
        int points = Mathf.CeilToInt(animatedPoints);
        float fill = Mathf.Clamp01(animatedPoints / neededPoints);

        ButtonFill.fillAmount = fill;
        CurrentTransform.anchoredPosition = new Vector2(rectTransform.rect.width * fill, 0);

        // The needed marker and the fill blend toward the active color once the target reaches the
        // required total, not the animated value. So they start turning before the needle arrives.
        if (targetPoints >= neededPoints)
        {
            neededTextBlend = Mathf.Clamp01(neededTextBlend + Time.deltaTime * FadeSpeed);
        }
        else
        {
            neededTextBlend = Mathf.Clamp01(neededTextBlend - Time.deltaTime * FadeSpeed);
        }

        var neededColor = Color.Lerp(NormalColor, ActiveColor, neededTextBlend);
        NeededText.color = neededColor;
        NeededStar.color = neededColor;
        NeededNeedle.color = neededColor;
        ButtonFill.color = Color.Lerp(ProgressColor, ActiveColor, neededTextBlend);

        var currentColor = targetPoints >= neededPoints ? ActiveColor : ProgressColor;

        // The needle fades in as soon as any point is shown. The star and number wait until the
        // points exceed a tenth of the total, for example above 100 when 1000 are needed.
        if (points > 0)
        {
            currentNeedleAlpha = Mathf.Clamp01(currentNeedleAlpha + Time.deltaTime * FadeSpeed);
        }
        else
        {
            currentNeedleAlpha = Mathf.Clamp01(currentNeedleAlpha - Time.deltaTime * FadeSpeed);
        }

        currentColor.a = currentNeedleAlpha;
        CurrentNeedle.color = currentColor;

        CurrentText.text = points.ToString();

        if (points > neededPoints * 0.1f)
        {
            currentTextAlpha = Mathf.Clamp01(currentTextAlpha + Time.deltaTime * FadeSpeed);
        }
        else
        {
            currentTextAlpha = Mathf.Clamp01(currentTextAlpha - Time.deltaTime * FadeSpeed);
        }

        currentColor.a = currentTextAlpha;
        CurrentStar.color = currentColor;
        CurrentText.color = currentColor;
    }
}
