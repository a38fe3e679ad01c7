/*
 * Fills an options list with the screen's supported resolutions, reduced to distinct width and
 * height pairs, and maps the list's current index back to a Resolution.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ResolutionSelector : MonoBehaviour
{
    [SerializeField]
    private OptionsList List;
    private Resolution[] resolutions;

    public Resolution SelectedResolution
    {
        get
        {
            // Relies on InitializeResolutions having filled both resolutions and the list in the
            // same order.
            return resolutions[List.CurrentIndex];
        }
    }

    public void InitializeResolutions()
    {

        List.Clear();
        // Copying only width and height makes refresh-rate variants equal, so Distinct collapses
        // 1920x1080 at 60 Hz and at 144 Hz into one entry.
        resolutions = Screen.resolutions
            .Select(resolution => new Resolution() { width = resolution.width, height = resolution.height })
            .Distinct().ToArray();
        for (int index = 0; index < resolutions.Length; index++)
        {
            var resolution = resolutions[index];
            List.AddItem(resolution.width + "x" + resolution.height);
        }
    }

    /// <summary>
    /// Selects the entry matching the given width and height, or the last entry if none matches.
    /// </summary>
    public void SetResolution(int width,int height)
    {
        for (int index = 0; index < resolutions.Length; index++)
        {
            var resolution = resolutions[index];
            if (resolution.width == width && resolution.height == height)
            {
                List.CurrentIndex = index;
                return;
            }
        }
        List.CurrentIndex = List.Count - 1;
    }

}
