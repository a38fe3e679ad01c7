/*
 * Drives a fog shader with one value from 0 to 1, which ShowFog and HideFog ramp at Speed per
 * second. SetFog moves the shader's fade vector, fades in a background only over the last quarter
 * of the range and hides the letter with pictures once the fog is full.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LetterFog : MonoBehaviour
{
    [SerializeField] private GameObject LetterWithPictures;
    [SerializeField] private Material FogMaterial;
    [SerializeField] private Material FogZoomMaterial;
    [SerializeField] private Image Background;
    [SerializeField] private Image FogLeft;
    [SerializeField] private Image FogRight;
    private Image FogZoom;
    [SerializeField] private float Speed = 1f;

    private static int FadeParametersId = -1;

    private void OnEnable()
    {
        SetFog(0f);
    }

    public IEnumerator ShowFog()
    {
        float fog = 0f;

        while (fog < 1f)
        {
            fog = Mathf.Clamp01(fog + Time.deltaTime * Speed);
            SetFog(fog);
            yield return null;
        }

        SetFog(1f);
    }

    public IEnumerator HideFog()
    {
        float fog = 1f;

        while (fog > 0f)
        {
            fog = Mathf.Clamp01(fog - Time.deltaTime * Speed);
            SetFog(fog);
            yield return null;
        }

        SetFog(0f);
    }

    private void SetFog(float value)
    {
        if (FadeParametersId == -1)
        {
            FadeParametersId = Shader.PropertyToID("_Fades");
        }

        // Value 0 gives an x of -1 and value 1 gives 0.25; y is 1 and z and w are 0.
        FogMaterial.SetVector(FadeParametersId, new Vector4(Mathf.Lerp(-1f, 0.25f, value), 1f));

        Color backgroundColor = Background.color;
        // The background stays transparent up to 0.75 and is opaque at 1; 0.875 gives alpha 0.5.
        backgroundColor.a = Mathf.Clamp01(value - 0.75f) * 4f;
        Background.color = backgroundColor;

        FogLeft.enabled = value > 0f;
        FogRight.enabled = value > 0f;
        Background.enabled = backgroundColor.a > 0f;

        // The letter stays active for any value below 1.
        LetterWithPictures.SetActive(value < 1f);
    }
}
