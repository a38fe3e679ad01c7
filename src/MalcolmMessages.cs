/// <summary>
/// Malcolm's message numbers for Employee.CharacterPresetMessage, which are numbered from 1.
/// </summary>
public enum MalcolmMessages
{
    NotLoyal = 1,
    InternalAssult = 2
}
