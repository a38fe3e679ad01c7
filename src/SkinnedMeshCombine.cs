/*
 * Merges the given skinned mesh renderers into one new skinned renderer parented under the root,
 * then destroys the source objects. While it works, the root is moved to the origin with no
 * rotation, so mesh transforms and bind poses come out in root space. The original pose is
 * restored at the end. Bone arrays are joined in list order, and each bone weight's indices are
 * shifted by the count of bones that came before its renderer. The list must hold at least one
 * renderer, because its first material is used for the result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkinnedMeshCombine
{
	public static SkinnedMeshRenderer Combine(List<SkinnedMeshRenderer> smRenderers, Transform rootTransform)
	{
		Vector3 position = rootTransform.position;
		Quaternion rotation = rootTransform.rotation;
		rootTransform.position = Vector3.zero;
		rootTransform.rotation = Quaternion.identity;
		List<Transform> combinedBones = new List<Transform>();
		List<BoneWeight> combinedBoneWeights = new List<BoneWeight>();
		List<CombineInstance> combineInstances = new List<CombineInstance>();
		int totalSubMeshCount = 0;
		foreach (SkinnedMeshRenderer skinnedMeshRenderer in smRenderers)
		{
			totalSubMeshCount += skinnedMeshRenderer.sharedMesh.subMeshCount;
		}
		int[] vertexCounts = new int[totalSubMeshCount];
		int boneOffset = 0;
		for (int i = 0; i < smRenderers.Count; i++)
		{
			SkinnedMeshRenderer sourceRenderer = smRenderers[i];
			BoneWeight[] boneWeights = sourceRenderer.sharedMesh.boneWeights;
			foreach (BoneWeight boneWeight in boneWeights)
			{
				BoneWeight item = boneWeight;
				// For example, if the first renderer has 20 bones, a weight on bone 3 of the
				// second renderer becomes index 23 in the combined array.
				item.boneIndex0 += boneOffset;
				item.boneIndex1 += boneOffset;
				item.boneIndex2 += boneOffset;
				item.boneIndex3 += boneOffset;
				combinedBoneWeights.Add(item);
			}
			boneOffset += sourceRenderer.bones.Length;
			Transform[] bones = sourceRenderer.bones;
			foreach (Transform bone in bones)
			{
				combinedBones.Add(bone);
			}
			CombineInstance combineInstance = default(CombineInstance);
			combineInstance.mesh = sourceRenderer.sharedMesh;
			vertexCounts[i] = combineInstance.mesh.vertexCount;
			combineInstance.transform = sourceRenderer.transform.localToWorldMatrix;
			combineInstances.Add(combineInstance);
		}
		List<Matrix4x4> bindposes = new List<Matrix4x4>();
		for (int k = 0; k < combinedBones.Count; k++)
		{
			// A missing bone gets an identity bind pose, so the bind poses stay aligned one to one
			// with the bones array.
			if (combinedBones[k] == null)
			{
				bindposes.Add(Matrix4x4.identity);
			}
			else
			{
				bindposes.Add(combinedBones[k].worldToLocalMatrix * rootTransform.localToWorldMatrix);
			}
		}
		GameObject gameObject = new GameObject("Combined Mesh");
		// Passing false keeps a zero local offset, so the new object sits exactly at the root.
		gameObject.transform.SetParent(rootTransform, false);
		SkinnedMeshRenderer combinedRenderer = gameObject.AddComponent<SkinnedMeshRenderer>();
		combinedRenderer.sharedMesh = new Mesh();
		// Passing true twice merges every submesh into one and bakes each source's world matrix
		// into the vertices. As a result the single submesh shows only the first renderer's
		// material.
		combinedRenderer.sharedMesh.CombineMeshes(combineInstances.ToArray(), true, true);
		combinedRenderer.sharedMaterial = smRenderers[0].sharedMaterial;
		combinedRenderer.bones = combinedBones.ToArray();
		combinedRenderer.sharedMesh.boneWeights = combinedBoneWeights.ToArray();
		combinedRenderer.sharedMesh.bindposes = bindposes.ToArray();
		combinedRenderer.sharedMesh.RecalculateBounds();
		for (int m = 0; m < smRenderers.Count; m++)
		{
			// The sources are destroyed at once, so the renderers in the list cannot be used after
			// this call returns.
			UnityEngine.Object.DestroyImmediate(smRenderers[m].gameObject);
		}
		rootTransform.position = position;
		rootTransform.rotation = rotation;
		return combinedRenderer;
	}
}
