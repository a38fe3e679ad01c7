/*
 * Hub window that picks an entry animation from the unlocked features and enables the sub-screen
 * buttons that have content. It routes to the personnel, backlog, investigations, assaults or
 * gangs screens, and each handler closes this window before showing its target. The assault screen
 * gets a callback that reopens this hub.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AffairsScreen : BaseWindowSingleton<AffairsScreen>
{
	public override void Open()
	{
		base.Open();
	}

	protected override void OnOpen()
	{
		// Checks run from most to fewest unlocked features, so gangs and assaults together outrank
		// everything else; with nothing unlocked the default Enter1 stays.
		string trigger = "Enter1";
		if (GameManager.State.Gangs.IsUnlocked && GameManager.State.Assaults.IsUnlocked)
		{
			trigger = "Enter5";
		}
		else if (GameManager.State.Gangs.IsUnlocked)
		{
			trigger = "Enter4Gangs";
		}
		else if (GameManager.State.Assaults.IsUnlocked)
		{
			trigger = "Enter4Assault";
		}
		else if (GameManager.State.Investigations.IsUnlocked && GameManager.State.Backlog.IsUnlocked)
		{
			trigger = "Enter3";
		}
		else if (GameManager.State.Investigations.IsUnlocked)
		{
			trigger = "Enter2Investigations";
		}
		else if (GameManager.State.Backlog.IsUnlocked)
		{
			trigger = "Enter2Backlog";
		}
		this.ListAnimator.SetTrigger(trigger);
		this.InitializeButtons();
	}

	/// <summary>
	/// Indices 2, 3 and 4 are enabled only when there is a working case, an active assault or an
	/// active gang, in that order; other buttons are left unchanged.
	/// </summary>
	private void InitializeButtons()
	{
		int numWorkingCases = GameManager.State.Investigations.NumWorkingCases;
		this.Buttons[2].interactable = (numWorkingCases != 0);
		Assault activeAssault = GameManager.State.Assaults.ActiveAssault;
		this.Buttons[3].interactable = (activeAssault != null);
		int numActiveGangs = GameManager.State.Gangs.NumActiveGangs;
		this.Buttons[4].interactable = (numActiveGangs != 0);
	}

	public void OpenPersonnel()
	{
		this.Close();
		BaseWindowSingleton<PersonnelScreen>.Instance.Show();
	}

	public void OpenBacklog()
	{
		this.Close();
		BaseWindowSingleton<BacklogScreen>.Instance.Show();
	}

	public void OpenInvestigations()
	{
		this.Close();
		BaseWindowSingleton<InvestigationListWindow>.Instance.Show();
	}

	public void OpenAssaults()
	{
		this.Close();
		BaseWindowSingleton<AssaultScreen>.Instance.Show(GameManager.State.Assaults.ActiveAssault, delegate()
		{
			this.Open();
		}
		);
	}

	public void OpenGangs()
	{
		this.Close();
		// The gangs screen opens only if some gang is not closed; otherwise this window just
		// closes and nothing else appears.
		Gang gang = GameManager.State.Gangs.Items.Find((Gang g) => !g.IsClosed);
		if (gang != null)
		{
			BaseWindowSingleton<GangsListScreen>.Instance.Open();
		}
	}

	[SerializeField]
	private Animator ListAnimator;

	[SerializeField]
	private UIGroupNavigation Navigation;

	[SerializeField]
	private List<Button> Buttons;
}
