/// <summary>
/// Shows a messenger offer: accepting shows a follow-up note and ends the event when it closes,
/// while refusing ends it at once.
/// </summary>
public class InYourFaceMission6 : InYourFaceBase
{
	public override void OnMapUpdate(System.Action<bool> callback = null)
	{
		base.Sender = TextDatabase.Localize(base.Id + "_MESSENGER");
		// string.Format with no arguments returns the text as it is.
		Message = string.Format(TextDatabase.Localize(base.Id + "_TEXT1"));
		ShowConfirmationWindow(1, delegate
		{
			callback(obj: true);
		});
	}

	public override void Accept()
	{
		base.Accept();
		base.Sender = TextDatabase.Localize(base.Id + "_MESSENGER");
		Message = TextDatabase.Localize(base.Id + "_YES1");
		ShowWindow(base.Sender, Message, 2, delegate
		{
			IsDone = true;
		});
	}

	public override void Refuse()
	{
		base.Refuse();
		IsDone = true;
	}
}
