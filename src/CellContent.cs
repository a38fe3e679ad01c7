/// <summary>
/// What a grid cell holds, stored on CellData. None is value 0, an empty cell.
/// </summary>
public enum CellContent
{
    None,
    Enemy,
    Cop,
    Loot,
    SafeZone,
    Trap,
    LightSwitch,
    CameraFeed,
    Bomb,
    Switch
}
