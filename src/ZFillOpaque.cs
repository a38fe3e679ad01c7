/*
 * Adds a child camera that copies the main camera, renders one step earlier with ZFillShader
 * replacing shaders by RenderType, and leaves the main camera clearing only depth. LateUpdate
 * keeps the orthographic size in step.
 */
using UnityEngine;

public class ZFillOpaque : MonoBehaviour
{
    [SerializeField]
    private Camera Camera;

    [SerializeField]
    private Shader ZFillShader;

    private Camera zFillCamera;

    void Reset()
    {
        Camera = GetComponent<Camera>();
    }

    void Awake()
    {
        GameObject go = new GameObject("Z-Fill Camaera");
        go.transform.SetParent(Camera.transform, false);

        zFillCamera = go.AddComponent<Camera>();
        zFillCamera.CopyFrom(Camera);
        zFillCamera.depth--;
        zFillCamera.SetReplacementShader(ZFillShader,"RenderType");

        Camera.clearFlags = CameraClearFlags.Depth;
    }

    void LateUpdate()
    {
        zFillCamera.orthographicSize = Camera.orthographicSize;
    }
}
