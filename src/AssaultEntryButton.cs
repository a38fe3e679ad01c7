/*
 * A blueprint button for one assault entry. Animator fills show the intel and cop counts, and the
 * assignments panel appears once any intel exists. The intel and assignment windows receive
 * UpdateVisuals as a callback so that the button can refresh. In map mode the context menu ignores
 * clicks, and a click opens the intel window with its second argument set to true.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AssaultEntryButton : MonoBehaviour
{
	public bool IsVisible
	{
		get
		{
			return this.isVisible;
		}
		set
		{
			if (this.isVisible == value)
			{
				return;
			}
			this.isVisible = value;
			this.Animator.SetBool("IsVisible", this.isVisible);
		}
	}

	private void OnEnable()
	{
		// Enabling assumes the button is visible without touching the animator, so hiding it
		// afterwards always sends IsVisible false.
		this.isVisible = true;
	}

	public void Initialize(AssaultEntry entry)
	{
		this.entry = entry;
		this.UpdateVisuals();
	}

	public void UpdateVisuals()
	{
		this.Animator.SetInteger("Fill", this.entry.NumIntel);
		this.Animator.SetInteger("CopFill", this.entry.NumCops);
		this.Assignments.SetActive(this.entry.NumIntel > 0);
	}

	public void ShowIntel()
	{
		BaseWindowSingleton<AssaultIntelWindow>.Instance.Show(this.entry, false, null, new Action(this.UpdateVisuals));
	}

	public void ShowAssignments()
	{
		BaseCopSelectionWindowSingleton<AssaultAssignmentWindow>.Instance.Show(this.entry, true, new Action(this.UpdateVisuals));
	}

	public void SetToMapMode()
	{
		this.Menu.IgnoreClick = true;
		this.mapMode = true;
	}

	public void OnClick()
	{
		if (this.mapMode)
		{
			BaseWindowSingleton<AssaultIntelWindow>.Instance.Show(this.entry, true, null, null);
		}
	}

	[SerializeField]
	private int Index;

	[SerializeField]
	private Animator Animator;

	[SerializeField]
	private GameObject Assignments;

	[SerializeField]
	private ListItemWithContextMenu Menu;

	private AssaultEntry entry;

	private bool mapMode;

	private bool isVisible = true;
}
