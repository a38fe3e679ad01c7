/*
 * Image effect that, on each camera render, blits the glare texture through a material built from
 * the shader into the source image, then copies the result to the destination.
 */
using UnityEngine;

public class GlareOverlay : MonoBehaviour
{
    [SerializeField] private Texture GlareTexture;
    [SerializeField] private Shader Shader;

    private Material material;

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (material == null)
        {
            material = new Material(Shader);
        }

        Graphics.Blit(GlareTexture, source, material);
        Graphics.Blit(source, destination);
    }
}
