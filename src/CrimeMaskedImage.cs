/*
 * Writes MaskOffset into the _MaskOffset shader property of its Image's material every LateUpdate,
 * in edit mode too. It also writes it at once when the value is edited in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CrimeMaskedImage : MonoBehaviour
{
    [SerializeField, Range(-1, 1)]
    float MaskOffset;

    static int MaskOffsetParam;

    Material material;

    void OnValidate()
    {
        Initialize();
        SetMaskOffset();
    }

    void OnEnable()
    {
        Initialize();
    }

    void Initialize()
    {
        MaskOffsetParam = Shader.PropertyToID("_MaskOffset");
        material = GetComponent<Image>().material;
    }

    void LateUpdate()
    {
        SetMaskOffset();
    }

    void SetMaskOffset()
    {
        material.SetFloat(MaskOffsetParam, MaskOffset);
    }
}
