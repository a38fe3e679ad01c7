/// <summary>
/// Strauss's message numbers for Employee.CharacterPresetMessage, which are numbered from 1; his
/// message 2 is the offer to go home (EmployeeCollection).
/// </summary>
public enum StraussMessages
{
    CopStinksDialog = 1
}
