/// <summary>
/// Silver side quest that records its success in the shared side quest state, which lets SIDE0019
/// be scheduled on later days.
/// </summary>
public class SIDE18 : SideQuest
{
    public SIDE18(SideQuestData data) : base(data)
    {
        IsSilver = true;
    }

    protected override void OnOfficersArrived()
    {
        base.OnOfficersArrived();
        if (IsSuccessfull) {
            GameManager.State.SideQuests.Side18IsSuccessful = true;
        }
    }
}
