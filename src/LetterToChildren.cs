/*
 * Story scene for the letter. ShowCoroutine hides the question sequence and continue button and
 * clears the intro text. It then slides the letter up, plays the intro writing, waits for
 * continue, starts a second letter move without waiting, and runs the question sequence to
 * completion. The static font helpers load language-specific fonts for Chinese, Japanese and
 * Korean and return null for other languages, which callers treat as keep the current font.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LetterToChildren : GenericStoryScene<LetterToChildren>
{
    [SerializeField] private AudioSource PaperSound;
    [SerializeField] private RectTransform LetterTransform;
    [SerializeField] private LetterTextAnimation IntroText;
    [SerializeField] private LetterContinueButton ContinueButton;
    [SerializeField] private LetterQuestionSequence QuestionSequence;
    [SerializeField] public RoundCursor Cursor;


    /// <summary>
    /// Hides the base Show and passes this scene's asset category to it.
    /// </summary>
    public new static void Show(System.Action callback)
    {
        GenericStoryScene<LetterToChildren>.Show(AssetCategory.LetterToChildren, callback);
    }
    
    public static TMPro.TMP_FontAsset GetRegularFont()
    {
        switch (GameSettings.Current.Language)
        {
            case SystemLanguage.Chinese:
                return GameAssetBundleManager.Load<TMPro.TMP_FontAsset>(AssetCategory.Fonts, "Chasing The Waves Snow Pen SDF");
            case SystemLanguage.Japanese:
                return GameAssetBundleManager.Load<TMPro.TMP_FontAsset>(AssetCategory.Fonts, "Dining Message SDF");
            case SystemLanguage.Korean:
                return GameAssetBundleManager.Load<TMPro.TMP_FontAsset>(AssetCategory.Fonts, "Gaegu-Regular SDF");
            default:
                return null;
        }
    }

    public static TMPro.TMP_FontAsset GetTitleFont()
    {
        switch (GameSettings.Current.Language)
        {
            case SystemLanguage.Chinese:
                return GameAssetBundleManager.Load<TMPro.TMP_FontAsset>(AssetCategory.Fonts, "NotoSansCJKsc-Black SDF");
            case SystemLanguage.Japanese:
                return GameAssetBundleManager.Load<TMPro.TMP_FontAsset>(AssetCategory.Fonts, "NotoSansCJKjp-Black SDF");
            case SystemLanguage.Korean:
                return GameAssetBundleManager.Load<TMPro.TMP_FontAsset>(AssetCategory.Fonts, "NotoSansCJKkr-Black SDF");
            default:
                return null;
        }
    }


    protected override void OnSceneOpened()
    {
        // The cursor stays hidden until the question sequence enables it.
        this.Cursor.CanBeShown = false;
    }

    protected override IEnumerator ShowCoroutine()
    {
        this.QuestionSequence.gameObject.SetActive(false);
        this.ContinueButton.Hide();
        this.IntroText.ClearAnimation();
        yield return new WaitForSeconds(1.0f);

        // Move the letter up
        yield return MoveLetter(650, 0.25f, true);

        // Show the text animating
        yield return this.IntroText.PlayAnimation(5.0f);

        // Wait to continue
        yield return this.ContinueButton.WaitForContinue();

        // Move the letter back up
        StartCoroutine(MoveLetter(750f, 0.35f, false));

        // The second letter move runs alongside the question sequence rather than before it.
        yield return this.QuestionSequence.PlaySequence();
    }

    private IEnumerator MoveLetter(float yOffset, float speed, bool playSound)
    {
        if (playSound)
        {
            PaperSound.Play();
        }

        // The offset is added to the current position, so the second move continues from where the
        // first ended.
        var startPos = (Vector3)this.LetterTransform.anchoredPosition;
        var t = 0f;

        while (t < 1f)
        {
            // speed is the fraction of the move per second, e.g. 0.25 makes it take four seconds.
            t = Mathf.Clamp01(t + Time.deltaTime * speed);
            LetterTransform.anchoredPosition = startPos + Vector3.up * Mathf.SmoothStep(0, yOffset, t);

            // Volume stays at 1 for the first half, then falls linearly to 0, e.g. t = 0.75 gives
            // 0.5.
            PaperSound.volume = 1f - Mathf.Clamp01(t - 0.5f) * 2f;
            yield return null;
        }

        PaperSound.Stop();
    }

    [ContextMenu("Test")]
    private void Test()
    {
        TestInEditor();
    }
}
