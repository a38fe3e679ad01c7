/*
 * Builds localized title and description keys from a torture type's name, for example
 * Torture<name>Description.
 */
using UnityEngine;

public static class GangTortureTypesExtensions
{
    public static string GetTitle(this GangTortureTypes torture) { return TextDatabase.Localize("Torture" + torture); }

    public static string GetDescription(this GangTortureTypes torture) { return TextDatabase.Localize("Torture" + torture + "Description"); }
}
