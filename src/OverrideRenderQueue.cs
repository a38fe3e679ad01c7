using UnityEngine;

/// <summary>
/// Allows setting the render queue directly in the inspector - by setting an instance of a material and using its render queue.
/// </summary>
public class OverrideRenderQueue : MonoBehaviour
{
    [SerializeField] Renderer Renderer;
    [SerializeField] int RenderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;

    /// <summary>
    /// Per-object copy of the shared material, so changing the queue does not touch other renderers
    /// using the same asset.
    /// </summary>
    Material material;

    void Reset()
    {
        Renderer = GetComponent<Renderer>();
    }

    /// <summary>
    /// OnValidate runs in the editor whenever an inspector value changes, so the override applies
    /// while editing.
    /// </summary>
    void OnValidate() 
    {
        if (Renderer == null || Renderer.sharedMaterial == null)
            return;

        UpdateRenderQueue();
    }

    void UpdateRenderQueue() 
    {
        // Creates the copy only once, so repeated validation does not create a new material every
        // time.
        if (material == null)
        {
            material = new Material(Renderer.sharedMaterial);
            Renderer.material = material;
        }
        material.renderQueue = RenderQueue;
    }
}
