using System;
using System.Collections.Generic;
using UnityEngine;

public class SkinnedMeshCombine
{
	/// <summary>
	/// Merges skinned meshes into one renderer under rootTransform and destroys the source
	/// GameObjects. Needs at least one renderer, and all of them share the first renderer's
	/// material.
	/// </summary>
	public static SkinnedMeshRenderer Combine(List<SkinnedMeshRenderer> smRenderers, Transform rootTransform)
	{
		Vector3 position = rootTransform.position;
		Quaternion rotation = rootTransform.rotation;
		// The root is moved to the origin so the mesh transforms and bind poses are computed in
		// root space; it is restored at the end.
		rootTransform.position = Vector3.zero;
		rootTransform.rotation = Quaternion.identity;
		List<Transform> list = new List<Transform>();
		List<BoneWeight> list2 = new List<BoneWeight>();
		List<CombineInstance> list3 = new List<CombineInstance>();
		int num = 0;
		foreach (SkinnedMeshRenderer skinnedMeshRenderer in smRenderers)
		{
			num += skinnedMeshRenderer.sharedMesh.subMeshCount;
		}
		int[] array = new int[num];
		int num2 = 0;
		for (int i = 0; i < smRenderers.Count; i++)
		{
			SkinnedMeshRenderer skinnedMeshRenderer2 = smRenderers[i];
			BoneWeight[] boneWeights = skinnedMeshRenderer2.sharedMesh.boneWeights;
			foreach (BoneWeight boneWeight in boneWeights)
			{
				BoneWeight item = boneWeight;
				// Bone indices are offset by the bones already appended, for example a second mesh
				// after 20 bones maps its bone 0 to 20.
				item.boneIndex0 += num2;
				item.boneIndex1 += num2;
				item.boneIndex2 += num2;
				item.boneIndex3 += num2;
				list2.Add(item);
			}
			num2 += skinnedMeshRenderer2.bones.Length;
			Transform[] bones = skinnedMeshRenderer2.bones;
			foreach (Transform item2 in bones)
			{
				list.Add(item2);
			}
			CombineInstance combineInstance = default(CombineInstance);
			combineInstance.mesh = skinnedMeshRenderer2.sharedMesh;
			// Indexed by renderer but sized by total submesh count; this array is never read
			// afterwards.
			array[i] = combineInstance.mesh.vertexCount;
			combineInstance.transform = skinnedMeshRenderer2.transform.localToWorldMatrix;
			list3.Add(combineInstance);
		}
		List<Matrix4x4> list4 = new List<Matrix4x4>();
		for (int k = 0; k < list.Count; k++)
		{
			if (list[k] == null)
			{
				// A missing bone gets an identity bind pose so the bone and bindpose arrays stay
				// the same length.
				list4.Add(Matrix4x4.identity);
			}
			else
			{
				list4.Add(list[k].worldToLocalMatrix * rootTransform.localToWorldMatrix);
			}
		}
		GameObject gameObject = new GameObject("Combined Mesh");
		gameObject.transform.SetParent(rootTransform, false);
		SkinnedMeshRenderer skinnedMeshRenderer3 = gameObject.AddComponent<SkinnedMeshRenderer>();
		skinnedMeshRenderer3.sharedMesh = new Mesh();
		// Merged into one submesh with transforms applied, which is why only one material is
		// assigned.
		skinnedMeshRenderer3.sharedMesh.CombineMeshes(list3.ToArray(), true, true);
		skinnedMeshRenderer3.sharedMaterial = smRenderers[0].sharedMaterial;
		skinnedMeshRenderer3.bones = list.ToArray();
		skinnedMeshRenderer3.sharedMesh.boneWeights = list2.ToArray();
		skinnedMeshRenderer3.sharedMesh.bindposes = list4.ToArray();
		skinnedMeshRenderer3.sharedMesh.RecalculateBounds();
		for (int m = 0; m < smRenderers.Count; m++)
		{
			UnityEngine.Object.DestroyImmediate(smRenderers[m].gameObject);
		}
		rootTransform.position = position;
		rootTransform.rotation = rotation;
		return skinnedMeshRenderer3;
	}
}
