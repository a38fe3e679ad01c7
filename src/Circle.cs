/*
 * Draws a ring on a UI Image through a per-instance material built from the given shader. It keeps
 * the rect square at Radius and pushes radius values to the shader both from OnValidate in the
 * editor and on every LateUpdate.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Circle : MonoBehaviour {
    [SerializeField] private RectTransform RectTransform;
    [SerializeField] private Image Image;
    [SerializeField] private Shader Shader;
    [SerializeField] private float Thickness = 10f;
    [SerializeField] private float Radius = 100f;
    
    [NonSerialized]
    private Material material;

	
    /// <summary>
    /// Shader property ids, looked up once and shared by all instances; zero means they have not
    /// been looked up yet.
    /// </summary>
    private static int MinRadiusId;
    private static int MaxRadiusId;
    private static int ResolutionId;
    private static int PixelSizeId;

    private const float MaxRadius = 0.99f;

    private void OnEnable() {
        InitializeMaterial();
    }

    private void OnValidate() {
        if (RectTransform != null) {
            RectTransform.sizeDelta = new Vector2(Radius, Radius);
        }

        UpdateShader();
    }

    private void LateUpdate() {
        if (RectTransform != null) {
            RectTransform.sizeDelta = new Vector2(Radius, Radius);
        }

        UpdateShader();
    }

    private void InitializeMaterial() {
        if (material != null) {
            return;
        }

        material = new Material(Shader);

        if (Image != null) {
            Image.material = material;
        }

    }

    private void UpdateShader() {
        InitializeMaterial();

        if (MinRadiusId == 0) {
            MinRadiusId = Shader.PropertyToID("_MinRadius");
            MaxRadiusId = Shader.PropertyToID("_MaxRadius");
            ResolutionId = Shader.PropertyToID("_Resolution");
            PixelSizeId = Shader.PropertyToID("_PixelSize");
        }

        // Radii are normalised with the outer radius fixed at MaxRadius, and Thickness is in
        // pixels, converted with 1/Radius. For example, Radius 100 and Thickness 10 give a pixel
        // size of 0.01 and an inner radius of 0.99 - 0.1 = 0.89.
        float shaderRadius = Radius;
        float shaderPixelSize = 1f / Radius;

        material.SetFloat(ResolutionId, shaderRadius);
        material.SetFloat(PixelSizeId, shaderPixelSize);

        material.SetFloat(MaxRadiusId, MaxRadius);
        material.SetFloat(MinRadiusId, MaxRadius - Thickness * shaderPixelSize);
    }
}
