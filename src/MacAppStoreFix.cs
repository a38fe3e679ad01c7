
/// <summary>
/// Has the same signature as GoGMacFix.FixBuild, but its body is empty, so calling it changes
/// nothing.
/// </summary>
public class MacAppStoreFix
{
    public static void FixBuild(string buildFolder, string executableName)
    {
    }
}
