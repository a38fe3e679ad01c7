/*
 * Eases the ScrollRect's vertical normalized position toward a target by linear interpolation.
 * time runs from 1 to 0 at 5 per second, so each scroll takes 0.2 s. Mouse wheel steps are 300
 * canvas units turned into a normalized amount. Easing pauses while a FocusGroup is set and lacks
 * focus.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SmoothScroll : MonoBehaviour, IScrollHandler
{
    private const float scrollSpeed = 5f;

	[SerializeField]
	private UIFocusGroup FocusGroup;

    private ScrollRect scroll;
    private float startV;
    private float targetV;
    private float time;
    public bool IsScrolling {  get { return time > 0f; } }

    private void Awake()
    {
        scroll = GetComponent<ScrollRect>();
    }

    public void ScrollTo(float newV)
    {
        // Starting from the current position lets a new target set mid-scroll continue without a
        // jump.
        startV = scroll.verticalNormalizedPosition;
        targetV = newV;

        time = 1f;
    }

    private void Update()
    {
        if(time <= 0f || (FocusGroup != null && !FocusGroup.HasFocus))
        {
            return;
        }

        time -= Time.deltaTime * scrollSpeed;

        if(time <= 0f)
        {
            scroll.verticalNormalizedPosition = targetV;
        }
        else
        {
            // For example, at time 0.6 the position is 40% of the way from startV to targetV.
            scroll.verticalNormalizedPosition = Mathf.Lerp(startV, targetV, 1f - time);
        }
    }

    void IScrollHandler.OnScroll(PointerEventData eventData)
    {
        // this controls how much we jump when scrolling
        var averageItemSize = 300f;
        // With content 1300 and viewport 700, the jump is 0.5. A positive wheel delta raises v,
        // toward the top.
        var jump = averageItemSize / (scroll.content.rect.height - scroll.viewport.rect.height);
        var v = scroll.verticalNormalizedPosition;
        if(eventData.scrollDelta.y > 0f)
        {
            v += jump;
        }
        else
        {
            v -= jump;
        }

        v = Mathf.Clamp01(v);
        ScrollTo(v);
    }
}
