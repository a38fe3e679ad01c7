/*
 * Shows the player's money in the top panel and animates each change as a signed, coloured amount.
 * OnEnable records the current amount as the baseline. Update then compares against that baseline
 * while no fade, blur or earlier animation is running. OnAnimationFinished must be called when the
 * animation ends, or no further change is shown.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MoneyInTopPanel : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI Money;
    [SerializeField]
    private TextMeshProUGUI Change;
    [SerializeField]
    private Animator Animator;
    [SerializeField]
    private Color PositiveColor;
    [SerializeField]
    private Color NegativeColor;
    [SerializeField]
    private ScreenBlurEffect blurEffect;

    /// <summary>
    /// The last amount shown. A change is the difference from this value, and it is updated only
    /// when a change animation starts.
    /// </summary>
    private int previousMoney = -1;
    private float animationDelay = 2f;
    private float animationDelayCounter;
    private bool playingAnimation;

	public void OnChange()
    {
        int money = GameManager.State.Jack.Money;

        Money.text = GameUtilities.FormatMoney(money);
    }

    /// <summary>
    /// Clearing playingAnimation lets Update pick up the next change, and disabling the Animator
    /// stops the animation until the next change.
    /// </summary>
    public void OnAnimationFinished()
    {
        playingAnimation = false;
        Animator.enabled = false;
    }

    private void OnEnable()
    {
        Animator.enabled = false;
        playingAnimation = false;

        if (!GameManager.GameInitialized)
        {
            previousMoney = -1;
            return;
        }

        int money = GameManager.State.Jack.Money;

        Money.text = GameUtilities.FormatMoney(money);
        previousMoney = money;
    }

    private void Update()
    {
        if (!GameManager.GameInitialized || ScreenFade.IsFading || CameraBlurController.IsScreenBlurred ||
            CameraBlurController.IsOverlayBlured || playingAnimation) return;

        UpdateMoney();
    }

    private void UpdateMoney()
    {
        int money = GameManager.State.Jack.Money;
        if (money == previousMoney) return;

        if (blurEffect != null)
        {
            // With a blur effect assigned, a change waits until 2 seconds of unblurred time have
            // built up. Any blurred frame resets the count to zero, so the wait starts over after
            // the blur ends.
            if (animationDelayCounter < animationDelay)
            {
                if (!blurEffect.IsBlurred)
                {
                    animationDelayCounter += Time.deltaTime;
                }
                else
                {
                    animationDelayCounter = 0f;
                }
                return;
            }
            else
            {
                // The counter is reset here, so the next change must wait the full delay again.
                animationDelayCounter = 0f;
            }
        }

        // For example, a baseline of 500 and a current amount of 350 gives diff -150. The text is
        // "-" followed by the formatted 150, in NegativeColor.
        int diff = money - previousMoney;
        Change.text = (diff >= 0 ? "+" : "-") + GameUtilities.FormatMoney(Mathf.Abs(diff));
        Change.color = diff >= 0 ? PositiveColor : NegativeColor;

        Animator.enabled = true;
        Animator.SetTrigger("Play");

        previousMoney = money;

        playingAnimation = true;
    }
}
