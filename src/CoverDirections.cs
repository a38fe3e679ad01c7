/// <summary>
/// How a unit uses its cover for an action; the value is written to the animator's CoverIndex.
/// None: no cover edge is used. Straight: the unit acts over the cover from its own cell. Left and
/// Right: it leans out to the cell on that side of the cover (see UnitCover.GetCoverDirection).
/// </summary>
public enum CoverDirections
{
    None,
    Straight,
    Left,
    Right
}
