/*
 * Each frame, shows the vertical scrollbar only when the content is taller than the ScrollRect's
 * own rect, and hides it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollbarEnabler : MonoBehaviour
{
    private ScrollRect scrollrect;

    private void Awake()
    {
        scrollrect = GetComponent<ScrollRect>();
    }

    private void Update()
    {
        if (scrollrect.content.rect.height > scrollrect.GetComponent<RectTransform>().rect.height)
        {
            scrollrect.verticalScrollbar.gameObject.SetActive(true);
        }
        else
        {
            scrollrect.verticalScrollbar.gameObject.SetActive(false);
        }
    }
}
