// Stand-in for UnityEngine.Mesh, MeshFilter, CombineInstance and BoneWeight (Unity engine): mesh data held in memory; drawn by nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private readonly List<Vector3> points = new List<Vector3>();
        private readonly List<Vector2> uv = new List<Vector2>();
        private readonly List<List<int>> submeshes = new List<List<int>> { new List<int>() };

        public Mesh()
        {
            name = string.Empty;
        }

        public int vertexCount
        {
            get { return points.Count; }
        }

        public Vector3[] vertices
        {
            get { return points.ToArray(); }
        }

        /// <summary>The box around the vertices.</summary>
        public Bounds bounds
        {
            get
            {
                if (points.Count == 0)
                {
                    return new Bounds(Vector3.zero, Vector3.zero);
                }
                Vector3 min = points[0], max = points[0];
                foreach (Vector3 p in points)
                {
                    min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                    max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public int subMeshCount
        {
            get { return submeshes.Count; }
        }

        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];

        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];

        public void Clear()
        {
            points.Clear();
            uv.Clear();
            submeshes.Clear();
            submeshes.Add(new List<int>());
            boneWeights = new BoneWeight[0];
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            points.Clear();
            points.AddRange(inVertices);
        }

        /// <summary>
        /// The channel is ignored. Every call replaces one shared UV list, whereas Unity keeps a
        /// separate set of UVs per channel.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs)
        {
            uv.Clear();
            uv.AddRange(uvs);
        }

        /// <summary>
        /// A submesh index past the end grows the list here, where Unity refuses it.
        /// calculateBounds is ignored.
        /// </summary>
        public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds)
        {
            while (submeshes.Count <= submesh)
            {
                submeshes.Add(new List<int>());
            }
            submeshes[submesh] = new List<int>(triangles);
        }

        /// <summary>Appends the meshes' vertices (moved by their matrices when asked) and triangles.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            Clear();
            submeshes.Clear();
            foreach (CombineInstance instance in combine)
            {
                Mesh source = instance.mesh;
                if (source == null)
                {
                    continue;
                }
                int offset = points.Count;
                foreach (Vector3 v in source.points)
                {
                    points.Add(useMatrices ? (Vector3)(instance.transform * new Vector4(v.x, v.y, v.z, 1f)) : v);
                }
                uv.AddRange(source.uv);
                // Every submesh of each source is copied. Unity takes only the submesh named by
                // the instance's subMeshIndex, which this stub's CombineInstance lacks.
                foreach (List<int> triangles in source.submeshes)
                {
                    List<int> moved = triangles.ConvertAll(i => i + offset);
                    if (mergeSubMeshes && submeshes.Count > 0)
                    {
                        submeshes[0].AddRange(moved);
                    }
                    else
                    {
                        submeshes.Add(moved);
                    }
                }
            }
            if (submeshes.Count == 0)
            {
                submeshes.Add(new List<int>());
            }
        }

        public void RecalculateBounds()
        {
        }
    }

    public struct BoneWeight
    {
        public int boneIndex0;
        public int boneIndex1;
        public int boneIndex2;
        public int boneIndex3;
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }
}
