/*
 * Food-preference tooltip that fills its text, sizes the background to the text's preferred height
 * and hands that size to the base class as the expanded size.
 */
using UnityEngine;
using TMPro;

public class CopFoodTooltip : CopTooltipBase
{
    [SerializeField]
    private RectTransform Background;

    [SerializeField]
    private TextMeshProUGUI TooltipText;

    public override void ShowDetails(Employee cop)
    {
        base.ShowDetails(cop);

        TooltipText.text = cop.FoodPreferenceText;

        float tooltipHeight = TooltipText.GetPreferredValues().y;

        Vector2 newSize = new Vector2(Background.sizeDelta.x, tooltipHeight);
        Background.sizeDelta = newSize;

        UpdateFullTooltipSize(newSize);
    }
}
