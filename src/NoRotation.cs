using UnityEngine;

/// <summary>
/// Clears inherited rotation - for example to prevent UI elements parented to a rotating object from being clipped.
/// </summary>
public class NoRotation : MonoBehaviour
{
    /// <summary>
    /// Runs in LateUpdate so it overrides any rotation the parent applied during Update.
    /// </summary>
    void LateUpdate()
    {
        transform.rotation = Quaternion.identity;
    }
}
