/*
 * Drives one slot of the radial menu: its icon, background, enabled look and an animated
 * hit-chance ring. RadialMenu calls Initialize to bind an action and its highlight and click
 * callbacks, or sets IsEmpty to blank the slot. Select pushes the button into the EventSystem
 * selection, and pointer hover reports back through the highlight callback. A click passes through
 * several guards and reaches the menu at most once per Initialize.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RadialMenuItem : MonoBehaviour, IPointerEnterHandler
{
    public TacticsAction Action { get; private set; }

    public bool IsEmpty
    {
        get => isEmpty;
        set
        {
            isEmpty = value;

            // The flag is still stored when the slot is inactive, but the button and animator
            // updates are skipped.
            if (!gameObject.activeInHierarchy) return;

            Button.interactable = !value;
            Animator.SetBool(IsEmptyHash, value);
            Animator.SetBool(IsRedHash, !value);

            if (isEmpty) 
            {
                Background.sprite = NormalBackground;
                Chance.enabled = false;
                ChanceFill.enabled = false;
                ChancePoint.gameObject.SetActive(false);
            }
        }
    }

    public bool IsActive
    {
        get => isActive;
        set
        {
            isActive = value;
            Animator.SetBool(IsActiveHash, value);
        }
    }

    [SerializeField] private Animator Animator = null;
    [SerializeField] private Button Button = null;
    [SerializeField] private Image Icon = null;
    [SerializeField] private RectTransform IconRectTransform = null;
    [SerializeField] private Image Background = null;
    [SerializeField] private Sprite NormalBackground = null;
    [SerializeField] private Sprite SubActionBackground = null;

    [SerializeField] private Image Chance = null;
    [SerializeField] private Image ChanceFill = null;
    [SerializeField] private RectTransform ChancePoint = null;

    private bool isEmpty;
    private bool isActive;

    private System.Action<RadialMenuItem> highlightCallback;
    private System.Action<RadialMenuItem> clickCallback;

    /// <summary>
    /// Read only for its CompletelyOpen flag, so clicks made during opening are refused.
    /// </summary>
    private RadialMenu radialMenu;
    /// <summary>
    /// Created once and reused for every Select call.
    /// </summary>
    private BaseEventData selectEvent;
    private bool clicked;

    private static int IsEmptyHash = Animator.StringToHash("IsEmpty");
    private static int IsRedHash = Animator.StringToHash("IsRed");
    private static int IsActiveHash = Animator.StringToHash("IsActive");
    private static int IsSelected = Animator.StringToHash("IsSelected");

    private void Reset()
    {
        Animator = GetComponent<Animator>();
        Button = GetComponent<Button>();
    }
    
    public void Initialize(RadialMenu radialMenu, TacticsAction action, System.Action<RadialMenuItem> highlightCallback, System.Action<RadialMenuItem> clickCallback)
    {
        Action = action;
        IsEmpty = false;
        Animator.SetBool(IsSelected, false);

        this.radialMenu = radialMenu;
        this.clickCallback = clickCallback;
        this.highlightCallback = highlightCallback;

        clicked = false;

        Button.interactable = true;

        // A disabled action still fills the slot but shows as inactive, and OnClick refuses it.
        IsActive = action.IsEnabled;

        if (action.Icon != null)
        {
            Icon.sprite = action.Icon;
            Animator.SetBool(IsRedHash, action.ShouldBeRed);
        }

        // Perks use the sub-action background and a smaller 55-unit icon; everything else uses 74.
        if (action.ActionType == TacticsActions.Perks)
        {
            Background.sprite = SubActionBackground;
            IconRectTransform.sizeDelta = new Vector2(55, 55);
        }
        else
        {
            Background.sprite = NormalBackground;
            IconRectTransform.sizeDelta = new Vector2(74, 74);
        }

        Chance.enabled = action.ChanceVisible;
        ChanceFill.enabled = action.ChanceVisible;
        ChancePoint.gameObject.SetActive(action.ChanceVisible);

        if (action.ChanceVisible)
        {
            // The chance ring animates at an 82-unit radius after a 0.33 s delay.
            StartCoroutine(AnimateChanceUI(ChanceFill, ChancePoint, 82f, action.Chance, 0.33f));
        }
    }

    public void Select()
    {
        // Setting the EventSystem selection and also calling OnSelect makes the button show its
        // selected state straight away.
        EventSystem.current.SetSelectedGameObject(Button.gameObject);
        if (selectEvent == null)
        {
            selectEvent = new BaseEventData(EventSystem.current);
        }
        Button.OnSelect(selectEvent);
    }

    private void OnClick()
    {
        // clicked, together with nulling the callback, lets only one click through per Initialize.
        if (clicked || IsEmpty || !IsActive || !radialMenu.CompletelyOpen)
            return;

        clicked = true;
        Animator.SetBool(IsSelected, true);

        var cb = clickCallback;
        clickCallback = null;
        cb?.Invoke(this);
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        if (IsEmpty)
            return;

        highlightCallback?.Invoke(this);
    }

    const float speed = 2;
    /// <summary>
    /// Loops for as long as the coroutine lives: it resets the ring, waits until the fill is
    /// active, waits out the delay, plays the fill, then waits until the fill is hidden so the next
    /// showing replays it.
    /// </summary>
    public static IEnumerator AnimateChanceUI(Image fill, RectTransform point, float distance, float chance, float delay = 0)
    {
        // For any positive chance up to 1, speed / chance is at least 2 and is clamped to 2, so
        // the fill takes 0.5 s; only chance above 1 slows it, for example chance 4 gives 0.5 and a
        // 2 s fill.
        float scale = Mathf.Clamp(speed / chance, 0.1f, speed);

        while (true)
        {
            fill.fillAmount = 0;
            point.localScale = Vector3.zero;
            point.anchoredPosition = Vector3.down * distance;

            while (!fill.gameObject.activeInHierarchy)
                yield return null;

            float remainingDelay = delay;
            while (remainingDelay > 0)
            {
                remainingDelay -= Time.deltaTime;
                yield return null;
            }

            float time = 0;
            while (fill.gameObject.activeInHierarchy && time < 1)
            {
                time += Time.deltaTime * scale;

                if (time < 0.33333334f)
                {
                    // In the first third the point grows from 0 to 1.5 scale, since 1/3 times 3
                    // times 1.5 is 1.5.
                    point.localScale = Vector3.one * time * 3 * 1.5f;
                }
                else
                {
                    // The last two thirds remap to t from 0 to 1: the fill eases to half the
                    // chance, the point shrinks back to scale 1 and orbits clockwise from the
                    // bottom; chance 0.5 ends at a 0.25 fill and a 90-degree turn.
                    float t = (time - 0.33333334f) / 0.6666667f;
                    float angle = Mathf.SmoothStep(0f, chance * 0.5f, t);
                    point.localScale = Vector3.one * Mathf.Lerp(1.5f, 1f, t);
                    fill.fillAmount = angle;
                    point.anchoredPosition = Quaternion.Euler(0, 0, -360 * angle) * Vector3.down * distance;
                }
                yield return null;
            }

            while (fill.gameObject.activeInHierarchy)
            {
                yield return null;
            }
        }
    }
}
