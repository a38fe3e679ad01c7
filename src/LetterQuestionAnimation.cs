/*
 * Reveals a TextMeshPro text from both outer edges toward its center over Duration seconds by
 * writing per-vertex alpha. PlayAnimation caches vertex positions and moves a band of width
 * FadeWidth inward each frame. SetTextAlpha asks GetAlpha for each visible character's four
 * corners: opaque outside the band, transparent inside it and a linear ramp across it.
 */
using System.Collections;
using TMPro;
using UnityEngine;

internal class LetterQuestionAnimation : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI Text;
    [SerializeField] private float FadeWidth = 100f;
    [SerializeField] private float Duration = 5f;

    private Vector3[][] vertices;
    private float textWidth;
    private float textHalfWidth;

    public IEnumerator PlayAnimation()
    {
        Color color = Text.color;
        color.a = 0f;
        Text.color = color;

        // The text stays invisible for one frame, then the mesh is rebuilt with full colour and
        // per-vertex alpha takes over.
        yield return null;

        color.a = 1f;
        Text.color = color;

        Text.ForceMeshUpdate();

        vertices = new Vector3[Text.textInfo.meshInfo.Length][];

        for (int i = 0; i < Text.textInfo.meshInfo.Length; i++)
        {
            vertices[i] = Text.textInfo.meshInfo[i].vertices;
        }

        // GetAlpha treats the text as centered on x 0, with its edges at minus and plus this half
        // width.
        textWidth = Text.mesh.bounds.size.x;
        textHalfWidth = textWidth * 0.5f;
        float start = -FadeWidth;
        float end = 0f;

        float neededX = textHalfWidth + FadeWidth;
        // Each band edge travels half the text plus the band, so the sweep lasts Duration seconds;
        // half-width 200, FadeWidth 100 and Duration 5 give 60 units per second.
        float speed = (textHalfWidth + FadeWidth) / Duration;

        while (neededX > 0f)
        {
            SetTextAlpha(start, end);
            
            float dx = Time.deltaTime * speed;

            start += dx;
            end += dx;
            neededX -= dx;

            yield return null;
        }
    }

    private void SetTextAlpha(float start, float end)
    {
        TMP_TextInfo info = Text.textInfo;
        TMP_CharacterInfo[] characters = info.characterInfo;

        for (int i = 0; i < info.characterCount; i++)
        {
            if (!characters[i].isVisible)
            {
                continue;
            }

            int meshIndex = characters[i].materialReferenceIndex;
            Color32[] colors = info.meshInfo[meshIndex].colors32;
            int vertexIndex = characters[i].vertexIndex;

            colors[vertexIndex + 0].a = GetAlpha(vertices[meshIndex][vertexIndex + 0].x, start, end);
            colors[vertexIndex + 1].a = GetAlpha(vertices[meshIndex][vertexIndex + 1].x, start, end);
            colors[vertexIndex + 2].a = GetAlpha(vertices[meshIndex][vertexIndex + 2].x, start, end);
            colors[vertexIndex + 3].a = GetAlpha(vertices[meshIndex][vertexIndex + 3].x, start, end);
        }

        Text.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
    }

    private byte GetAlpha(float x, float start, float end)
    {
        // Outside the left band, so already revealed.
        if (x < -textHalfWidth + start)
        {
            return 255;
        }

        if (x > textHalfWidth - start)
        {
            return 255;
        }

        // Between the bands' inner edges, so still hidden.
        if (x > -textHalfWidth + end && x < textHalfWidth - end)
        {
            return 0;
        }

        float fadeInter = end - start;

        // With half-width 200, start 50 and end 150, x = -100 lies in the left band: fade1 = (-50
        // + 100) / 100 = 0.5, fade2 clamps to 0, giving alpha 128.
        float fade1 = (-textHalfWidth + end - x) / fadeInter;
        float fade2 = (x - (textHalfWidth - end)) / fadeInter;

        float alpha = (Mathf.Clamp01(fade1) + Mathf.Clamp01(fade2)) * 255f;

        return (byte)Mathf.Clamp(Mathf.RoundToInt(alpha), 0, 255);
    }

    [ContextMenu("Test")]
    private void Test()
    {
        // A previous run is stopped so two sweeps never write alpha at once.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }

        coroutine = StartCoroutine(PlayAnimation());
    }

    private Coroutine coroutine;
}
