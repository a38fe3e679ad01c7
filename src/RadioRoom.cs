/*
 * Starts loading the Map scene in the background as soon as the radio room starts, but holds back
 * its activation. When OnAnimationEnded is called, the tuning sound and screen fade out, the radio
 * music starts, and the map is allowed to activate.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RadioRoom : MonoBehaviour
{
    [SerializeField]
    private AudioSource TuningSound;

    private AsyncOperation mapLoadOperation;
	
    private void Start()
    {
        CustomCursor.FadeOut();
        mapLoadOperation = SceneManager.LoadSceneAsync("Map");
        // Until this flag is set again after the fade, the loaded scene stays inactive.
        mapLoadOperation.allowSceneActivation = false;
        mapLoadOperation.priority = 1;
    }

    public void OnAnimationEnded()
    {
        SoundEffectManager.FadeOut(TuningSound);
        MusicManager.Instance.PlayRadioMusic();
        ScreenFade.FadeOut(() =>
        {
            CustomCursor.FadeIn();
            mapLoadOperation.allowSceneActivation = true;
        });
    }
}
