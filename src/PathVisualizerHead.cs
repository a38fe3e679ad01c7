/*
 * Fades a ghost cop figure, its outline and its cover sprites in and out. Show activates the
 * object, sets isVisible, creates or recolours a white outline, and turns on the full or half
 * sprite for each side. Hide only clears the flag. Update moves alpha toward 1 or 0, writes it to
 * the figure's material instances, the outline and all eight cover sprites, and deactivates the
 * object and drops the outline once alpha reaches 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathVisualizerHead : MonoBehaviour
{
    [SerializeField]
    private Renderer[] Renderers;

    [SerializeField]
    private Transform CoversRoot;

    [SerializeField]
    private SpriteRenderer FullCoverLeft;

    [SerializeField]
    private SpriteRenderer FullCoverRight;

    [SerializeField]
    private SpriteRenderer FullCoverFront;

    [SerializeField]
    private SpriteRenderer FullCoverBack;

    [SerializeField]
    private SpriteRenderer HalfCoverLeft;

    [SerializeField]
    private SpriteRenderer HalfCoverRight;

    [SerializeField]
    private SpriteRenderer HalfCoverFront;

    [SerializeField]
    private SpriteRenderer HalfCoverBack;

    /// <summary>
    /// Alpha changes by 5 per second, so a full fade in or out takes 0.2 seconds.
    /// </summary>
    private float FadeInSpeed = 5;
    private float FadeOutSpeed = 5;

    private Color color;
    private bool isVisible;
    private float alpha;
    private OutlineEffect outline;
    private List<Material> materials = new List<Material>();

    public void Show(UnitCover cover, int x, int y, bool allFullCover)
    {
        gameObject.SetActive(true);

        isVisible = true;

        if(outline == null)
        {
            outline = OutlineEffectManager.SetOutline(gameObject, null, new Color(1,1,1,alpha), true);
        }
        else
        {
            outline.Color = new Color(1, 1, 1, alpha);
        }

        UpdateCoverMeshes(cover, x, y, allFullCover);
    }

    private void UpdateCoverMeshes(UnitCover cover, int x, int y, bool allFullCover)
    {
        // Resetting the world rotation keeps the cover sprites aligned with the grid, whatever
        // forward direction PathVisualizer gave the head.
        CoversRoot.rotation = Quaternion.identity;

        CoverTypes leftCover = cover.GetCoverInLeft(x, y);
        // With allFullCover, half cover is shown as full on that side, while a side with no cover
        // stays empty; the same rule repeats for right, front and back.
        if(allFullCover && leftCover != CoverTypes.None)
        {
            leftCover = CoverTypes.Full;
        }

        FullCoverLeft.gameObject.SetActive(leftCover == CoverTypes.Full);
        HalfCoverLeft.gameObject.SetActive(leftCover == CoverTypes.Half);

        CoverTypes rightCover = cover.GetCoverInRight(x, y);
        if (allFullCover && rightCover != CoverTypes.None)
        {
            rightCover = CoverTypes.Full;
        }
        FullCoverRight.gameObject.SetActive(rightCover == CoverTypes.Full);
        HalfCoverRight.gameObject.SetActive(rightCover == CoverTypes.Half);

        CoverTypes frontCover = cover.GetCoverInFront(x, y);
        if (allFullCover && frontCover != CoverTypes.None)
        {
            frontCover = CoverTypes.Full;
        }
        FullCoverFront.gameObject.SetActive(frontCover == CoverTypes.Full);
        HalfCoverFront.gameObject.SetActive(frontCover == CoverTypes.Half);

        CoverTypes backCover = cover.GetCoverInBack(x, y);
        if (allFullCover && backCover != CoverTypes.None)
        {
            backCover = CoverTypes.Full;
        }
        FullCoverBack.gameObject.SetActive(backCover == CoverTypes.Full);
        HalfCoverBack.gameObject.SetActive(backCover == CoverTypes.Half);
    }

    public void Hide()
    {
        if (!isVisible)
        {
            return;
        }

        isVisible = false;
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor; it fills Renderers
    /// from the children.
    /// </summary>
    private void Reset()
    {
        Renderers = GetComponentsInChildren<Renderer>();
    }

    private void Start()
    {
        // The base colour comes from the first renderer's shared material, so Renderers needs at
        // least one entry.
        color = Renderers[0].sharedMaterial.color;

        for (int i = 0; i < Renderers.Length; i++)
        {
            // Renderer.materials gives per-renderer material instances, so changing their colour
            // affects only this figure.
            materials.AddRange(Renderers[i].materials);
        }
    }

    private void Update()
    {
        if (isVisible)
        {
            alpha = Mathf.Clamp01(alpha + Time.deltaTime * FadeInSpeed);
        }
        else
        {
            alpha = Mathf.Clamp01(alpha - Time.deltaTime * FadeOutSpeed);
            // At zero alpha the outline is cleared and set to null, and Show creates a new one on
            // its next call.
            if (alpha == 0)
            {
                outline.ClearOutline();
                outline = null;
                gameObject.SetActive(false);
            }
        }

        color.a = alpha;

        for (int i = 0; i < materials.Count; i++)
        {
            materials[i].color = color;
        }

        if(outline != null)
        {
            outline.Color = new Color(1, 1, 1, alpha);
        }

        SetCoverAlpha();
    }

    private void SetCoverAlpha()
    {
        Color color = new Color(1, 1, 1, alpha);

        FullCoverLeft.color = color;
        FullCoverRight.color = color;
        FullCoverFront.color = color;
        FullCoverBack.color = color;

        HalfCoverLeft.color = color;
        HalfCoverRight.color = color;
        HalfCoverFront.color = color;
        HalfCoverBack.color = color;
    }
}
