/*
 * Shows one cop's portrait on the start screen. The background is tinted once the cop has any
 * skill, and animator bools mark the selected state. Clicking the portrait asks the owning screen
 * to select its cop.
 */
using UnityEngine;
using UnityEngine.UI;

public class TacticsUnitPortrait : MonoBehaviour
{
	[SerializeField] Animator Animator;
	[SerializeField] Image Portrait;
	[SerializeField] Image Background;
	[SerializeField] Color NormalColor;
	[SerializeField] Color SkillsSelectedColor;
	Cop cop;
	TacticsStartScreen screen;
	/// <summary>
	/// The hashes are computed once for all portraits instead of on each animator call.
	/// </summary>
	static int IsSelectedHash = Animator.StringToHash("IsSelected");
	static int NormalHash = Animator.StringToHash("Normal");

	public void Initialze(Cop cop, TacticsStartScreen screen)
	{
		this.cop = cop;
		this.screen = screen;
		Portrait.sprite = cop.EmployeeData.Portrait;
		UpdateColor();
	}

	public void Select()
	{
		Animator.SetBool(IsSelectedHash, true);
	}

	public void Deselect()
	{
		Animator.SetBool(IsSelectedHash, false);
        // Deselect also clears the Normal bool, which Select never sets.
        Animator.SetBool(NormalHash, false);
    }

	public void UpdateColor()
	{
        // UpdateColor reads the cop's current skill list, so the screen calls it again after each
        // change.
        Background.color = cop.Skills.Count > 0 ? SkillsSelectedColor : NormalColor;
    }

    public void OnClick()
	{
		screen.SelectCop(cop);
	}
}
