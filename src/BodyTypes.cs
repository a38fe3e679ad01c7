/// <summary>
/// An employee's build, read by name from the employee data ("body"). Battle casts it to int and
/// takes 0 for Average.
/// </summary>
public enum BodyTypes
{
    Average,
    Skinny,
    Fat
}
