/// <summary>
/// An employee's age group, read by name from the employee data ("age").
/// </summary>
public enum AgeGroups
{
    Young,
    Old
}
