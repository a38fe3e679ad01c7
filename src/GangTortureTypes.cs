/// <summary>
/// Kinds of gang torture, numbered from Stove at 0 to MorgueBox at 8.
/// </summary>
public enum GangTortureTypes
{
	Stove,
	Gas,
	Headphones,
	FreezerRoom,
	ShitBarrel,
	Battery,
	Injection,
	Toolbox,
	MorgueBox
}
