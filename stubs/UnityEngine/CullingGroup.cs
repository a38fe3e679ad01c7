// Stand-in for UnityEngine.CullingGroup (Unity engine): holds its spheres; culls nothing, so every sphere is visible and no change is reported.
using System;

namespace UnityEngine
{
    public sealed class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        private BoundingSphere[] spheres = new BoundingSphere[0];
        private int count;

        public Camera targetCamera { get; set; }

        public StateChanged onStateChanged { get; set; }

        public void SetBoundingSpheres(BoundingSphere[] array)
        {
            spheres = array;
        }

        public void SetBoundingSphereCount(int count)
        {
            this.count = count;
        }

        public bool IsVisible(int index)
        {
            // Every sphere in range is visible here; Unity culls against the camera.
            return index >= 0 && index < count && index < spheres.Length;
        }

        public void Dispose()
        {
            spheres = new BoundingSphere[0];
            count = 0;
        }
    }

    public struct CullingGroupEvent
    {
        public int index { get; }
        public bool hasBecomeVisible { get; }
        public bool hasBecomeInvisible { get; }
    }

    public struct BoundingSphere
    {
        public Vector3 position;
        public float radius;

        public BoundingSphere(Vector3 pos, float rad)
        {
            position = pos;
            radius = rad;
        }
    }
}
