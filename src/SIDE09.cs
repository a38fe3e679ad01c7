/// <summary>
/// Side quest that reports it should receive its reward unconditionally.
/// </summary>
public class SIDE09 : SideQuest
{
    public SIDE09(SideQuestData data) : base(data)
    {
    }

    public override bool ShouldReceiveReward()
    {
        return true;
    }
}
