/*
 * Eases a list item's height toward a target size plus a selection boost. A shadow overlay darkens
 * the part the next item overlaps and is hidden for the last sibling.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapListItem : ListUIItem
{
    [SerializeField]
    protected Animator Animator;

    public bool HasMiHeight { get; protected set; }

    [SerializeField]
    private LayoutElement Layout;

    [SerializeField]
    private RectTransform ShadowOverlay;

    [SerializeField]
    private Image ShadowOverlayImage;

    private float selectionFactor;

    public const float itemHeight = 140;

    private float time = 0;

    private const float shadowSize = 0.2f;

    private float targetSize = 1f;
    private float size = 1f;

    private bool shadowOverlayEnabled = true;

    /// <summary>
    /// Sizes of 1 or more pass through unchanged; smaller ones are clamped to 0 to 0.8. Example:
    /// 0.9 becomes 0.8, while 0.5 stays 0.5.
    /// </summary>
    public void SetListElementSize(float size)
    {
        targetSize = size;
        if (targetSize < 1f)
        {
            targetSize = Mathf.Clamp(targetSize, 0f, 1f - shadowSize);
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    private void LateUpdate()
    {
        time += Time.deltaTime;
        // Moves 10% of the remaining gap each frame, so the easing speed depends on the frame
        // rate.
        size = Mathf.Lerp(size, targetSize, 0.1f);

        if (IsSelected)
        {
            // Selection ramps in or out at 3 per second, reaching full in about a third of a
            // second.
            selectionFactor += Time.deltaTime * 3f;
        }
        else
        {
            selectionFactor -= Time.deltaTime * 3f;
        }
        selectionFactor = Mathf.Clamp(selectionFactor, 0f, 1f);

        // Example: size 0.5 with selection 0.2 gives 0.7, a min height of 98.
        float actualSize = Mathf.Clamp(size + selectionFactor, 0f, 1f);
        // The height follows the size-scaled item height each frame; the restore below keeps it
        // at that value.
        Layout.minHeight = actualSize * itemHeight;

        // Restore mi height
        if (HasMiHeight && Layout.minHeight < actualSize * itemHeight && time > 1)
        {
            Layout.minHeight = actualSize * itemHeight;
        }

        // Shadow overlay
        UpdateShadowOverlay(actualSize);
    }

    private void UpdateShadowOverlay(float size)
    {
        bool isLast = transform.parent == null || transform.GetSiblingIndex() == transform.parent.childCount - 1;
        if (isLast)
        {
            SetShadowOverlay(false);
        }
        else
        {
            if (size < 1f)
            {
                SetShadowOverlay(true);
                // Example at size 0.6: the factor is 0.4, which pulls the overlay's top edge in by
                // 56, and alpha (1 − 0.6) × 4 = 1.6 clamps to 1.
                float shadowOverlayFactor = Mathf.Clamp(size - shadowSize, 0f, 1f - shadowSize);
                float shadowOverlappingSize = shadowOverlayFactor * itemHeight;
                ShadowOverlay.offsetMax = new Vector2(0f, -shadowOverlappingSize);
                ShadowOverlayImage.color = new Color(0, 0, 0, Mathf.Clamp01((1f - size) * 4f));
            }
            else
            {
                SetShadowOverlay(false);
            }
        }
    }

    private void SetShadowOverlay(bool enabled)
    {
        // Caches the state so SetActive runs only on a change; the cache starts true, so the first
        // disable takes effect.
        if (enabled == this.shadowOverlayEnabled)
        {
            return;
        }
        this.shadowOverlayEnabled = enabled;
        ShadowOverlay.gameObject.SetActive(enabled);
    }

    /// <summary>
    /// Editor context-menu helper that fills the serialized references from this object and its
    /// Root/OverlayShadow child.
    /// </summary>
    [ContextMenu("Get Components")]
    private void GetNeededComponents()
    {
        Layout = GetComponent<LayoutElement>();
        Animator = GetComponent<Animator>();
        var overlayShadow = transform.Find("Root/OverlayShadow");
        if (overlayShadow != null)
        {
            ShadowOverlay = overlayShadow.GetComponent<RectTransform>();
            ShadowOverlayImage = overlayShadow.GetComponent<Image>();
        }
    }
}
