/// <summary>
/// Side quest conditions on gender, age and build, with None at 0.
/// </summary>
public enum SideQuestConditions
{
    None,
    Man,
    Woman,
    Young,
    Old,
    Skinny,
    Average,
    Fat
}
