/// <summary>
/// Preset kinds with None at 0, followed by initial, hire, cold-open and new variants.
/// </summary>
public enum PresetTypes
{
    None,
    Initial,
    InitialBoss,
    Hire,
    HireBoss,
    ColdOpen,
    New
}
