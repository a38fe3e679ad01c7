/*
 * Blits each rendered camera image through a material that is created on first use from a shader
 * looked up by name.
 */
using UnityEngine;

public class InvertAlphaImageEffect : MonoBehaviour
{
   private Material material;

   private void OnRenderImage(RenderTexture source, RenderTexture destination) {
      if (material == null)
         material = new Material(Shader.Find("Hidden/MapLightCoockie"));
      Graphics.Blit(source, destination, material);
   }
}
