/// <summary>
/// Path actions with explicit ids, from Continue at 0 to Interrupt at 3.
/// </summary>
public enum PathActions
{
	Continue = 0,
	AbruptStop = 1,
	Stop = 2,
	Interrupt = 3
}
