/*
 * A hostage on the tactics grid that never blocks its cell, and lets units stop on that cell only
 * once it is dead. Kill marks it dead, plays the death animation and adds blood and a death
 * marker. Visibility is either forced through OverrideVisibility or, when no override is set,
 * computed by UpdateVisibility from the battleground.
 */
using UnityEngine;

public class Hostage : TacticsObject
{
	public override bool BlocksCell
	{
		get
		{
			return false;
		}
	}

	public override bool CanUnitStopOnCell
	{
		get
		{
			return IsDead;
		}
	}

	public bool IsDead { get; set; }

	/// <summary>
	/// Must run before either visibility method, because both depend on battle.
	/// </summary>
	public void Initialize(Battle battle, int x, int y)
	{
		this.battle = battle;
		base.transform.position = CellData.GetCellWorldPos3D(x, y);
		GridX = x;
		GridY = y;
		Animator.SetTrigger("Arrest");
	}

	public void OverrideVisibility(bool? visibility)
	{
		overrideVisibility = visibility;
		if (!overrideVisibility.HasValue)
		{
			// Clearing the override re-queries the battleground at once, with no cop.
			UpdateVisibility(null);
		}
		else
		{
			IsVisible = visibility.Value;
		}
	}

	/// <summary>
	/// Returns true only when this call made the hostage visible. It returns false while an
	/// override is set or once the hostage is already visible, so this method never clears
	/// visibility.
	/// </summary>
	public bool UpdateVisibility(Cop cop = null)
	{
		if (overrideVisibility != null)
		{
			return false;
		}
		if (IsVisible)
		{
			return false;
		}
		bool visibleNow = battle.Battleground.IsObjectVisible(this);
		if (IsVisible == visibleNow)
		{
			return false;
		}
		IsVisible = visibleNow;
		if (IsVisible)
		{
			// A newly seen hostage blinks a red outline.
			StartCoroutine(ShowBlinkingOutline(OutlineColor));
		}
		return IsVisible;
	}

	public void Kill()
	{
		IsDead = true;
		Animator.SetTrigger("Death");
		BattleFieldEffectsManager.AddBlood(base.GridX, base.GridY, true, 0);
		UnitOverlayInfoManager.AddMarker(this, OverlayMarkers.Death, 0);
	}

	private void OnHideItemCallback(int item)
	{
	}

	private void OnAction()
	{
	}

	private void OnActionEnded()
	{
	}

	public static readonly Color OutlineColor = new Color(0.675f, 0.17f, 0.17f, 1f);

	[SerializeField]
	private Animator Animator;

	[SerializeField]
	public Transform AimTarget;

	private Battle battle;

	private bool? overrideVisibility;
}
