/*
 * Turns a gender value into its localized display text. Any value other than male or female throws
 * ApplicationException.
 */
using System;

public static class GenderTypesExtensions
{
    public static string GetText(this GenderTypes gender)
    {
        switch (gender)
        {
            case GenderTypes.Male:
                return TextDatabase.Localize("GenderMale");
            case GenderTypes.Female:
                return TextDatabase.Localize("GenderFemale");
            default:
                throw new ApplicationException("Invalid gender: " + gender);
        }
    }
}
