/*
 * Maps a torture location to a path by its name, so Church gives TortureChurch.
 */
using UnityEngine;

public static class TortureLocationsExtensions
{
    public static string GetPath(this GangTortureLocations location) { return "Torture" + location; }
}
