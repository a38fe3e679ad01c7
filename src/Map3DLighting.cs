/*
 * Pushes the map's light settings every frame and on every inspector change, in the editor as well
 * as in play. It sets the sun color and its shadow quality, a global lamp color for shaders and
 * the scene ambient light, all scaled by EyeAdaptationFactor. It also gives a projector material a
 * floor on its attenuation.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class Map3DLighting : MonoBehaviour
{
    [SerializeField] private Light SunLight;
    [SerializeField] private Color SunLightColor = Color.white;
    [SerializeField] private Color LampLightColor = Color.yellow;
    [SerializeField] private Color AmbientColor = Color.gray;
    [SerializeField] private Material ProjectorMaterial;

    [SerializeField] private float EyeAdaptationFactor = 1;


    /// <summary>
    /// Shader property ids are static, so every instance shares them.
    /// </summary>
    private static int ProjectionMinHash;
    private static int LampLightColorId = -1;

    void OnValidate()
    {
        SetLightColors();
        UpdateProjectorParams();
    }

    void LateUpdate()
    {
        SetLightColors();
        UpdateProjectorParams();
    }

    private void SetLightColors()
    {
        if (SunLight != null)
        {
            SunLight.color = SunLightColor * EyeAdaptationFactor;

            // Only RGB is tested; a black sun with any alpha disables the light.
            if (SunLightColor.r == 0 && SunLightColor.g == 0 && SunLightColor.b == 0)
            {
                SunLight.enabled = false;
            }
            else
            {
                SunLight.enabled = true;
            }

            if (Application.isPlaying && GameSettings.Current != null)
            {
                // Settings are read only in play mode; FX quality below 2 turns shadows off,
                // otherwise they are soft.
                SunLight.shadows = GameSettings.Current.FXQuality < 2 ? LightShadows.None : LightShadows.Soft;
            }
        }

        if (LampLightColorId == -1)
        {
            LampLightColorId = Shader.PropertyToID("_MapLampColor");
        }
        Shader.SetGlobalColor(LampLightColorId, LampLightColor);

        RenderSettings.ambientLight = AmbientColor * EyeAdaptationFactor;
    }

    void UpdateProjectorParams()
    {
        if (ProjectorMaterial == null)
        {
            return;
        }
        // Brightness is the RGB average. The sun's color already includes the adaptation factor,
        // so it is not scaled again.
        var ambience = (AmbientColor.r + AmbientColor.g + AmbientColor.b) / 3 * EyeAdaptationFactor;
        var sun = SunLight != null ? (SunLight.color.r + SunLight.color.g + SunLight.color.b) / 3 : 0f;
        // The floor is the larger of the ambient level and the lack of sun. A mid-gray ambient
        // (0.5) with a white sun gives max(0.5, 0) = 0.5.
        var min = Mathf.Clamp01(Mathf.Max(ambience, 1f - sun));

        if (ProjectionMinHash == 0)
        {
            ProjectionMinHash = Shader.PropertyToID("_MinAttenuation");
        }
        ProjectorMaterial.SetFloat(ProjectionMinHash, min);
    }
}
