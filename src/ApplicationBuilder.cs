/*
 * Build-step helpers: GetBuildFolder returns the given folder unchanged, and Build has an empty
 * body.
 */
using UnityEngine;

public static class ApplicationBuilder
{
    public static string GetBuildFolder(string folder)
    {
        return folder;
    }

    public static void Build(string path, string executableName, bool windows, bool macOSX, bool linux, bool development)
    {
    }
}
