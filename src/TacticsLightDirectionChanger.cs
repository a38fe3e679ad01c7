/*
 * Rotates the scene's first found directional light from two UI sliders, one per Euler axis, and
 * shows each rounded angle as text. On enable it finds the light and copies its angles into the
 * sliders; slider events take effect only after that, and stop on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TacticsLightDirectionChanger : MonoBehaviour
{
    [SerializeField]
    private Slider SliderX;
    [SerializeField]
    private TextMeshProUGUI ValueX;
    [SerializeField]
    private Slider SliderY;
    [SerializeField]
    private TextMeshProUGUI ValueY;

    Light sunLight;
    /// <summary>
    /// Stays false when no directional light exists, so the slider callbacks never use a null
    /// sunLight.
    /// </summary>
    bool canUpdateLights;
    Vector3 rotation;

    public void OnSliderXValueChanged(float value)
    {
        if(canUpdateLights)
        {
            rotation.x = value;
            sunLight.transform.rotation = Quaternion.Euler(rotation);
            ValueX.text = Mathf.RoundToInt(value).ToString();
        }
    }

    public void OnSliderYValueChanged(float value)
    {
        if (canUpdateLights)
        {
            rotation.y = value;
            sunLight.transform.rotation = Quaternion.Euler(rotation);
            ValueY.text = Mathf.RoundToInt(value).ToString();
        }
    }

    private void OnEnable()
    {
        foreach(Light light in FindObjectsOfType<Light>())
        {
            if(light.type == LightType.Directional)
            {
                sunLight = light;
                // Runs before canUpdateLights is set, so slider events raised by assigning the
                // values are ignored rather than re-rotating the light.
                SetSliders();
                canUpdateLights = true;
                break;
            }
        }
    }

    private void OnDisable()
    {
        canUpdateLights = false;
    }

    private void SetSliders()
    {
        rotation = sunLight.transform.rotation.eulerAngles;

        while(rotation.x < 0)
            rotation.x += 360;

        while(rotation.x > 360)
            rotation.x -= 360;

        while (rotation.y < 0)
            rotation.y += 360;

        while (rotation.y > 360)
            rotation.y -= 360;

        rotation.z = 0;

        SliderX.value = rotation.x;
        ValueX.text = Mathf.RoundToInt(rotation.x).ToString();

        SliderY.value = rotation.y;
        ValueY.text = Mathf.RoundToInt(rotation.y).ToString();
    }
}
