/*
 * Switches the scene between two captured lighting setups, and can blend from night to day once
 * the battle reaches a set turn. Awake applies night when it is getting dark or a switch is
 * pending, else day, and disables the component if no switch is set. Update starts
 * ChangeLightCoroutine once the turn number is reached. The coroutine lerps ambient light, sun
 * colour and intensity, then applies the day data and disables the component.
 */
using UnityEngine;

public class TacticsLighting : MonoBehaviour
{
    [SerializeField] private TacticsLightingData DayLight;
    [SerializeField] private TacticsLightingData NightLight;

    [SerializeField] private float LightChangeDuration = 3.0f;

    [SerializeField] private Battle Battle;
    [SerializeField] private int SwitchToDayLightInTurns;
    private bool changingLigth;
    
    void Reset()
    {
        Battle = FindObjectOfType<Battle>();
    }

    void Awake()
    {
        if (GameManager.State.IsGettingDark || SwitchToDayLightInTurns > 0)
        {
            NightLight.Apply();
        }
        else
        {
            DayLight.Apply();
        }

        if (SwitchToDayLightInTurns == 0)
        {
            enabled = false;
        }
    }

    void Update()
    {
        if (Battle == null || !Battle.GameStarted)
            return;

        // changingLigth stops the coroutine from being started again on later frames.
        if (SwitchToDayLightInTurns == 0 || changingLigth)
            return;

        if (Battle.PhaseController.TurnNumber >= SwitchToDayLightInTurns)
        {
            changingLigth = true;
            StartCoroutine(ChangeLightCoroutine());
        }
    }

    System.Collections.IEnumerator ChangeLightCoroutine()
    {
        float time = 0;

        // t stays below 1 inside the loop, so the closing DayLight.Apply sets the exact end
        // values. The blend writes to the light held by NightLight.
        while (time < LightChangeDuration)
        {
            float t = time / LightChangeDuration;
            Color ambient = Color.Lerp(NightLight.AmbientLight, DayLight.AmbientLight, t);
            Color lightColor = Color.Lerp(NightLight.LightColor, DayLight.LightColor, t);
            float lightIntensity = Mathf.Lerp(NightLight.LightIntensity, DayLight.LightIntensity, t);

            RenderSettings.ambientLight = ambient;
            NightLight.SunLight.intensity = lightIntensity;
            NightLight.SunLight.color = lightColor;

            yield return null;
            time += Time.deltaTime;
        }

        DayLight.Apply();
        // Disabling only stops Update; the coroutine is already finishing.
        enabled = false;
    }

    [ContextMenu("Collect Day Light")]
    void CollectDayLight()
    {
        DayLight.CollectData();
    }

    [ContextMenu("Apply Day Light")]
    void ApplyDayLight()
    {
        DayLight.Apply();
    }

    [ContextMenu("Collect Night Light")]
    void CollectNightLight()
    {
        NightLight.CollectData();
    }

    [ContextMenu("Apply Night Light")]
    void ApplyNightLight()
    {
        NightLight.Apply();
    }
}

[System.Serializable]
public class TacticsLightingData
{
    public Light SunLight;
    public float LightIntensity;
    public Color LightColor;
    public Color AmbientLight;

    /// <summary>
    /// Takes the first directional light found. If there is none, a SunLight assigned earlier is
    /// kept and read instead.
    /// </summary>
    public void CollectData()
    {
        Light[] lights = Object.FindObjectsOfType<Light>();

        for (int i = 0; i < lights.Length; i++)
        {
            if (lights[i].type == LightType.Directional)
            {
                SunLight = lights[i];
                break;
            }
        }

        if (SunLight == null)
        {
            Debug.LogError("Couldn't find the sun light.");
            return;
        }
        
        LightIntensity = SunLight.intensity;
        LightColor = SunLight.color;
        AmbientLight = RenderSettings.ambientLight;
    }
    
    public void Apply()
    {
        if (SunLight == null)
        {
            Debug.LogError("not setup the light data.");
            return;
        }
        
        SunLight.intensity = LightIntensity;
        SunLight.color = LightColor;
        RenderSettings.ambientLight = AmbientLight;
    }
}
