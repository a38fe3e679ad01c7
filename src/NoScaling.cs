using UnityEngine;

/// <summary>
/// Clears inherited scaling - for example to prevent UI elements parented to a scaling object from being scaled.
/// </summary>
public class NoScaling : MonoBehaviour
{
    /// <summary>
    /// Undoes the parent's local scale each frame; a parent scale of 2 gives this object 0.5.
    /// </summary>
    void LateUpdate()
    {
        // Needs a parent; a zero scale component on the parent yields an infinite scale here.
        var parentScale = transform.parent.localScale;
        transform.localScale = new Vector3(1 / parentScale.x, 1 / parentScale.y, 1 / parentScale.z);
    }
}
