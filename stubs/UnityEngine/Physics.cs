// Stand-in for UnityEngine's physics types (Unity engine): plain state; nothing moves or collides, rays hit nothing.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool useGravity { get; set; } = true;

        public void AddForce(Vector3 force, ForceMode mode)
        {
        }
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; }
    }

    public sealed class Cloth : Component
    {
        public ClothSkinningCoefficient[] coefficients { get; } = new ClothSkinningCoefficient[0];
        public Vector3[] vertices { get; } = new Vector3[0];

        public void SetEnabledFading(bool enabled)
        {
        }
    }

    public struct ClothSkinningCoefficient
    {
        public float maxDistance;
    }

    public static class Physics
    {
        /// <summary>
        /// Always reports no hit, whatever the arguments, unlike Unity, which tests the scene's
        /// colliders.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return false;
        }
    }

    public struct LayerMask
    {
        private int m_Mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }
    }
}
