/// <summary>
/// An employee's build, read by name from the employee data ("body"). Battle casts it to int.
/// </summary>
public enum BodyTypes
{
    Skinny,
    Average,
    Fat
}
