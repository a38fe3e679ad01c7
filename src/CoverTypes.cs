/// <summary>
/// The cover an edge gives a unit standing beside it. None is value 0 (Battleground compares a
/// cover with 0).
/// </summary>
public enum CoverTypes
{
    None = 0,
    Half,
    Full
}
