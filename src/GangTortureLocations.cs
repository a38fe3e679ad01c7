/// <summary>
/// Places where gang torture can happen; None, at 0, means no place.
/// </summary>
public enum GangTortureLocations
{
	None,
    Church,
    Barn,
	Morgue
}
