/*
 * Full-screen newspaper whose caller callback runs once when the screen closes. Every paper gets
 * the same date and a numbered localized headline. Input can close the screen only after 3.5
 * seconds, and only once it is fully open and focused.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class NewspaperScreen : BaseWindowSingleton<NewspaperScreen>
{
    [SerializeField]
    private TextMeshProUGUI[] NewspaperDates;

    [SerializeField]
    private TextMeshProUGUI[] NewspaperTitles;

    [SerializeField]
    private Animator NewspapersAnimator;

    [SerializeField]
    private Animator ContinueAnimator;

    private Action closeCallback;

    public void Show(Action closeCallback)
    {
        this.closeCallback = closeCallback;

        Open();
        Initialize();
    }

    private void Initialize()
    {
        for (int i = 0; i < NewspaperDates.Length; i++)
        {
            // The date is StartingDate plus PercyBrtotherBackFromVocationDay plus one day, and it
            // is the same for every paper.
            DateTime date = GameParametersDatabase.Instance.StartingDate.AddDays(GameParametersDatabase.Instance.PercyBrtotherBackFromVocationDay + 1);
            NewspaperDates[i].text = TextDatabase.Localize("NewspaperFreeburg") + " " + GameUtilities.DateToStringLong(date);
            NewspaperTitles[i].text = TextDatabase.Localize("NewspaperTitle" + (i + 1));

            SystemLanguage language = GameSettings.Current.Language;
            // Japanese, Chinese and Korean headlines keep normal line spacing; other languages are
            // tightened to -20.
            if (language == SystemLanguage.Japanese || language == SystemLanguage.Chinese || language == SystemLanguage.Korean)
                NewspaperTitles[i].lineSpacing = 0f;
            else
                NewspaperTitles[i].lineSpacing = -20f;
        }

        NewspapersAnimator.SetTrigger("ShowNewspapers");
        // Resets the timer that Update uses for the close delay.
        time = 0f;
    }

    private float time;
    protected override void Update()
    {
        time += Time.deltaTime;

        if (CompletelyOpen && time > 3.5f && HasFocus)
        {
            if (InputManager.GetButton(InputActions.Submit) || InputManager.GetMouseButtonDown(0))
                Close();
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        // The callback is cleared before it runs, so it fires once per Show even if the close
        // happens again.
        Action callback = closeCallback;
        closeCallback = null;
        if (callback != null)
            callback();
    }

    /// <summary>
    /// Opens with no callback, which OnClose allows.
    /// </summary>
    [ContextMenu("Test")]
    private void Test()
    {
        Show(null);
    }
}
