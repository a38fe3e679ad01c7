/*
 * Reveals the TextMeshPro text as a moving fade band. ClearAnimation sets the regular font and
 * hides every visible character by zeroing its vertex alpha, so it must run before PlayAnimation.
 * PlayAnimation then slides a window of FadeCharacters across the characters in equal steps over
 * the given duration: characters behind it are opaque, ahead of it transparent, and inside it
 * graded. The writing sound plays during the reveal and starts fading out one second before the
 * last step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TMPro;


public class LetterTextAnimation : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI Text;
    [SerializeField] private AudioSource WritingSound;
    [SerializeField] private int FadeCharacters = 20;

    private const float soundFadeOutDuration = 1.0f;

    private bool fadingSound;

    public void ClearAnimation()
    {
        var regularFont = LetterToChildren.GetRegularFont();

        if (regularFont != null)
        {
            this.Text.font = regularFont;
        }

        // Rebuilds the mesh so textInfo reflects the new font before its colors are edited.
        this.Text.ForceMeshUpdate();

        var textInfo = this.Text.textInfo;

        for (var i = 0; i < textInfo.characterCount; i++)
        {
            var charInfo = textInfo.characterInfo[i];

            if (!charInfo.isVisible)
            {
                continue;
            }

            var materialIndex = charInfo.materialReferenceIndex;
            var colors = textInfo.meshInfo[materialIndex].colors32;
            var vertexIndex = charInfo.vertexIndex;

            // Each visible character is a quad, so all four of its vertices get the alpha.
            colors[vertexIndex].a = 0;
            colors[vertexIndex + 1].a = 0;
            colors[vertexIndex + 2].a = 0;
            colors[vertexIndex + 3].a = 0;
        }

        this.Text.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
    }

    public IEnumerator PlayAnimation(float duration = 5.0f)
    {
        this.WritingSound.Play();

        // The band needs FadeCharacters extra steps to pass the last character; e.g. 80
        // characters, 20 fade and 5 seconds give 100 steps of 0.05 seconds.
        var loopCount = this.Text.textInfo.characterCount + FadeCharacters;
        var wait = new WaitForSeconds(duration / loopCount);

        // Initialize the effect
        var firstVisibleIndex = -FadeCharacters;
        // The window starts FadeCharacters before the first character, so on the first step
        // character 0 sits at its transparent end.
        var lastVisibleIndex = 0;

        this.fadingSound = false;
        // With the numbers above, 100 - ceil(1 / 0.05) = 80, so the sound starts fading on the
        // last 20 steps, about one second.
        var fadeOutIndex = loopCount - Mathf.CeilToInt(soundFadeOutDuration / (duration / loopCount));

        for (var i = 0; i < loopCount; i++)
        {
            this.SetTextAlpha(firstVisibleIndex, lastVisibleIndex);
            firstVisibleIndex++;
            lastVisibleIndex++;

            // The flag keeps a single fade coroutine from being started more than once.
            if (i >= fadeOutIndex && !fadingSound)
            {
                this.fadingSound = true;
                StartCoroutine(this.FadeOutSound());
            }

            yield return wait;
        }
    }

    private IEnumerator FadeOutSound()
    {
        var speed = 1 / soundFadeOutDuration;
        // Volume drops by 1 / soundFadeOutDuration per second until it reaches zero.
        while (this.WritingSound.volume > 0)
        {
            this.WritingSound.volume -= Time.deltaTime * speed;
            yield return null;
        }
    }

    private void SetTextAlpha(int firstVisibleIndex, int lastVisibleIndex)
    {
        var textInfo = Text.textInfo;

        for (var i = 0; i < textInfo.characterCount; i++)
        {
            var charInfo = textInfo.characterInfo[i];

            if (!charInfo.isVisible)
            {
                continue;
            }

            var materialIndex = charInfo.materialReferenceIndex;
            var colors = textInfo.meshInfo[materialIndex].colors32;
            var vertexIndex = charInfo.vertexIndex;

            var alpha = GetAlpha(i, firstVisibleIndex, lastVisibleIndex, textInfo.characterCount);

            colors[vertexIndex].a = alpha;
            colors[vertexIndex + 1].a = alpha;
            colors[vertexIndex + 2].a = alpha;
            colors[vertexIndex + 3].a = alpha;
        }

        Text.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
    }

    private byte GetAlpha(int index, int firstFadeIndex, int lastFadeIndex, int characterCount)
    {
        // Characters the window has already passed stay fully shown.
        if (index < firstFadeIndex)
        {
            return 255;
        }

        if (index > lastFadeIndex)
        {
            return 0;
        }
        else
        {
            {
                // Inside the window alpha falls linearly from 255 at its first index to 0 at its
                // last; e.g. first 10, last 30, index 20 gives 255 - 127 = 128.
                var alpha = 255 - (((index - firstFadeIndex) * 255) / ((lastFadeIndex - firstFadeIndex)));
                return (byte)Mathf.Clamp(alpha, 0, 255);
            }
        }
    }
}
