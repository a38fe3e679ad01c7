/*
 * Makes the nearest parent ScrollRect scroll, through SmoothScroll, when this item is selected, so
 * the item plus Padding comes into view. Sizes are cached and refreshed after OnEnable or when the
 * content height changes. The item's top is measured from the content top in canvas units and
 * compared with the visible band derived from verticalNormalizedPosition. The result is then
 * turned into a normalized target and snapped to an end when it falls within SnapPixels of it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollToSelectedItem : MonoBehaviour, ISelectHandler
{
    [SerializeField]
    [Tooltip("How many pixels in the top or bottom of the scroll area will be snapped when scrolling to this item.")]
    private float SnapPixels = 50f;

    [SerializeField]
    [Tooltip("How many pixels around this item sould also be visible when selected.")]
    private float Padding = 10f;

    /// <summary>
    /// This holds the item's own height, read on each scroll.
    /// </summary>
    private float h;
    private bool dataNeedsUpdate = true;
    private RectTransform rect;
    private Canvas canvas;
    private Camera uiCamera;
    private ScrollRect scroll;
    private SmoothScroll smoothScroll;
    private float hContent;
    private float hScroll;
    private float hDelta;

    void ISelectHandler.OnSelect(BaseEventData eventData)
    {
        ScrollToThis();
    }

    private void Update()
    {
        if(scroll == null)
        {
            return;
        }

        // Heights within 0.1 units count as unchanged.
        if(!AlmostTheSame(hContent, scroll.content.rect.height))
        {
            dataNeedsUpdate = true;
        }
    }

    private void OnEnable()
    {
        dataNeedsUpdate = true;
    }

    private void ScrollToThis()
    {
        UpdateScrollData();

        if(scroll == null || rect == null)
        {
            return;
        }

        // If the content is not taller than the view, there is nothing to scroll, and this also
        // avoids dividing by hDelta.
        if(hDelta <= 0f)
        {
            return;
        }

        h = rect.rect.height;

        var y = GetYRelativeToContent();

        // above
        if(IsAbove(y - Padding))
        {
            var topY = (y - Padding);
            // A normalized position of 1 is the top. With hDelta 500 and topY 100, value is 0.8.
            // The snap band is 50/500 = 0.1, so 0.8 stays, while topY 30 gives 0.94, which snaps
            // to 1.
            var value = Mathf.Clamp01(1f - topY / hDelta);
            value = SnapScrollToTop(value, hDelta);

            smoothScroll.ScrollTo(value);
        }

        // below
        else if(IsBelow(y + h + Padding))
        {
            // This is the distance from the item's padded bottom to the content bottom. With
            // hContent 1000 and a padded bottom at 900, it is 100, so with hDelta 500 the value is
            // 0.2.
            var bottomY = hContent - (y + h + Padding);            
            var value = Mathf.Clamp01(bottomY / hDelta);
            value = SnapScrollToBottom(value, hDelta);

            smoothScroll.ScrollTo(value);
        }
    }

    private void UpdateScrollData()
    {
        if(!dataNeedsUpdate)
        {
            return;
        }

        dataNeedsUpdate = false;

        rect = GetComponent<RectTransform>();
        canvas = GetComponentInParent<Canvas>();
        // worldCamera is null for a Screen Space Overlay canvas, which RectTransformUtility
        // accepts as no camera.
        uiCamera = canvas.worldCamera;
        scroll = transform.GetComponentInParent<ScrollRect>();
        if(scroll == null)
        {
            // Without a ScrollRect, the remaining cached values are not refreshed, and
            // ScrollToThis returns.
            return;
        }
        smoothScroll = transform.GetComponentInParent<SmoothScroll>();

        hContent = scroll.content.rect.height;
        hScroll = scroll.GetComponent<RectTransform>().rect.height;

        hDelta = hContent - hScroll;
    }

    private float SnapScrollToTop(float v, float hDelta)
    {
        var snap = SnapPixels / hDelta;

        if(v > 1f - snap)
        {
            v = 1f;
        }

        return v;
    }

    private float SnapScrollToBottom(float v, float hDelta)
    {
        var snap = SnapPixels / hDelta;

        if(v < snap)
        {
            v = 0f;
        }

        return v;
    }

    private float GetYRelativeToContent()
    {
        var pWorld = transform.position;
        var p1 = RectTransformUtility.WorldToScreenPoint(uiCamera, pWorld);
        var pWorld2 = scroll.content.transform.position;
        var p2 = RectTransformUtility.WorldToScreenPoint(uiCamera, pWorld2);

        var d = p2.y - p1.y;

        d /= canvas.scaleFactor;

        // The screen distance between the content pivot and the item pivot is divided by the
        // canvas scale, then half the item height is removed. This gives the item's top edge only
        // when the content pivot is at its top and the item pivot is centred vertically.
        return d - h * 0.5f;
    }

    private bool IsAbove(float y)
    {
        var v = scroll.verticalNormalizedPosition;

        // This is the content y at the top of the view. With hContent 1000, hScroll 500 and v 0.6,
        // it is 200. The extra 1 unit is tolerance.
        var lowestY = (1f - v) * (hContent - hScroll);

        return y < lowestY + 1f;
    }

    private bool IsBelow(float y)
    {
        var v = scroll.verticalNormalizedPosition;

        // This is the content y at the bottom of the view, hContent minus this value. With the
        // same numbers it is 1000 − 300 = 700.
        var lowestY = v * (hContent - hScroll);

        return y > hContent - lowestY - 1f;
    }

    private bool AlmostTheSame(float a, float b)
    {
        return Mathf.Abs(a - b) < 0.1f;
    }
}
