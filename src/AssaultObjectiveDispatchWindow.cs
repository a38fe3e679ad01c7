/// <summary>
/// A dispatch window for assault objectives that sends only if the assignment's TrySendCops accepts
/// the chosen resources, with Send passed as its callback.
/// </summary>
public class AssaultObjectiveDispatchWindow : DispatchWindowSingletone<AssaultObjectiveDispatchWindow>
{
    protected override bool ShouldBeSent()
    {
        var assignment = this.Assignment as AssaultObjectiveAssignment;

        return assignment.TrySendCops(delegate { Send(); }, Resources);
    }
}
