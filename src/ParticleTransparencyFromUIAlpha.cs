/*
 * Each frame, sets a particle material's _TintColor from UI state: it starts from the tint read at
 * Awake, or the Image color when GetColor is set, then multiplies alpha by the CanvasGroup and
 * Image alphas when they are assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParticleTransparencyFromUIAlpha : MonoBehaviour
{
    [SerializeField] CanvasGroup CanvasGroup;
    [SerializeField] Image Image;
    [SerializeField] bool GetColor;

    Material material;
    Color initialColor;
    void Awake()
    {
        // Renderer.material gives a per-renderer copy, so fading here leaves other users of the
        // material untouched.
        material = GetComponent<Renderer>().material;
        initialColor = material.GetColor("_TintColor");
    }



    void Update()
    {
        var color = initialColor;
        if (GetColor && Image != null)
        {
            color = Image.color;
        }
        if (CanvasGroup != null)
            color.a *= CanvasGroup.alpha;
        if (Image != null)
            color.a *= Image.color.a;
        material.SetColor("_TintColor", color);
    }
}
