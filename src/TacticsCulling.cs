/*
 * Hides and shows scene objects as their bounding spheres leave and enter a camera's view, using a
 * CullingGroup. Editor context-menu commands build the serialized ObjectCulling list from
 * ObjectsToAdd. Awake turns the list into spheres whose indices match list positions, Start
 * applies the first visibility, and the state-change callback toggles entries afterwards. Entries
 * with a Cloth stay active and switch only their renderers and cloth fading; other entries are
 * activated or deactivated as a whole GameObject.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class TacticsCulling : MonoBehaviour
{
	[Serializable]
	public class ObjectCulling
	{
		public Vector3 Position;

		public float Radius;

		public GameObject Target;

		public Cloth Cloth;

		public List<Renderer> Renderers = new List<Renderer>();

		/// <summary>
		/// Without a Cloth the whole Target is toggled, scripts included. With one, only the listed
		/// renderers and the cloth's fading change, and the GameObject stays active.
		/// </summary>
		public void SetRenderers(bool enabled)
		{
			if (Cloth == null)
			{
				Target.SetActive(enabled);
				return;
			}
			for (int i = 0; i < Renderers.Count; i++)
			{
				Renderers[i].enabled = enabled;
			}
			Cloth.SetEnabledFading(enabled);
		}
	}

	[SerializeField]
	private Camera Camera;

	[SerializeField]
	[Tooltip("Radius of the generated culling objects")]
	private float Radius = 1f;

	[SerializeField]
	public List<ObjectCulling> Objects;

	private CullingGroup group;

	[SerializeField]
	private GameObject[] ObjectsToAdd;

	[SerializeField]
	[Tooltip("Offset to the object's pivot point when generating the bounds")]
	private Vector3 Offset;

	/// <summary>
	/// Removes the renderer from every entry's list so later toggles no longer touch it.
	/// </summary>
	public void CleanupRenderers(Renderer rendererToRemove)
	{
		foreach (ObjectCulling @object in Objects)
		{
			@object.Renderers.Remove(rendererToRemove);
		}
	}

	private void Awake()
	{
		// An empty list creates no CullingGroup.
		if (Objects == null || Objects.Count == 0)
		{
			return;
		}
		// Sphere positions are copied once here, so moving a Target later does not move its
		// sphere.
		BoundingSphere[] spheres = new BoundingSphere[Objects.Count];
		for (int i = 0; i < Objects.Count; i++)
		{
			spheres[i] = new BoundingSphere(Objects[i].Position, Objects[i].Radius);
		}
		group = new CullingGroup();
		group.targetCamera = Camera;
		group.SetBoundingSpheres(spheres);
		group.SetBoundingSphereCount(spheres.Length);
		group.onStateChanged = CullingChanged;
	}

	private void Start()
	{
		for (int i = 0; i < Objects.Count; i++)
		{
			// The initial state is forced here because onStateChanged reports only changes.
			Objects[i].SetRenderers(group.IsVisible(i));
		}
	}

	private void HideItem(int idex)
	{
		Objects[idex].Target.SetActive(value: false);
	}

	private void CullingChanged(CullingGroupEvent sphere)
	{
		// sphere.index is a position in Objects, so the list must not be reordered after Awake.
		ObjectCulling objectCulling = Objects[sphere.index];
		if (sphere.hasBecomeVisible)
		{
			objectCulling.SetRenderers(enabled: true);
		}
		if (sphere.hasBecomeInvisible)
		{
			objectCulling.SetRenderers(enabled: false);
		}
	}

	[ContextMenu("Generate Bounds On Ground")]
	private void GenerateBoundsOnGround()
	{
		if (ObjectsToAdd == null || ObjectsToAdd.Length == 0)
		{
			return;
		}
		for (int i = 0; i < ObjectsToAdd.Length; i++)
		{
			GameObject gameObject = ObjectsToAdd[i];
			if (!(gameObject == null))
			{
				ObjectCulling objectCulling = new ObjectCulling();
				objectCulling.Target = gameObject;
				objectCulling.Target.GetComponentsInChildren(objectCulling.Renderers);
				Vector3 center = gameObject.transform.position + Offset;
				// The centre is flattened to y = 0 so the sphere sits on the ground;
				// GenerateNormalBounds keeps the height.
				center.y = 0f;
				objectCulling.Position = center;
				objectCulling.Radius = Radius;
				objectCulling.Cloth = gameObject.GetComponentInChildren<Cloth>();
				Objects.Add(objectCulling);
			}
		}
		// Clearing the input makes a second run of either command return early instead of adding
		// duplicate entries.
		ObjectsToAdd = null;
	}

	[ContextMenu("Generate Normal Bounds")]
	private void GenerateNormalBounds()
	{
		if (ObjectsToAdd == null || ObjectsToAdd.Length == 0)
		{
			return;
		}
		for (int i = 0; i < ObjectsToAdd.Length; i++)
		{
			GameObject gameObject = ObjectsToAdd[i];
			if (!(gameObject == null))
			{
				ObjectCulling objectCulling = new ObjectCulling();
				objectCulling.Target = gameObject;
				objectCulling.Target.GetComponentsInChildren(objectCulling.Renderers);
				objectCulling.Position = gameObject.transform.position + Offset;
				objectCulling.Radius = Radius;
				objectCulling.Cloth = gameObject.GetComponentInChildren<Cloth>();
				Objects.Add(objectCulling);
			}
		}
		ObjectsToAdd = null;
	}

	[ContextMenu("Get Rendereers")]
	private void GetRenderers()
	{
		for (int i = 0; i < Objects.Count; i++)
		{
			ObjectCulling objectCulling = Objects[i];
			if (objectCulling.Target != null)
			{
				// Refills each entry's renderer list from its Target's current children.
				objectCulling.Target.GetComponentsInChildren(objectCulling.Renderers);
			}
		}
	}

	private void OnDrawGizmosSelected()
	{
		if (Objects == null)
		{
			return;
		}
		for (int i = 0; i < Objects.Count; i++)
		{
			ObjectCulling objectCulling = Objects[i];
			Gizmos.DrawWireSphere(objectCulling.Position, objectCulling.Radius);
		}
	}

	private void OnDestroy()
	{
		if (group != null)
		{
			// Nulling the field after Dispose prevents a second Dispose.
			group.Dispose();
			group = null;
		}
	}
}
