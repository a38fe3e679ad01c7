/*
 * Writes its blur and visibility sliders into the picture material every frame, in edit mode as
 * well as play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LetterPictureBlur : MonoBehaviour
{
    [SerializeField] private Material PictureMaterial;
    [SerializeField, Range(0f, 1f)] private float BlurAmount;
    [SerializeField, Range(0f, 1f)] private float Visibility;

    private static int BlurShaderId = -1;
    private static int VisibilityShaderId = -1;

    public void LateUpdate()
    {
        if (PictureMaterial == null)
        {
            return;
        }

        if (BlurShaderId == -1)
        {
            BlurShaderId = Shader.PropertyToID("_Blur");
        }

        // Blur 0 to 1 becomes 0 to 4, and visibility 0 to 1 becomes -1 to 1.4, so 0.5 gives 0.2.
        PictureMaterial.SetFloat(BlurShaderId, BlurAmount * 4f);

        if (VisibilityShaderId == -1)
        {
            VisibilityShaderId = Shader.PropertyToID("_Visibility");
        }

        PictureMaterial.SetFloat(VisibilityShaderId, Mathf.Lerp(-1f, 1.4f, Visibility));
    }
}
