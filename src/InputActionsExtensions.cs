using UnityEngine;

public static class InputActionsExtensions
{
    /// <summary>
    /// The action's icon for the device from the input icons database, or null if it has none.
    /// </summary>
    public static Sprite GetIcon(this InputActions action, InputDevices device)
    {
        return InputIconsDatabase.GetIcon(action, device);
    }
}
