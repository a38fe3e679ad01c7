/*
 * Base component for objects on the tactics grid. It holds grid coordinates, visibility flags and
 * the renderers it tints. Each frame, Update moves alpha toward 1 while the object is visible and
 * has not disappeared, or toward 0 otherwise, and passes the result through SetColor. SetColor
 * hides the renderers at alpha 0 and otherwise writes a per-renderer property block colour. After
 * Disappear, the object is deactivated once alpha reaches 0. Subclasses add per-frame work through
 * OnUpdate and override BlocksCell and CanUnitStopOnCell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TacticsObject : MonoBehaviour
{
	[SerializeField]
	private Renderer[] Renderers;

	[SerializeField]
	private AnimationCurve BlinkCurve;

	/// <summary>
	/// The id for _Color is resolved once, on the first SetColor call that reaches it, and is
	/// shared by all instances.
	/// </summary>
	private static int ColorId = -1;

	private List<MaterialPropertyBlock> propertyBlocks;

	[NonSerialized]
	private List<Color> initialColors;

	protected Color disabledColor = new Color(0.75f, 0.75f, 0.75f, 1f);

	private bool renderersEnabled = true;

	/// <summary>
	/// Starting just above zero means the first Update with any time step changes alpha, so
	/// SetColor is applied right away in whichever direction the object is fading.
	/// </summary>
	private float alpha = 0.01f;

	public int GridX { get; set; }

	public int GridY { get; set; }

	public Vector3 GridWorldPosition3D
	{
		get
		{
			return CellData.GetCellWorldPos3D(GridX, GridY);
		}
	}

	public Vector3 GridWorldPosition2D
	{
		get
		{
			return CellData.GetCellWorldPos2D(GridX, GridY);
		}
	}

	public bool IsVisible { get; protected set; }

	public bool Disappeared { get; private set; }

	public virtual bool BlocksCell
	{
		get
		{
			return true;
		}
	}

	public virtual bool CanUnitStopOnCell
	{
		get
		{
			return false;
		}
	}

	public void SetColor(Color color)
	{
		if (color.a == 0f)
		{
			ToggleRenderers(false);
			return;
		}
		ToggleRenderers(true);
		// The blocks and base colours are built on the first call with nonzero alpha, one per
		// Renderers entry. The tint is multiplied by the shared material's colour: white at alpha
		// 0.5 on a base of (r,g,b,1) gives (r,g,b,0.5).
		if (this.propertyBlocks == null)
		{
			if (TacticsObject.ColorId == -1)
			{
				TacticsObject.ColorId = Shader.PropertyToID("_Color");
			}
			this.propertyBlocks = new List<MaterialPropertyBlock>();
			this.initialColors = new List<Color>();
			for (int i = 0; i < this.Renderers.Length; i++)
			{
				Material sharedMaterial = this.Renderers[i].sharedMaterial;
				this.initialColors.Add(sharedMaterial.color);
				this.propertyBlocks.Add(new MaterialPropertyBlock());
			}
		}
		for (int j = 0; j < this.Renderers.Length; j++)
		{
			this.propertyBlocks[j].SetColor(TacticsObject.ColorId, color * this.initialColors[j]);
			this.Renderers[j].SetPropertyBlock(this.propertyBlocks[j]);
		}
	}

	private void ToggleRenderers(bool value)
	{
		if (renderersEnabled == value)
		{
			return;
		}
		renderersEnabled = value;
		for (int i = 0; i < Renderers.Length; i++)
		{
			Renderers[i].enabled = value;
		}
	}

	public void Disappear()
	{
		Disappeared = true;
	}

	public float GetCellDistanceTo(TacticsObject obj)
	{
		// This is straight-line distance in cells, not a step count: (0,0) to (3,4) gives 5.
		return Vector2.Distance(new Vector2(GridX, GridY), new Vector2(obj.GridX, obj.GridY));
	}

	[ContextMenu("GetRenderers")]
	private void GetRenderers()
	{
		Renderers = GetComponentsInChildren<Renderer>();
	}

	/// <summary>
	/// Time advances at half speed, so the blink lasts about two seconds. The curve, sampled from 0
	/// to 1, sets the outline alpha each frame before the outline is cleared.
	/// </summary>
	public IEnumerator ShowBlinkingOutline(Color color)
	{
		color.a = 0f;
		OutlineEffect outline = OutlineEffectManager.SetOutline(base.gameObject, null, color, true);
		float time = 0f;
		while (time < 1f)
		{
			yield return null;
			time += Time.deltaTime * 0.5f;
			color.a = BlinkCurve.Evaluate(time);
			outline.Color = color;
		}
		outline.ClearOutline();
		yield return 0;
	}

	protected virtual void OnUpdate()
	{
	}

	private void Update()
	{
		OnUpdate();
		float newAlpha = alpha;
		if (IsVisible && !Disappeared)
		{
			// At 2 per second, a full fade in or out takes half a second.
			newAlpha = Mathf.Clamp01(alpha + Time.deltaTime * 2f);
		}
		else
		{
			newAlpha = Mathf.Clamp01(alpha - Time.deltaTime * 2f);
		}
		if (newAlpha != alpha)
		{
			alpha = newAlpha;
			SetColor(new Color(1f, 1f, 1f, alpha));
		}
		// Deactivation waits until the fade-out has reached zero.
		if (Disappeared && alpha <= 0f)
		{
			base.gameObject.SetActive(false);
		}
	}

	[ContextMenu("Combine Meshes")]
	private void CombineMeshes()
	{
		List<SkinnedMeshRenderer> list = new List<SkinnedMeshRenderer>();
		for (int i = 0; i < Renderers.Length; i++)
		{
			SkinnedMeshRenderer skinnedMeshRenderer = Renderers[i] as SkinnedMeshRenderer;
			if (!(skinnedMeshRenderer == null))
			{
				list.Add(skinnedMeshRenderer);
			}
		}
		// Only skinned renderers are combined; any other renderers are left out of the new
		// Renderers array.
		SkinnedMeshRenderer skinnedMeshRenderer2 = SkinnedMeshCombine.Combine(list, base.transform);
		Renderers = new Renderer[]
		{
			skinnedMeshRenderer2
		};
	}
}
