/*
 * Debug slider row that edits a value through a getter and a setter callback. Each frame the
 * slider is refreshed from the getter, and while this object is the selected UI element the
 * horizontal axis moves the value and pushes it through the setter. Slider drags reach the setter
 * through OnValueChanged, and the disableEvents flag keeps code-driven slider writes from echoing
 * back into it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DebugItem : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI Text;
    [SerializeField]
    private Slider Slider;
    [SerializeField]
    private GameObject TickTemplate;
    [SerializeField]
    private RectTransform TicksRoot;

    private SetValueDelegate setCallback;
    private GetValueDelegate getCallback;
    private bool disableEvents;

    public string Label
    {
        get
        {
            return Text.text;
        }

        set
        {
            Text.text = value;
        }
    }

    public delegate void SetValueDelegate(float value);
    public delegate float GetValueDelegate();

    public void AddTick(float value, Color color)
    {
        GameObject tick = GameObject.Instantiate(TickTemplate);
        tick.SetActive(true);
        tick.GetComponentInChildren<Image>().color = color;
        tick.transform.SetParent(TicksRoot);
        tick.transform.localScale = Vector3.one;
        // The value is a fraction of the track width, so 0.5 on a 200-wide root puts the tick at x
        // = 100.
        tick.GetComponent<RectTransform>().anchoredPosition = new Vector2(TicksRoot.rect.width * value, 0.0f);
    }

    public void OnSetValue(SetValueDelegate callback)
    {
        setCallback = callback;
    }

    public void OnGetValue(GetValueDelegate callback)
    {
        getCallback = callback;
    }

    private void Awake()
    {
        Slider.onValueChanged.AddListener(OnValueChanged);
        // Hides the template, so only the clones activated in AddTick are shown.
        TickTemplate.SetActive(false);
    }

    private void Update()
    {
        bool changedValue = false;
        if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
        {
            disableEvents = true;

            float value = getCallback();
            float axis = InputManager.GetAxisRaw(InputActions.Horizontal);
            // Past the 0.25 dead zone the value moves by the whole slider range per second, so a
            // range of 0 to 10 at 0.02 s per frame shifts it by 0.2.
            if (axis > 0.25f)
            {
                value += Time.deltaTime * (Slider.maxValue - Slider.minValue);
                changedValue = true;
            }
            if (axis < -0.25f)
            {
                value -= Time.deltaTime * (Slider.maxValue - Slider.minValue);
                changedValue = true;
            }

            if (changedValue)
            {
                setCallback(value);
                Slider.value = value;
            }

            disableEvents = false;
        }

        // Skipped on frames where the axis already set the slider, so the getter does not
        // overwrite that change.
        if (getCallback != null && !changedValue)
        {
            disableEvents = true;
            Slider.value = getCallback();
            disableEvents = false;
        }
    }

    private void OnValueChanged(float value)
    {
        if (disableEvents)
        {
            return;
        }
        if (setCallback != null)
        {
            setCallback(value);
        }
    }
}
