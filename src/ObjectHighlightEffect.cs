/*
 * Overlays a second camera's render of the objects on one layer onto the main camera's image. A
 * child camera, not saved with the scene, renders only ObjectsLayer into a render texture sized to
 * the game camera, clearing to transparent black. That texture is bound as "_OverlayTex" on a
 * material built from OverlayShader, and OnRenderImage blits the game camera's output through that
 * material. Update rebuilds the texture when the game camera's pixel size changes, and LateUpdate
 * copies the orthographic size each frame so both views stay matched.
 */
using UnityEngine;

public class ObjectHighlightEffect : MonoBehaviour
{
    [SerializeField]
    private Camera GameCamera;

    [SerializeField]
    private Shader OverlayShader;

    [SerializeField]
    private LayerMask ObjectsLayer;

    [SerializeField]
    private Color highlightColor = new Color(1f, 1f, 1f, 0.25f);
    public Color HighlightColor 
    { 
        get { return highlightColor; }
        set
        {
            highlightColor = value;
            // Pushes the new color to the material at once so the next blit uses it.
            material.SetColor("_Color", highlightColor);
        }
    }

    private Material material;
    private RenderTexture renderTexture;
    private int width;
    private int height;
    private Camera highlightCamera;

    private void Reset()
    {
        // Reset runs when the component is added or reset in the editor, so the camera on the same
        // object becomes the default.
        GameCamera = GetComponent<Camera>();
    }

    void OnEnable()
    {
        CreateRenderTexture();
    }
    void OnDisable()
    {
        DestroyRenderTexture();
    }

    private void Update()
    {
        // width and height hold the size from the last CreateRenderTexture call, so the texture is
        // rebuilt only when the camera size actually differs.
        if (GameCamera.pixelWidth != width || GameCamera.pixelHeight != height) // Resize?
        {
            CreateRenderTexture();
        }
    }

    private void LateUpdate()
    {
        // Keeps the highlight camera's zoom equal to the game camera's so overlay pixels line up
        // with the scene.
        highlightCamera.orthographicSize = GameCamera.orthographicSize;
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Creates the material on first use; later calls return at once because material is kept.
        CreateMaterial();
        Graphics.Blit(source, destination, material);
    }

    void CreateMaterial()
    {
        if (material == null)
        {
            material = new Material(OverlayShader);
            material.SetColor("_Color", highlightColor);
        }
    }

    private void CreateRenderTexture()
    {
        DestroyRenderTexture();

        width = GameCamera.pixelWidth;
        height = GameCamera.pixelHeight;
        // 16 is the depth buffer bit count for the highlight camera's render.
        renderTexture = new RenderTexture(width, height, 16, RenderTextureFormat.Default);
        renderTexture.filterMode = FilterMode.Bilinear;

        // SetupCamera returns early after its first call, so a resize only retargets the existing
        // camera to the new texture.
        SetupCamera();
        highlightCamera.targetTexture = renderTexture;

        CreateMaterial();
        material.SetTexture("_OverlayTex", renderTexture);
    }

    private void SetupCamera()
    {
        if (highlightCamera != null)
        {
            return;
        }

        var cameraObject = new GameObject("Objects Camera", typeof(Camera));
        cameraObject.hideFlags = HideFlags.DontSave;
        cameraObject.transform.SetParent(GameCamera.transform, false);
        cameraObject.transform.localPosition = Vector3.zero;
        cameraObject.transform.localScale = Vector3.one;

        highlightCamera = cameraObject.GetComponent<Camera>();
        highlightCamera.orthographic = GameCamera.orthographic;
        highlightCamera.orthographicSize = GameCamera.orthographicSize;
        highlightCamera.cullingMask = ObjectsLayer;
        highlightCamera.clearFlags = CameraClearFlags.SolidColor;
        // A fully transparent clear leaves areas without layer objects empty in the overlay.
        highlightCamera.backgroundColor = new Color(0f, 0f, 0f, 0f);
        // One below the game camera's depth makes this camera render first, so its texture is
        // filled before the game camera's OnRenderImage blits.
        highlightCamera.depth = GameCamera.depth - 1;
        highlightCamera.allowMSAA = false;
        highlightCamera.useOcclusionCulling = false;
        highlightCamera.allowHDR = true;
    }

    void DestroyRenderTexture()
    {
        if (renderTexture != null)
        {
            // Release frees the GPU memory; the null reference lets the next CreateRenderTexture
            // build a new one.
            renderTexture.Release();
            renderTexture = null;
        }
    }
}
