/*
 * Draws a custom scrollbar handle for a ScrollRect each frame, sized by the ratio of viewport to
 * content height and placed by the normalized scroll position. While the handle is being dragged,
 * its layout is left alone.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComputerSceneScrollBar : MonoBehaviour
{
    [SerializeField] private RectTransform RectTransform;
    [SerializeField] private CanvasGroup BarGroup;
    [SerializeField] private RectTransform Handle;
    [SerializeField] private SmartScrollHandle ScrollHandle;
    [SerializeField] private ScrollRect Scroll;

    private void Update()
    {
        UpdateScrollbar();
    }

    private void UpdateScrollbar()
    {
        float contentHeight = Scroll.content.rect.height;
        float viewportHeight = Scroll.viewport.rect.height;

        // Content that fits shows a full-length handle and stops the bar catching clicks.
        if (contentHeight <= viewportHeight)
        {
            SetHandle(1f, 0f);
            BarGroup.blocksRaycasts = false;
        }
        else
        {
            float handleSize = viewportHeight / contentHeight;
            SetHandle(handleSize, Scroll.verticalNormalizedPosition);
            BarGroup.blocksRaycasts = true;
        }

        // Overscroll past the bottom is pulled back to 0 unless a drag is in progress.
        if (!ScrollHandle.IsDragging && Scroll.verticalNormalizedPosition < 0f)
        {
            Scroll.verticalNormalizedPosition = 0f;
        }
    }

    private void SetHandle(float handleSize, float handlePos)
    {
        if (ScrollHandle.IsDragging)
        {
            return;
        }

        // With a 400-unit bar and handleSize 0.25 the handle is 100 tall with 300 of travel; at
        // position 1 the bottom offset is 300 and the top offset 0, so the handle sits at the top.
        float barHeight = RectTransform.rect.height;
        float size = barHeight * handleSize;
        float maxHandleRange = barHeight - size;
        float topOffset = maxHandleRange * handlePos;
        float bottomOffset = maxHandleRange - topOffset;
        Handle.offsetMin = new Vector2(Handle.offsetMin.x, topOffset);
        Handle.offsetMax = new Vector2(Handle.offsetMax.x, -bottomOffset);
    }
}
