using UnityEngine;

/// <summary>
/// Used to represent a collection of localized texts, where each item is identified by "[pattern], [index]".
/// For example, "GUI_ASSIGNMENT_SMUGGLER_RESPONSE_{0}".
/// </summary>
public class LocalizedTextCollectionPattern : LocalizedTextCollection
{
    private string pattern;

    public LocalizedTextCollectionPattern(string pattern)
    {
        this.pattern = pattern;
    }

    /// <summary>
    /// The localized pattern is filled with the one-based index, so index 0 formats as 1.
    /// </summary>
    public override string this[int index]
    {
        get
        {
            return string.Format(TextDatabase.Localize(pattern), index + 1);
        }
    }
}
