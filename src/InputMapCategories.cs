/// <summary>
/// Input map categories with explicit ids; value 1 is not assigned.
/// </summary>
public enum InputMapCategories
{
    Default = 0,
    Map = 2,
    Tactics = 3
}
