/*
 * Copies the Glow slider into the alpha of the shared material's "_GlowColor" every frame, also in
 * edit mode, caching the shader property id once.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

[ExecuteInEditMode]
public class BlackJackScoreGlow : MonoBehaviour
{
    [SerializeField]
    private Material TextMaterial;
    [SerializeField]
    [Range(0f, 1f)]
    private float Glow = 0.5f;

    static int GlowShaderId = -1;

    private void LateUpdate()
    {
        if (GlowShaderId == -1)
        {
            GlowShaderId = Shader.PropertyToID("_GlowColor");
        }

        Color color = new Color(1f, 1f, 1f, Glow);
        TextMaterial.SetColor(GlowShaderId, color);
    }
}
