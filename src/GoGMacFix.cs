/*
 * Post-build step for a macOS app bundle: copies every dylib from the project's plugin folder into
 * the bundle's Mono runtime folder, then adds one dllmap entry per copied library to the bundled
 * Mono config so the library name resolves to that file. FixBuild stores the build folder and
 * executable name in static fields that both steps read, and the copy step must run first because
 * it fills copiedFiles.
 */
using System.Collections.Generic;
using System.IO;

public class GoGMacFix
{
    private static string buildFolder;
    private static string executableName;
    private static List<string> copiedFiles;

    private const string pluginFolder = "/Plugins/GOGGalaxy/OSXUniversal/";
    private const string destinationFolder = "/Contents/Frameworks/MonoEmbedRuntime/osx";
    private const string libraryExtension = "dylib";
    private const string configFilePath = "/Contents/Data/Managed/etc/mono/config";
    private const string fileEnding = "</configuration>";
    /// <summary>
    /// Format template in which {0} is the library name without extension, used both as the mapped
    /// dll name and to build the target file name.
    /// </summary>
    private const string line = "\t<dllmap dll=\"{0}\" target=\"@executable_path/../Frameworks/MonoEmbedRuntime/osx/{0}.dylib\" os=\"!windows\"/>\n";

    public static void FixBuild(string buildFolder, string executableName)
    {
        GoGMacFix.buildFolder = buildFolder;
        GoGMacFix.executableName = executableName;
        CopyLibraryFiles();
        FixConfigFile();
    }

    private static void CopyLibraryFiles()
    {
        string sourceFolder = UnityEngine.Application.dataPath + "/" + pluginFolder;
        string destinationFolder = buildFolder + "/" + executableName + ".app/" + GoGMacFix.destinationFolder;
        copiedFiles = new List<string>();
        foreach (string filePath in Directory.GetFiles(sourceFolder, "*." + libraryExtension))
        {
            File.Copy(filePath, Path.Combine(destinationFolder, Path.GetFileName(filePath)), true);
            copiedFiles.Add(Path.GetFileNameWithoutExtension(filePath));
        }
    }

    private static void FixConfigFile()
    {
        string configPath = buildFolder + "/" + executableName + ".app/" + configFilePath;
        string text;
        using (StreamReader stream = new StreamReader(configPath))
        {
            text = stream.ReadToEnd();
        }

        int index = text.IndexOf(fileEnding);
        foreach (var libraryName in copiedFiles)
        {
            string newLine = string.Format(line, libraryName);
            if (!text.Contains(newLine))
            {
                // Each new entry goes just before the closing configuration tag, and index
                // advances by the inserted length so it keeps pointing at that tag; entries
                // already present are skipped, so rerunning adds no duplicates.
                text = text.Substring(0, index) + newLine + text.Substring(index, text.Length - index);
                index += newLine.Length;
            }
        }

        using (StreamWriter stream = new StreamWriter(configPath))
        {
            stream.Write(text);
        }
    }
}
