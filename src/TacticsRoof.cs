/*
 * Fades a roof in and out over time and toggles its renderers at the end points. SetVisibility
 * records the target, and Update moves alpha toward 1 or 0 by FadeSpeed per second, passing it to
 * UpdateAlpha. UpdateAlpha applies alpha to material colours and switches the render queue between
 * 2000 at full opacity and 3010 while faded, while SetVisiblityForObjects enables or disables
 * ObjectsToDisable and swaps shadow casters between two-sided and shadows-only. Awake records the
 * starting alpha of each FadeMaterials entry so fades scale it and OnDestroy restores it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class TacticsRoof : MonoBehaviour
{
    [SerializeField]
    private MeshRenderer[] ObjectsToDisable;

    [SerializeField]
    private MeshRenderer[] ShadowCasters;

    [SerializeField]
    private Material[] FadeMaterials;

    [SerializeField]
    private GameObject[] ObjectsToDisableOnFullTransparency;

    public bool IsVisible { get; private set; }

    [SerializeField]
    private float FadeSpeed = 1f;
    private float alpha = 1f;
    /// <summary>
    /// -1 never equals a valid alpha, so the first UpdateAlpha call is never skipped.
    /// </summary>
    private float previousAlpha = -1f;
    /// <summary>
    /// Stays null when FadeMaterials is empty; UpdateAlpha and OnDestroy check for that.
    /// </summary>
    private List<float> fadeMaterialAlphas;

    public void SetVisibility(bool visible)
    {
        if (IsVisible == visible)
        {
            return;
        }

        IsVisible = visible;
        // Showing enables renderers at once so the fade-in is seen; hiding leaves them enabled
        // until Update's fade reaches zero.
        if (IsVisible) // Start with invisible. No need to disable Renderer.enable
        {
            SetVisiblityForObjects();
        }
    }

    private void Awake()
    {
        IsVisible = true;
        alpha = 1f;

        // fadeMaterialAlphas is still null here, so this first call leaves FadeMaterials
        // untouched.
        UpdateAlpha(1f);
        SetVisiblityForObjects();

        // Remember the alpha value of materials. We use float instead of alpha diretly because color property gives float value
        if (FadeMaterials.Length > 0)
        {
            fadeMaterialAlphas = new List<float>();
            for (int i = 0; i < FadeMaterials.Length; i++)
            {
                fadeMaterialAlphas.Add(FadeMaterials[i].color.a);
            }
        }
    }

    private void Update()
    {
        // Early out to avoid update
        if (IsVisible && alpha == 1f || !IsVisible && alpha == 0f)
        {
            return;
        }

        if (IsVisible)
        {
            // With FadeSpeed 1 a full fade takes about one second, for example about 0.0167 per
            // frame at 60 frames per second.
            alpha += Time.deltaTime * FadeSpeed;
            if (alpha < 1f)
            {
                UpdateAlpha(alpha);
            }
            else
            {
                alpha = 1f;
                UpdateAlpha(alpha);
                SetVisiblityForObjects();
            }
        }
        else
        {
            alpha -= Time.deltaTime * FadeSpeed;
            if (alpha > 0f)
            {
                UpdateAlpha(alpha);
            }
            else
            {
                alpha = 0f;
                UpdateAlpha(0f);
                IsVisible = false;
                SetVisiblityForObjects();
            }
        }
    }

    private void UpdateAlpha(float alpha)
    {
        // No changes
        if (previousAlpha == alpha)
        {
            return;
        }

        previousAlpha = alpha;

        for (int i = 0; i < ObjectsToDisableOnFullTransparency.Length; i++)
        {
            // These objects stay active while any opacity remains and are switched off only at
            // exactly 0.
            ObjectsToDisableOnFullTransparency[i].SetActive(alpha > 0);
        }

        for (int i = 0; i < ObjectsToDisable.Length; i++)
        {
            MeshRenderer renderer = ObjectsToDisable[i];
            // Reading renderer.materials gives this renderer its own material instances, so these
            // edits affect only this roof.
            for (int j = 0; j < renderer.materials.Length; j++)
            {
                Material mat = renderer.materials[j];
                mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, alpha);

                if (alpha == 1f)
                {
                    // 2000 is the opaque geometry queue; 3010 sits in the transparent range so
                    // faded materials draw after opaque ones.
                    mat.renderQueue = 2000;
                }
                else
                {
                    mat.renderQueue = 3010;
                }
            }
        }

        for (int i = 0; i < ShadowCasters.Length; i++)
        {
            MeshRenderer renderer = ShadowCasters[i];
            for (int j = 0; j < renderer.materials.Length; j++)
            {
                Material mat = renderer.materials[j];
                // At alpha 0 these materials keep 0.02.
                mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, Mathf.Max(alpha, 0.02f)); // Make shadows visible a little even if the object is invisible

                if (alpha == 1f)
                {
                    mat.renderQueue = 2000;
                }
                else
                {
                    mat.renderQueue = 3010;
                }
            }
        }

        if (fadeMaterialAlphas != null)
        {
            for (int i = 0; i < fadeMaterialAlphas.Count; i++)
            {
                Color color = FadeMaterials[i].color;
                // Scales the recorded alpha, so an original 0.8 at fade 0.5 becomes 0.4.
                color.a = fadeMaterialAlphas[i] * alpha;
                FadeMaterials[i].color = color;

                if (alpha == 1f)
                {
                    FadeMaterials[i].renderQueue = 2000;
                }
                else
                {
                    FadeMaterials[i].renderQueue = 3010;
                }
            }
        }
    }

    private void OnDestroy()
    {
        // Restore the original alpha values of the materials
        if (fadeMaterialAlphas != null)
        {
            for (int i = 0; i < fadeMaterialAlphas.Count; i++)
            {
                // Skips materials already destroyed during teardown.
                if (FadeMaterials[i] == null)
                {
                    continue;
                }
                Color color = FadeMaterials[i].color;
                color.a = fadeMaterialAlphas[i];
                FadeMaterials[i].color = color;
            }
        }
    }

    private void SetVisiblityForObjects()
    {
        for (int i = 0; i < ObjectsToDisable.Length; i++)
        {
            ObjectsToDisable[i].enabled = IsVisible;
        }

        for (int i = 0; i < ShadowCasters.Length; i++)
        {
            // A hidden roof still casts shadows through ShadowsOnly.
            ShadowCasters[i].shadowCastingMode = IsVisible ? ShadowCastingMode.TwoSided : ShadowCastingMode.ShadowsOnly;
        }
    }

    /// <summary>
    /// Hide and Show, from the inspector context menu, set the end state directly without touching
    /// alpha.
    /// </summary>
    [ContextMenu("Hide")]
    private void Hide()
    {
        IsVisible = false;
        SetVisiblityForObjects();
    }

    [ContextMenu("Show")]
    private void Show()
    {
        IsVisible = true;
        SetVisiblityForObjects();
    }
}
