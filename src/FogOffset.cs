/*
 * Gives an Image its own copy of a material and writes Offset into that copy's "_Offset" shader
 * property every frame, in edit mode as well as in play mode. The copy is made lazily on the first
 * LateUpdate and destroyed along with the component.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class FogOffset : MonoBehaviour
{
    [SerializeField]
    private float Offset;
    [SerializeField]
    private Material Material;
    [SerializeField]
    private Image Image;

    private Material materialInstance;
    private int OffsetHash;

    private void LateUpdate()
    {
        InitializeMaterial();

        materialInstance.SetFloat(OffsetHash, Offset);
    }

    private void InitializeMaterial()
    {
        // Rebuilds when either cached value is missing.
        if (materialInstance != null && OffsetHash != 0)
        {
            return;
        }

        DestroyMaterial();

        materialInstance = new Material(Material);
        Image.material = materialInstance;

        OffsetHash = Shader.PropertyToID("_Offset");
    }

    private void OnDestroy()
    {
        DestroyMaterial();
    }

    private void DestroyMaterial()
    {
        if (materialInstance == null)
        {
            return;
        }

        // Destroy is not allowed in edit mode, so inside the editor, play mode included, the copy
        // is destroyed immediately.
        if (Application.isEditor)
        {
            DestroyImmediate(materialInstance);
        }
        else
        {
            Destroy(materialInstance);
        }

        materialInstance = null;
    }
}
