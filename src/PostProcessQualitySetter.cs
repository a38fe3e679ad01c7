/*
 * Switches effects of a post-processing profile on or off to match the FX quality setting and the
 * camera blur state. Awake caches which effects the profile had enabled, and each quality change
 * can only turn those off. OnDestroy puts the cached flags back and unregisters, so the toggling
 * does not outlive this component.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class PostProcessQualitySetter : MonoBehaviour, IGraphicsQualityListener
{
    [SerializeField]
    private PostProcessingProfile PostEffect;

    private bool antiAliasing;
    private bool depthOfField;
    private bool colorGrading;
    private bool aberration;
    private bool bloom;

    private void Awake()
    {
        antiAliasing = PostEffect.antialiasing.enabled;
        depthOfField = PostEffect.depthOfField.enabled;
        colorGrading = PostEffect.colorGrading.enabled;
        aberration = PostEffect.chromaticAberration.enabled;
        bloom = PostEffect.bloom.enabled;

        // Registered after the flags are cached, because registration calls the quality callback
        // at once, and that callback overwrites them.
        GraphicsQualityManager.RegisterListener(this);
    }

    private void OnDestroy()
    {
        RestorePostEffect();
        GraphicsQualityManager.RemoveListener(this);
    }

    void IGraphicsQualityListener.OnGraphicsQualityChanged()
    {
        // Each effect must have been enabled originally and needs FX above Minimum; anti-aliasing
        // needs FX above Medium. All effects except color grading also go off while the camera
        // blur is visible, and color grading is never used on Xbox One.
        PostEffect.colorGrading.enabled = colorGrading && Application.platform != RuntimePlatform.XboxOne && GameSettings.Current.FXQuality > QualitySetting.Minimum;
        PostEffect.depthOfField.enabled = depthOfField && CameraBlurController.IsBlurVisible == false && GameSettings.Current.FXQuality > QualitySetting.Minimum;
        PostEffect.antialiasing.enabled = antiAliasing && CameraBlurController.IsBlurVisible == false && GameSettings.Current.FXQuality > QualitySetting.Medium;
        PostEffect.chromaticAberration.enabled = aberration && CameraBlurController.IsBlurVisible == false && GameSettings.Current.FXQuality > QualitySetting.Minimum;
        PostEffect.bloom.enabled = bloom && CameraBlurController.IsBlurVisible == false && GameSettings.Current.FXQuality > QualitySetting.Minimum;
    }

    private void RestorePostEffect()
    {
        PostEffect.antialiasing.enabled = antiAliasing;
        PostEffect.depthOfField.enabled = depthOfField;
        PostEffect.colorGrading.enabled = colorGrading;
        PostEffect.chromaticAberration.enabled = aberration;
        PostEffect.bloom.enabled = bloom;
    }
}
