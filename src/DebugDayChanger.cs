/*
 * Debug control that picks a game day with Add and Subtract, shows it in a label, and on Apply
 * fades out, jumps the game state to that day, reloads the current scene and fades back in. The
 * shown day follows GameManager.State.Day at Start, after each scene load and on UpdateValue, but
 * only once the game is initialized.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DebugDayChanger : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI ValueText;
    private int day = 1;

    public void Add()
    {
        day++;
        // Keeps day between 1 and NumDays; with NumDays 5, Add at 5 gives 6, which is clamped back
        // to 5.
        day = Mathf.Clamp(day, 1, GameParametersDatabase.Instance.NumDays);
        UpdateText();
    }

    public void Subtract()
    {
        day--;
        day = Mathf.Clamp(day, 1, GameParametersDatabase.Instance.NumDays);
        UpdateText();
    }

    public void Apply()
    {
        if (!GameManager.GameInitialized)
        {
            return;
        }

        ScreenFade.FadeOut(delegate
        {
            MusicManager.Instance.StopMusic(0.0f);
            // In the DayStart scene the jump goes one day earlier, so choosing 3 passes 2.
            if (SceneManager.GetActiveScene().name == "DayStart")
            {
                GameManager.JumpToDay(day - 1);
            }
            else
            {
                GameManager.JumpToDay(day);
            }

            if (SceneManager.GetActiveScene().name == "Map")
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }
            else
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }

            ScreenFade.FadeIn();
        });
    }

    public void UpdateValue()
    {
        if (!GameManager.GameInitialized)
        {
            return;
        }

        day = GameManager.State.Day;
        UpdateText();
    }

    private void Start()
    {
        // Subscribed before the initialization check, so later scene loads still refresh the
        // label.
        SceneManager.sceneLoaded += SceneLoaded;
        if (!GameManager.GameInitialized)
        {
            return;
        }

        day = GameManager.State.Day;
        UpdateText();
    }

    private void OnDestroy()
    {
        // Removes the handler from the static event so it stops calling this destroyed component.
        SceneManager.sceneLoaded -= SceneLoaded;
    }
    
    private void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (!GameManager.GameInitialized)
        {
            return;
        }

        day = GameManager.State.Day;
        UpdateText();
    }

    private void UpdateText()
    {
        ValueText.text = day.ToString();
    }
}
