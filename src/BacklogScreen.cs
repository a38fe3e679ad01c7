/*
 * Shows the backlog tab and refreshes it on each Show. Its button returns to the affairs screen
 * but is ignored until the window is fully open.
 */
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class BacklogScreen : BaseWindowSingleton<BacklogScreen>
{
	public void Show()
	{
		base.Open();
		this.backlog.UpdateList();
	}

	public void OnButtonClicked()
	{
		if (!base.CompletelyOpen)
		{
			return;
		}
		this.Close();
		BaseWindowSingleton<AffairsScreen>.Instance.Open();
	}

	/// <summary>
	/// Overrides the base Update and does no per-frame work.
	/// </summary>
	protected override void Update()
	{
		if (!base.CompletelyOpen)
		{
			return;
		}
	}

	[SerializeField]
	private Transform Grid;

	[SerializeField]
	private BacklogDayItem BacklogDayItemTemplate;

	[SerializeField]
	private UITextLocalizer ContinueButtonText;

	[SerializeField]
	private BacklogTab backlog;
}
