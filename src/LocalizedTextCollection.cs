/// <summary>
/// Used to represent a collection of localized texts, where each item is identified by "[prefix]*NUMBER*".
/// For example, "GUI_ASSIGNMENT_SELECT_GIVE_OPINION_1".
/// </summary>
public class LocalizedTextCollection
{
    private string prefix;

    public LocalizedTextCollection(string prefix)
    {
        this.prefix = prefix;
    }

    protected LocalizedTextCollection()
    {
    }

    /// <summary>
    /// Indices are zero-based but keys are one-based: index 0 reads "[prefix]1".
    /// </summary>
    public virtual string this[int index]
    {
        get
        {
            return TextDatabase.Localize(prefix + (index + 1));
        }
    }
}
