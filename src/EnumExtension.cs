using System;

/// <summary>
/// Reads enum values from the names in the data files.
/// </summary>
public static class EnumExtension
{
    /// <summary>
    /// Throws when the text names no value of T.
    /// </summary>
    public static T Parse<T>(string value)
    {
        return (T)Enum.Parse(typeof(T), value);
    }

    /// <summary>
    /// Leaves result at its default and returns false when the text names no value of T.
    /// </summary>
    public static bool TryParse<T>(string value, out T result)
    {
        object parsed;
        if (Enum.TryParse(typeof(T), value, out parsed))
        {
            result = (T)parsed;
            return true;
        }

        result = default(T);
        return false;
    }
}
