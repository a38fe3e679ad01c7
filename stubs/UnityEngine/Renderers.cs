// Stand-in for UnityEngine.Renderer and its kinds (Unity engine): hold materials and settings; draw nothing.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] shared = new Material[0];
        [System.NonSerialized] private bool instanced;
        [System.NonSerialized] private MaterialPropertyBlock propertyBlock;

        public bool enabled { get; set; } = true;

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set
            {
                shared = new[] { value };
                instanced = false;
            }
        }

        /// <summary>The renderer's own copy of its materials, made on first use as Unity does.</summary>
        public Material material
        {
            get { return materials.Length > 0 ? shared[0] : null; }
            set
            {
                shared = new[] { value };
                instanced = true;
            }
        }

        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    for (int i = 0; i < shared.Length; i++)
                    {
                        if (shared[i] != null)
                        {
                            shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
                        }
                    }
                    instanced = true;
                }
                return (Material[])shared.Clone();
            }
        }

        /// <summary>
        /// Unity accepts null to clear the block; here null throws when its properties are read.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            propertyBlock = new MaterialPropertyBlock();
            properties.properties.CopyTo(propertyBlock.properties);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            (propertyBlock ?? new MaterialPropertyBlock()).properties.CopyTo(dest.properties);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    public sealed class TrailRenderer : Renderer
    {
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        /// <summary>
        /// Empty: no trail points are kept, while Unity's Clear erases the trail drawn so far.
        /// </summary>
        public void Clear()
        {
        }
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[0];

        public int positionCount
        {
            get { return points.Length; }
            set { System.Array.Resize(ref points, value); }
        }

        public void SetPositions(Vector3[] positions)
        {
            System.Array.Copy(positions, points, System.Math.Min(positions.Length, points.Length));
        }
    }
}
