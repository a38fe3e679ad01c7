/// <summary>
/// Activities an employee can be given, with None as the default value 0.
/// </summary>
public enum EmployeeOccupations
{
    None,
    Resting,
    CuringAlcoholism,
    Training
}
