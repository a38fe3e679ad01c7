/*
 * Shows the game-over message, optionally after a story cutscene, and fades back to the main menu
 * on request.
 */
using System;
using TMPro;
using UnityEngine;

public class GameOverWindow : BaseWindowSingleton<GameOverWindow>
{
    [SerializeField]
    private TextMeshProUGUI Message;
    [SerializeField]
    private TextMeshProUGUI Description;

    public void Show(string message, string description, bool withCutscene = false)
    {
        ShowCutscene(withCutscene, () =>
        {
            Open();
            Message.text = message;
            if (Description != null)
            {
                // An empty description hides its text object instead of leaving a blank line.
                if (string.IsNullOrEmpty(description))
                {
                    Description.gameObject.SetActive(false);
                }
                else
                {
                    Description.gameObject.SetActive(true);
                    Description.text = description;
                }
            }
        });
    }

    private void ShowCutscene(bool withCutscene, Action callback)
    {
        if (!withCutscene)
        {
            callback();
            return;
        }

        // The cutscene depends on the day: before day 29 the first one plays, otherwise the
        // second.
        StorySceneObjectPlayer.Show(GameManager.State.Day < 29 ? "SGO1" : "SGO2", callback);
    }

    protected override void OnOpen()
    {
        CustomCursor.FadeIn();
        ScreenFade.FadeIn();
        base.OnOpen();
    }

    public void GoToMainMenu()
    {
        // Once the fade-out completes, the game is ended, the music stopped and the main menu
        // scene loaded.
        ScreenFade.FadeOut(delegate
        {
            GameManager.GameOver();
            MusicManager.Instance.StopMusic();
            GameLevelManager.LoadLevel("MainMenu");
        });
    }
}
