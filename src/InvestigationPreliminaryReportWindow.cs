/*
 * Shows a preliminary report naming the first allocated cop and the investigation. On close it
 * tells the callback whether the player chose to open the investigation; the flag is reset on each
 * Show, so closing any other way passes false.
 */
using TMPro;
using System;
using UnityEngine;
using UnityEngine.UI;

public class InvestigationPreliminaryReportWindow : BaseWindowSingleton<InvestigationPreliminaryReportWindow>
{
	[SerializeField] private TextMeshProUGUI Message;
	[SerializeField] private Image Image;

	private Action<bool> callback;
	private bool openInvestigation;

	public void Show(InvestigationAssignment investigation, Action<bool> callback)
	{
		this.callback = callback;
		// The first allocated resource is used as an Employee, so the assignment needs at least
		// one resource of that type.
		var cop = investigation.AllocatedResources[0] as Employee;
		Message.text = string.Format(TextDatabase.Localize("InvestigationPreliminaryReport"), $"<b>{cop.FullName}</b>", $"<b>{investigation.InvestigationName}</b>");
		Image.sprite = investigation.Image;
		openInvestigation = false;
		Open();
	}

	public void OpenInvestigation()
	{
		openInvestigation = true;
		Close();
	}

	protected override void OnClose()
	{
		callback(openInvestigation);
	}
}
