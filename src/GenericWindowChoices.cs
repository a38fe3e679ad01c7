/// <summary>
/// Choices in a generic window, numbered from 1, so the default value 0 names no choice.
/// </summary>
public enum GenericWindowChoices
{
    Choice1 = 1,
    Choice2,
    Choice3
}
