/*
 * Shows a localized success or failure title with a description and runs the given callback when
 * the window closes.
 */
using System;
using TMPro;
using UnityEngine;

public class InterrogationResultWindow : BaseWindowSingleton<InterrogationResultWindow>
{
	[Space(20f)]
	[SerializeField]
	private TextMeshProUGUI Title;

	[SerializeField]
	private TextMeshProUGUI Description;

	private Action callback;

	public void Show(bool success, string description, Action callback)
	{
		if (success)
		{
			Title.text = TextDatabase.Localize("InterrogationSuccessTitle");
		}
		else
		{
			Title.text = TextDatabase.Localize("InterrogationFailTitle");
		}
		Description.text = description;
		this.callback = callback;
		Open();
	}

	protected override void OnClose()
	{
		// The callback is cleared before it is invoked, so a callback that reopens this window
		// keeps its own new callback. Show needs a non-null callback.
		Action action = callback;
		callback = null;
		action();
	}
}
