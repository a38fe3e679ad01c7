// Stand-in for UnityEngine.Camera (Unity engine): holds its settings and projects points with real math; renders nothing.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3
    }

    [System.Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>Unity's default vertical field of view; no script sets it.</summary>
        private const float FieldOfView = 60f;
        /// <summary>
        /// Unity's nearClipPlane is a settable property, and 0.3 is only its default; here the near
        /// plane is fixed at 0.3, and ScreenPointToRay starts its rays there.
        /// </summary>
        private const float NearClipPlane = 0.3f;

        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        public float depth { get; set; }
        public float farClipPlane { get; set; } = 1000f;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public bool useOcclusionCulling { get; set; } = true;
        public bool allowMSAA { get; set; } = true;
        public bool allowHDR { get; set; } = true;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public DepthTextureMode depthTextureMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public int pixelWidth
        {
            get { return (int)((targetTexture != null ? targetTexture.width : Screen.width) * Mathf.Clamp01(rect.width)); }
        }

        public int pixelHeight
        {
            get { return (int)((targetTexture != null ? targetTexture.height : Screen.height) * Mathf.Clamp01(rect.height)); }
        }

        /// <summary>
        /// Unity lets a script set aspect; here it is read-only, always derived from the pixel
        /// size, and 1 when the pixel height is 0.
        /// </summary>
        public float aspect
        {
            get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; }
        }

        public void CopyFrom(Camera other)
        {
            orthographicSize = other.orthographicSize;
            orthographic = other.orthographic;
            depth = other.depth;
            farClipPlane = other.farClipPlane;
            clearFlags = other.clearFlags;
            cullingMask = other.cullingMask;
            useOcclusionCulling = other.useOcclusionCulling;
            allowMSAA = other.allowMSAA;
            allowHDR = other.allowHDR;
            backgroundColor = other.backgroundColor;
            depthTextureMode = other.depthTextureMode;
            targetTexture = other.targetTexture;
            rect = other.rect;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        public void Render()
        {
        }

        /// <summary>
        /// Unity renders the camera with the given shader from then on; here the call is ignored.
        /// </summary>
        public void SetReplacementShader(Shader shader, string replacementTag)
        {
        }

        /// <summary>
        /// Unity runs the buffer at the given point of this camera's rendering; here the buffer is
        /// dropped and never runs.
        /// </summary>
        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
        }

        /// <summary>Half the view's height at distance 1 (perspective) or in world units (orthographic).</summary>
        private float HalfHeight
        {
            get { return orthographic ? orthographicSize : (float)System.Math.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad); }
        }

        /// <summary>Viewport coordinates (0..1 across the view) and the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeight;
            float scale = orthographic ? 1f : (local.z == 0f ? 0f : 1f / local.z);
            float x = local.x * scale / (halfHeight * aspect);
            float y = local.y * scale / halfHeight;
            return new Vector3(x * 0.5f + 0.5f, y * 0.5f + 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth + rect.x * Screen.width, v.y * pixelHeight + rect.y * Screen.height, v.z);
        }

        /// <summary>The point at distance z in front of the camera under the screen position.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float x = pixelWidth == 0 ? 0f : (position.x - rect.x * Screen.width) / pixelWidth * 2f - 1f;
            float y = pixelHeight == 0 ? 0f : (position.y - rect.y * Screen.height) / pixelHeight * 2f - 1f;
            float halfHeight = HalfHeight;
            float scale = orthographic ? 1f : position.z;
            Vector3 local = new Vector3(x * halfHeight * aspect * scale, y * halfHeight * scale, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, NearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, NearClipPlane + 1f));
            return new Ray(near, far - near);
        }
    }
}
