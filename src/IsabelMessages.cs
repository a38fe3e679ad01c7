/// <summary>
/// Isabel's message numbers for Employee.CharacterPresetMessage, which are numbered from 1.
/// </summary>
public enum IsabelMessages
{
    FranciscoCrime = 1,
    MalesOnFriendService = 2
}
