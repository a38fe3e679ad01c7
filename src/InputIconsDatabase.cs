/*
 * Holds, per input device, a list of action-to-sprite entries in a single asset that is loaded or
 * created on first use through Instance. GetIcon is the runtime lookup, while GenerateItems and
 * RemoveUnusedActionIcons build and prune the lists in the editor, both skipping the same set of
 * axis-style actions.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Stores icons for actions used in a given platform.
/// </summary>
public class InputIconsDatabase : ScriptableObject
{
    private static InputIconsDatabase instance = null;

    public List<InputIconGroupData> Items;

    private const string AssetName = "InputIconsDatabase";
    private const string MenuName = "This is the Police/Data/Input Icons...";

    /// <summary>
    /// Only the first group whose Device matches is searched; if it has no entry for the action,
    /// the loop stops there and null is returned, and null is also returned when no group matches.
    /// </summary>
    public static Sprite GetIcon(InputActions action, InputDevices device)
    {
        var icons = Instance.Items;
        for (int i = 0; i < icons.Count; i++)
        {
            var items = icons[i];
            if (items.Device == device)
            {
                for (int j = 0; j < items.Icons.Count; j++)
                {
                    if (items.Icons[j].Action == action)
                        return items.Icons[j].Icon;
                }


                break;
            }
        }

        return null;
    }

    private void GenerateItems()
    {
        var devices = Enum.GetValues(typeof(InputDevices));
        var actions = Enum.GetValues(typeof(InputActions));

        // Replaces any existing lists, so sprites already assigned are dropped; every entry it
        // creates has a null Icon to be filled in the inspector.
        Items = new List<InputIconGroupData>();

        foreach (InputDevices device in devices)
        {
            var group = new InputIconGroupData();
            group.Icons = new List<InputIconData>();
            group.Device = device;

            foreach (InputActions action in actions)
            {
                // Axis actions and None get no entry, so for example
                // GetIcon(InputActions.Horizontal, device) returns null for every device.
                switch (action)
                {
                    case InputActions.None:
                    case InputActions.CameraHorizontal:
                    case InputActions.CameraVertical:
                    case InputActions.Horizontal:
                    case InputActions.Vertical:
                    case InputActions.MapHorizontal:
                    case InputActions.Mapvertical:
                    case InputActions.GridHorizontal:
                    case InputActions.GridVertical:
                        continue;
                }

                var icon = new InputIconData();
                icon.Action = action;
                group.Icons.Add(icon);
            }

            Items.Add(group);
        }
    }

    [ContextMenu("RemoveUnusedActionIcons")]
    private void RemoveUnusedActionIcons()
    {
        for (int iconGroupIndex = 0; iconGroupIndex < Items.Count; iconGroupIndex++)
        {
            var iconGroup = Items[iconGroupIndex];
            for (int iconIndex = 0; iconIndex < iconGroup.Icons.Count; iconIndex++)
            {
                var action = iconGroup.Icons[iconIndex].Action;
                switch (action)
                {
                    case InputActions.CameraHorizontal:
                    case InputActions.None:
                    case InputActions.CameraVertical:
                    case InputActions.Horizontal:
                    case InputActions.Vertical:
                    case InputActions.MapHorizontal:
                    case InputActions.Mapvertical:
                    case InputActions.GridHorizontal:
                    case InputActions.GridVertical:
                        iconGroup.Icons.RemoveAt(iconIndex);
                        // Stepping back after RemoveAt keeps the element that moved into this slot
                        // from being skipped.
                        iconIndex--;
                        break;
                }
            }
        }
    }

    public static InputIconsDatabase Instance
    {
        get
        {
            if (instance == null)
                instance = DataAssetManager.LoadOrCreateDataAsset<InputIconsDatabase>(AssetName);
            return instance;
        }
    }

}

[Serializable]
public class InputIconGroupData
{
    public InputDevices Device;
    public List<InputIconData> Icons;
}

[Serializable]
public class InputIconData
{
    public InputActions Action;
    public Sprite Icon;
}
