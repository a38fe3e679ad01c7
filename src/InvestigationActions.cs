/// <summary>
/// Investigation steps: three frame-finding stages and clue finding, with None at 0.
/// </summary>
public enum InvestigationActions
{
    None,
    FindFrames1,
    FindFrames2,
    FindFrames3,
    FindClues
}
