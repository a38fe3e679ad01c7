/*
 * Story scene that runs a numbered series of questions from the text database, each with an
 * optional pair of answers. It looks up EMMA01, EMMA02 and so on and ends the scene at the first
 * missing key. When an _AShort key exists it shows two answer buttons and waits for a choice; in
 * every case it then waits for submit or a mouse click before moving to the next index.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class EmmaInterrogation : GenericStoryScene<EmmaInterrogation>
{
    private static readonly int IsVisibleHash = Animator.StringToHash("IsVisible");

    [SerializeField] private Animator QuestionAnimator;
    [SerializeField] private TextMeshProUGUI QuestionText;
    [SerializeField] private EmmaAnswerButton[] AnswerButtons;
    [SerializeField] private ListHint Hints;
    [SerializeField] private UIGroupNavigation Navigation;

    public static void Show(System.Action callback)
    {
        Show(AssetCategory.EmmaInterrogation, callback);
    }

    protected override IEnumerator ShowCoroutine()
    {
        CustomCursor.IsVisible = true;

        yield return new WaitForSeconds(1f);

        int questionIndex = 1;

        while (true)
        {
            // Two-digit padding: index 3 gives EMMA03 and index 12 gives EMMA12.
            string questionId = $"EMMA{questionIndex:00}";
            
            if (!TextDatabase.HasLocalization(questionId))
            {
                yield break;
            }

            QuestionText.text = TextDatabase.Localize(questionId);
            QuestionAnimator.SetBool(IsVisibleHash, true);

            yield return new WaitForSeconds(0.5f);

            // The _AShort key alone decides whether both answer buttons are shown.
            bool hasAnswer = TextDatabase.HasLocalization(questionId + "_AShort");
            // -1 means no choice yet; the button callbacks set 0 or 1, which ends the wait below.
            int selectedAnswer = -1;

            if (hasAnswer)
            {
                AnswerButtons[0].Initialize(
                    TextDatabase.Localize(questionId + "_AShort"),
                    TextDatabase.Localize(questionId + "_ALong"), () =>
                    {
                        selectedAnswer = 0;
                    });

                yield return new WaitForSeconds(0.1f);

                AnswerButtons[1].Initialize(
                    TextDatabase.Localize(questionId + "_BShort"),
                    TextDatabase.Localize(questionId + "_BLong"), () =>
                    {
                        selectedAnswer = 1;
                    });

                Navigation.SelectFirstItem();
                Navigation.SetDirty();
                Hints.ShowSelectHint();
                yield return new WaitWhile(() => selectedAnswer == -1);
                Hints.ShowContinueHint();
                yield return new WaitForSeconds(1f);
            }

            // Also reached for questions without answers, so the player advances with submit or a
            // left click.
            yield return new WaitUntil(() => InputManager.GetButton(InputActions.Submit) || InputManager.GetMouseButton(0));
            Hints.HideHints();

            if (hasAnswer)
            {
                // selectedAnswer is 0 or 1 here, because this branch only runs after the wait for
                // a choice.
                AnswerButtons[selectedAnswer].Exit();
                QuestionAnimator.SetBool(IsVisibleHash, false);

                yield return new WaitForSeconds(0.5f);

                // Both buttons are deactivated only after the half-second exit animation.
                AnswerButtons[0].gameObject.SetActive(false);
                AnswerButtons[1].gameObject.SetActive(false);
            }

            questionIndex++;
        }
    }

    [ContextMenu("Test")]
    private void Test()
    {
        TestInEditor();
    }
}
