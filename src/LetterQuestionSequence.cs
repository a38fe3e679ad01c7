/*
 * Runs the letter's quiz of ten questions as one coroutine. PlaySequence shows the fog, then for
 * each question it fires animator triggers, waits fixed delays, enables both answers and polls
 * until one of the answer callbacks sets its flag. It then dissolves the word cloud texts and
 * waits for the continue button before moving on. ShowQuestion fills the picture, question and
 * answers from questionIndex, which the loop writes, so it only shows the right content while the
 * loop is on that question. fromLeft flips after each question and picks both the animator trigger
 * names and the dissolve direction.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LetterQuestionSequence : MonoBehaviour
{
    [SerializeField] public LetterToChildren Letter;
    [SerializeField] private LetterFog Fog;
    [SerializeField] private Animator Animator;
    [SerializeField] private Image Picture;
    [SerializeField] private Animator PictureAnimator;
    [SerializeField] private TMPro.TextMeshProUGUI QuestionText;
    [SerializeField] private LetterQuestionAnimation QuestionAnimation;
    [Space]
    [SerializeField] private LetterAnswer TopAnswer;
    [SerializeField] private LetterAnswer BottomAnswer;
    [SerializeField] private LetterContinueButton ContinueButton;
    
    [Space]
    [SerializeField] private Animator WordCloudAnimator;
    [SerializeField] private TMPro.TextMeshProUGUI WordCloudText1;
    [SerializeField] private TextDissolveAnimation WordCloudText1Dissolve;
    [SerializeField] private TMPro.TextMeshProUGUI WordCloudText2;
    [SerializeField] private TextDissolveAnimation WordCloudText2Dissolve;
    [SerializeField] private TMPro.TextMeshProUGUI WordCloudText3;
    [SerializeField] private TextDissolveAnimation WordCloudText3Dissolve;
    [SerializeField] private TMPro.TextMeshProUGUI WordCloudText4;
    [SerializeField] private TextDissolveAnimation WordCloudText4Dissolve;

    [SerializeField] private UIGroupNavigation Navigation;
    [SerializeField] private AudioSnapshotBlender AudioSnapshot;

    private int questionIndex = 0;
    private bool fromLeft = true;
    private bool topAnswerSelected;
    private bool bottomAnswerSelected;
    private bool ShowingOptions { get; set; }


    public IEnumerator PlaySequence()
    {
        SetFonts();
        // The audio snapshot is faded toward its target here and back to default once all
        // questions are done.
        this.AudioSnapshot.FadeToTarget(3);

        this.QuestionText.text = string.Empty;

        // Only some languages get a title font; null keeps whatever font the text already has.
        var font = LetterToChildren.GetTitleFont();
        if (font != null)
        {
            this.QuestionText.font = font;
        }

        this.gameObject.SetActive(true);
        // Answers stay disabled until the loop opens the options, so nothing can be picked during
        // the fog.
        this.TopAnswer.Interactable = false;
        this.BottomAnswer.Interactable = false;

        yield return this.Fog.ShowFog();

        // Runs from 1 to 10 inclusive, matching the 1-based asset keys such as LetterImage1 and
        // LETTER_QUESTION01.
        for (this.questionIndex = 1; this.questionIndex <= 10; this.questionIndex++)
        {
            this.Animator.SetTrigger(fromLeft ? "ShowQuestionLeft" : "ShowQuestionRight");
            yield return new WaitForSeconds(2.0f);

            this.WordCloudAnimator.SetBool("IsVisible", true);
            yield return new WaitForSeconds(2.0f);

            // Choice state from the previous question must be cleared before the answers are
            // re-enabled, or the wait below would end at once.
            this.TopAnswer.IsChosen = false;
            this.BottomAnswer.IsChosen = false;

            this.topAnswerSelected = false;
            this.bottomAnswerSelected = false;
            this.Letter.Cursor.CanBeShown = true;
            this.Letter.Cursor.ForceInactive = false;
            this.ShowingOptions = true;
            this.TopAnswer.Interactable = true;
            this.BottomAnswer.Interactable = true;

            this.Navigation.SetDirty(1);

            // Polls once per frame until OnTopAnswerSelected or OnBottomAnswerSelected sets its
            // flag.
            while (!this.topAnswerSelected && !this.bottomAnswerSelected)
            {
                yield return null;
            }

            this.ShowingOptions = false;
            this.Letter.Cursor.ForceInactive = true;

            // The trigger name combines side and chosen answer, e.g. fromLeft true with the bottom
            // answer chosen gives "ChooseBottomLeft".
            Animator.SetTrigger(fromLeft 
                ? (topAnswerSelected ? "ChooseTopLeft" : "ChooseBottomLeft") 
                : (topAnswerSelected ? "ChooseTopRight" : "ChooseBottomRight"));

            // -1 when the question came from the left; the answer callbacks use the same sign for
            // Dissolve.
            float direction = fromLeft ? -1 : 1;

            // The four dissolves run in parallel and are not awaited; the two-second wait below
            // gives them time to play.
            StartCoroutine(WordCloudText1Dissolve.PlayAnimation(new Vector2(direction * 1000, 300), 150f, new Vector3(10, 10, 45)));
            StartCoroutine(WordCloudText2Dissolve.PlayAnimation(new Vector2(direction * 1000, 300), 150f, new Vector3(10, 10, 45)));
            StartCoroutine(WordCloudText3Dissolve.PlayAnimation(new Vector2(direction * 1000, 300), 150f, new Vector3(10, 10, 45)));
            StartCoroutine(WordCloudText4Dissolve.PlayAnimation(new Vector2(direction * 1000, 300), 150f, new Vector3(10, 10, 45)));

            this.WordCloudAnimator.SetBool("IsVisible", false);

            yield return new WaitForSeconds(2.0f);
            this.Letter.Cursor.ForceInactive = false;

            yield return this.ContinueButton.WaitForContinue();

            this.Animator.SetTrigger("Exit");
            yield return new WaitForSeconds(1.0f);

            // Alternates the side the next question enters from.
            fromLeft = !fromLeft;
        }
        
        this.AudioSnapshot.FadeToDefault(3);

        this.Letter.Cursor.CanBeShown = false;
    }

    public void ShowQuestion()
    {
        // Keys come from questionIndex, e.g. 3 gives "LetterImage3" and "LETTER_QUESTION03".
        this.Picture.sprite = GameAssetBundleManager.Load<Sprite>(AssetCategory.LetterToChildren, $"LetterImage{this.questionIndex}");
        this.QuestionText.text = TextDatabase.Localize(string.Format($"LETTER_QUESTION{(this.questionIndex):00}"), true);

        var answer1 = TextDatabase.Localize(string.Format($"LETTER_ANSWER{this.questionIndex:00}_1"), true);
        var answer2 = TextDatabase.Localize(string.Format($"LETTER_ANSWER{this.questionIndex:00}_2"), true);

        this.TopAnswer.SetText(answer1);
        this.BottomAnswer.SetText(answer2);

        this.WordCloudText1.text = answer1;
        this.WordCloudText2.text = answer2;

        // The third and fourth word cloud texts repeat the two answers.
        this.WordCloudText3.text = answer1;
        this.WordCloudText4.text = answer2;

        StartCoroutine(this.QuestionAnimation.PlayAnimation());
    }

    public void OnTopAnswerSelected()
    {
        // Ignores clicks before the options are shown and repeated clicks on the same answer.
        if (this.topAnswerSelected || !this.ShowingOptions)
        {
            return;
        }

        this.topAnswerSelected = true;
        this.TopAnswer.Interactable = false;
        this.TopAnswer.IsChosen = true;
        this.BottomAnswer.Interactable = false;
        // The other answer is dissolved away in the same direction the word cloud leaves.
        this.BottomAnswer.Dissolve(fromLeft ? -1 : 1);

    }

    public void OnBottomAnswerSelected()
    {
        if (this.bottomAnswerSelected || !this.ShowingOptions)
        {
            return;
        }

        this.bottomAnswerSelected = true;
        this.BottomAnswer.Interactable = false;
        this.BottomAnswer.IsChosen = true;
        this.TopAnswer.Interactable = false;
        this.TopAnswer.Dissolve(fromLeft ? -1 : 1);
    }

    private void SetFonts()
    {
        var font = LetterToChildren.GetRegularFont();

        if (font != null)
        {
            this.WordCloudText1.font = font;
            this.WordCloudText2.font = font;
            this.WordCloudText3.font = font;
            this.WordCloudText4.font = font;
        }
    }
}
