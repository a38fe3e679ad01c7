/// <summary>
/// Top button that is shown only while at least one friend service exists; clicking opens the
/// friends window, and does nothing when there are none.
/// </summary>
public class FriendButton : TopButtonsBase
{
    public void ShowFriendWindow()
    {
        if (GameManager.State.Friends.ServiceCount == 0)
        {
            return;
        }
        BaseWindowSingleton<FriendsWindow>.Instance.Show();
    }

    public override void OnButtonShow()
    {
        gameObject.SetActive(GameManager.State.Friends.ServiceCount > 0);
    }
}
