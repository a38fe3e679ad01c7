/*
 * Ends the day unless messages are unread, in which case the message notification is shown
 * instead.
 */
using UnityEngine;

public class EndTheDayButton : NoFocusButton
{
    [SerializeField]
    private Animator TopPanelAnimator;

    protected override void OnClick()
    {
        if (MessageList.Instance.NumUnreadMessages > 0)
        {
            MessageList.Instance.ShowNotification();
            return;
        }

        // With an active assault, the end-day button is hidden and the next level loads only from
        // the assault screen's completion callback.
        if (GameManager.State.Assaults.ActiveAssault != null)
        {
            TopPanelAnimator.SetBool("EndTheDayVisible", false);
            TopPanelAnimator.SetTrigger("ToNormal");
            BaseWindowSingleton<AssaultScreen>.Instance.Show(GameManager.State.Assaults.ActiveAssault, () =>
            {
                GameManager.State.LoadNextEndTheDayLevel();
            });
        }
        else
        {
            GameManager.State.LoadNextEndTheDayLevel();
        }
    }
}
