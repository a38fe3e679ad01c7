/*
 * Draws an outline around a chosen object by rendering that object's meshes through an
 * orthographic camera into a square render texture, which a quad parented to the game camera
 * displays. Initialize must run first to set up the cameras and take the quad's material.
 * SetOutlineObject then gathers renderers and switches the camera and quad on, and ClearOutline
 * switches them off. Each LateUpdate follows the first outlined object across the screen and
 * rebuilds the texture when the game camera's pixel size changes. OnPreCull and OnPostRender
 * bracket a camera render, moving the gathered meshes onto the outline layer and back.
 */
using System.Collections.Generic;
using UnityEngine;

public class OutlineEffect : MonoBehaviour
{
    [SerializeField]
    private Shader OutlineShader = default(Shader);
    [SerializeField]
    private Shader OutlinedObjectShader = default(Shader);
    [SerializeField]
    private LayerMask OutlineLayer = default(LayerMask);
    [SerializeField]
    private float WindowSize = 1f;
    [SerializeField]
    private Camera outlineCamera = null;
    [SerializeField]
    private MeshRenderer Quad = null;

    private List<GameObject> outlinedObjects = new List<GameObject>();
    private float outlineThikness = 3f;
    private Color color;
    private Camera gameCamera;
    private int zOffsetId;
    private Vector3 depthNormal;
    private OutlineEffectManager manager;
    private List<Renderer> tempList = new List<Renderer>();
    private List<Renderer> meshes = new List<Renderer>();
    private List<bool> meshEnableStates = new List<bool>();
    private int objectsLayer;
    /// <summary>
    /// Static, so all instances share the layer decoded by the most recent Awake.
    /// </summary>
    private static int outlineLayer;
    private RenderTexture renderTexture;
    /// <summary>
    /// Width and height start at zero, so the first LateUpdate with an outline sees a size change
    /// and builds the texture.
    /// </summary>
    private int width, height, outlineSize;
    private Material material;

    private const float designWidth = 1920f;
    private const float designHeight = 1920f;
    private const float averageDistance = 20f;

    public float OutlineThikness
    {
        get { return outlineThikness; }
        set
        {
            outlineThikness = value;

            // Example: thickness 3 on a 2160-pixel-high camera sends 6; the material exists only
            // after Initialize.
            material.SetFloat("_OutlineDist", OutlineThikness * (height / 1080f));
        }
    }

    public Color Color
    {
        get { return color; }
        set
        {
            color = value;

            UpdateColor();
        }
    }

    public GameObject OutlinedObject
    {
        // Index 0 is the main object passed to SetOutlineObject, and the optional additional
        // object follows it.
        get { return IsCleared ? null : outlinedObjects[0]; }
    }
    public bool IsCleared
    {
        get { return outlinedObjects.Count == 0; }
    }
    public bool IsHandledManually { get; set; }
    // An outline that does not allow fading keeps its full color while the manager fades the rest.
    public bool AllowFade { get; set; } = true;

    public void Initialize(OutlineEffectManager manager)
    {
        this.manager = manager;
        gameCamera = manager.GameCamera;

        gameObject.hideFlags = HideFlags.DontSave;
        gameObject.transform.SetParent(gameCamera.transform, false);
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localScale = Vector3.one;

        outlineCamera.orthographicSize = WindowSize;
        outlineCamera.cullingMask = OutlineLayer;
        // One below the game camera, so the outline texture is rendered before the game camera in
        // the same frame.
        outlineCamera.depth = gameCamera.depth - 1f;
        outlineCamera.farClipPlane = gameCamera.farClipPlane;
        // An empty tag makes the camera draw every visible object with the outlined-object shader.
        outlineCamera.SetReplacementShader(OutlinedObjectShader, string.Empty);

        material = Quad.material;
        Quad.gameObject.SetActive(false);
        outlineCamera.enabled = false;

        zOffsetId = Shader.PropertyToID("_OutlineZOffset");
        depthNormal = gameCamera.transform.forward;
        depthNormal.y = 0;
        depthNormal.Normalize();
    }

    public void SetOutlineObject(GameObject obj, GameObject additional, Color color)
    {
        ClearOutline();

        outlinedObjects.Add(obj);
        if (additional != null)
            outlinedObjects.Add(additional);

        GetRenderers();
        Quad.gameObject.SetActive(true);
        outlineCamera.enabled = true;

        Color = color;
    }

    public void UpdateColor()
    {
        // Example: alpha 0.8 with the manager's Alpha at 0.5 gives 0.4; with AllowFade false it
        // stays 0.8.
        material.color = new Color(color.r, color.g, color.b, color.a * (AllowFade ? OutlineEffectManager.Alpha : 1f));
    }

    private void GetRenderers()
    {
        for (int i = 0; i < outlinedObjects.Count; i++)
        {
            var obj = outlinedObjects[i];
            tempList.Clear();
            obj.GetComponentsInChildren(false, tempList);

            for (int j = 0; j < tempList.Count; j++)
            {
                var renderer = tempList[j];

                var particleSystem = renderer as ParticleSystemRenderer;
                if (particleSystem != null)
                    continue;
                var spriteRenderer = renderer as SpriteRenderer;
                if (spriteRenderer != null)
                    continue;

                if (renderer.gameObject.activeInHierarchy)
                    meshes.Add(renderer);
            }
        }
        // Taken from the main object only; OnPostRender puts every gathered mesh on this layer.
        objectsLayer = outlinedObjects[0].layer;
    }

