/*
 * Story scene that plays an animated computer screen, picking a font and size by language and
 * tinting the ambient light while it is enabled. ShowCoroutine resets the scroll to the top,
 * starts the Animator and waits until AnimationEnded sets a flag, and the base class treats the
 * end of that wait as the end of the scene. Update freezes the animation whenever the scene lacks
 * focus.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ComputerScene : GenericStoryScene<ComputerScene>
{
    [SerializeField] private Animator Animator;
    [SerializeField] private float DefaultSize = 50f;
    [SerializeField] private float CJKSize = 70f;
    [SerializeField] private TextMeshProUGUI[] TextBoxes;
    [SerializeField] private TMP_FontAsset DefaultFont;
    [SerializeField] private TMP_FontAsset CJKFont;
    [SerializeField] private ScrollRect Scroll;
    [SerializeField] private Color AmbientLight = Color.gray;

    private Color previousAmbientLight;
    private bool animationFinished;

    public static void Show(System.Action callback)
    {
        Show(AssetCategory.ComputerScene, callback);
    }

    protected override IEnumerator ShowCoroutine()
    {
        CustomCursor.IsVisible = true;

        Scroll.verticalNormalizedPosition = 1f;

        // Cleared before the Animator starts, since a flag left true would end the wait below at
        // once.
        animationFinished = false;
        Animator.speed = 1f;
        Animator.enabled = true;

        yield return new WaitUntil(() => animationFinished);
    }

    private void OnEnable()
    {
        // Held off here so the animation only starts once ShowCoroutine turns the Animator on.
        Animator.enabled = false;
        
        if (GameSettings.Current.Language == SystemLanguage.Chinese ||
            GameSettings.Current.Language == SystemLanguage.Japanese ||
            GameSettings.Current.Language == SystemLanguage.Korean)
        {
            SetCJKFont();
        }
        else
        {
            SetDefaultFont();
        }

        Scroll.verticalNormalizedPosition = 1f;

        // The previous ambient light is stored and restored in OnDisable, so the tint lasts only
        // while the scene is enabled.
        previousAmbientLight = RenderSettings.ambientLight;
        RenderSettings.ambientLight = AmbientLight;
    }

    private void OnDisable()
    {
        RenderSettings.ambientLight = previousAmbientLight;
    }

    [ContextMenu("Set Default Font")]
    private void SetDefaultFont()
    {
        foreach (TextMeshProUGUI text in TextBoxes)
        {
            text.font = DefaultFont;
            text.fontSize = DefaultSize;
        }
    }

    [ContextMenu("Set CJK Font")]
    private void SetCJKFont()
    {
        foreach (TextMeshProUGUI text in TextBoxes)
        {
            text.font = CJKFont;
            text.fontSize = CJKSize;
        }
    }

    private void Update()
    {
        // Speed 0 pauses the animation while something else holds focus; speed 1 resumes it.
        Animator.speed = HasFocus ? 1 : 0;
    }

    /// <summary>
    /// Sets the flag ShowCoroutine waits on; in the shown code nothing else sets it, so the scene
    /// ends only after this is called.
    /// </summary>
    public void AnimationEnded()
    {
        animationFinished = true;
    }

    [ContextMenu("Test")]
    private void Test()
    {
        TestInEditor();
    }

    [ContextMenu("Get All Text")]
    private void GetAllText()
    {
        // The true argument includes inactive children, so the font setters reach every text box.
        TextBoxes = GetComponentsInChildren<TextMeshProUGUI>(true);
    }
}
