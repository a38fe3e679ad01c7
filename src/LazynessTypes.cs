/// <summary>
/// Three laziness levels, numbered from Common at 0 to Lazy at 2.
/// </summary>
public enum LazynessTypes
{
    Common,
    Medium,
    Lazy
}