    public void ClearOutline()
    {
        // A manual outline is not in the manager's dictionary, so it reports back to be removed
        // from the active list and pooled; the flag is reset first so this happens once.
        if (IsHandledManually)
        {
            IsHandledManually = false;
            manager.OnOutlineManuallyCleared(this);
        }

        outlinedObjects.Clear();
        meshes.Clear();
        if (Quad != null)
            Quad.gameObject.SetActive(false);
        if (outlineCamera != null)
            outlineCamera.enabled = false;
    }

    private void Awake()
    {
        outlineLayer = BitmaskToLayer(OutlineLayer);
    }

    void OnEnable()
    {
        CreateRenderTexture();
    }
    void OnDisable()
    {
        DestroyRenderTexture();
    }
    /// <summary>
    /// Each mesh is forced visible and moved to the outline layer so the outline camera's culling
    /// mask picks it up, with its enabled state saved in mesh order.
    /// </summary>
    void OnPreCull()
    {
        for (int i = 0; i < meshes.Count; i++)
        {
            meshEnableStates.Add(meshes[i].enabled);
            meshes[i].enabled = true;
            meshes[i].gameObject.layer = outlineLayer;
        }
    }
    void OnPostRender()
    {
        // Relies on meshEnableStates holding one entry per mesh in OnPreCull's order; clearing it
        // keeps the list from growing across frames.
        for (int i = 0; i < meshes.Count; i++)
        {
            meshes[i].gameObject.layer = objectsLayer;
            meshes[i].enabled = meshEnableStates[i];
        }
        meshEnableStates.Clear();
    }
    void CreateRenderTexture()
    {
        if (gameCamera == null)
            return;

        DestroyRenderTexture();
        width = gameCamera.pixelWidth;
        height = gameCamera.pixelHeight;

        // The game camera spans 2 × orthographicSize world units over height pixels and the window
        // spans 2 × WindowSize. Example: height 1080, WindowSize 1, orthographicSize 5 gives a 216
        // × 216 texture.
        outlineSize = Mathf.RoundToInt(height * WindowSize / gameCamera.orthographicSize);

        renderTexture = new RenderTexture(outlineSize, outlineSize, 16, RenderTextureFormat.Default);
        renderTexture.filterMode = FilterMode.Bilinear;
        outlineCamera.targetTexture = renderTexture;
        Quad.transform.localScale = new Vector3(WindowSize * 2, WindowSize * 2, WindowSize * 2);
        material.mainTexture = renderTexture;
        OutlineThikness = outlineThikness;
    }

    void DestroyRenderTexture()
    {
        if (renderTexture != null)
        {
            renderTexture.Release();
            renderTexture = null;
        }
    }

    void LateUpdate()
    {
        if (outlinedObjects.Count == 0)
            return;

        if (gameCamera.pixelWidth != width || gameCamera.pixelHeight != height)
        {
            CreateRenderTexture();
        }

        var objectPosition = outlinedObjects[0].transform.position;
        SetCameraPosition(objectPosition);
        SetImagePosition(objectPosition);
    }

    private void SetCameraPosition(Vector3 objectPos)
    {
        // Projects a point one unit above the object, then maps pixels to world units of the game
        // camera's orthographic view, centered on screen. Example: 1920 × 1080, orthographicSize
        // 5, pixel (1440, 540) gives x = 0.25 × 1.78 × 10 ≈ 4.44, y = 0.
        var screenPos = gameCamera.WorldToScreenPoint(objectPos + Vector3.up);
        screenPos.x = screenPos.x / gameCamera.pixelWidth - 0.5f;
        screenPos.y = screenPos.y / gameCamera.pixelHeight - 0.5f;
        screenPos.x *= gameCamera.aspect * gameCamera.orthographicSize * 2;
        screenPos.y *= gameCamera.orthographicSize * 2;
        screenPos.z = 0;

        transform.localPosition = screenPos;
    }

    private void SetImagePosition(Vector3 objectPos)
    {
        var cameraPosition = gameCamera.transform.position;
        var objectCameraVector = objectPos - cameraPosition;
        // Depth along the horizontal view direction from Initialize, scaled down by 100. Example:
        // 500 units ahead gives z = 5, so the quad sits at local depth 15 and the shader gets an
        // offset of 10.
        var z = Vector3.Dot(depthNormal, objectCameraVector);
        z *= 0.01f;

        Quad.transform.localPosition = new Vector3(0, 0, averageDistance - z);
        Quad.material.SetFloat(zOffsetId, z * 2);
    }

    private static void SetLayerRecursively(GameObject obj, int newLayer)
    {
        if (null == obj)
        {
            return;
        }

        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }

            SetLayerRecursively(child.gameObject, newLayer);
        }
    }

    private static int BitmaskToLayer(int bitmask)
    {
        // Returns the index of the highest set bit. Example: mask 256 shifts eight times to give
        // 8. Zero and negative masks (bit 31 set) skip the loop and give 31.
        int result = bitmask > 0 ? 0 : 31;
        while (bitmask > 1)
        {
            bitmask = bitmask >> 1;
            result++;
        }
        return result;
    }

    void OnDestroy()
    {
        outlinedObjects.Clear();
    }
}
