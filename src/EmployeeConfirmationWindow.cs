/*
 * Yes/no window for an employee action that may cost money. Show fills the info card and message,
 * enables Yes only when the player has neededMoney, and stores the callback. OnClose then passes
 * the chosen answer to that callback after either button closes the window.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EmployeeConfirmationWindow : BaseWindowSingleton<EmployeeConfirmationWindow>
{
	private static int ZoomHash = Animator.StringToHash("Zoom");

	[SerializeField]
	private UnitInfoCard UnitInfo;
	[SerializeField]
	private TextMeshProUGUI Message;
	[SerializeField]
	private Button YesButton;
	[SerializeField]
	private TextMeshProUGUI YesText;

	private Action<bool> callback;

	private bool accepted;

	public void Show(Employee employee, string message, int neededMoney, bool zoomAnimation, Action<bool> callback)
	{
		UnitInfo.Initialize(employee);
		Message.text = message;
		this.callback = callback;

		int playerMoney = GameManager.State.Jack.Money;
		// The button state uses the same comparison as the label below, so a disabled Yes always
		// shows the shortfall text when neededMoney is positive.
		YesButton.interactable = playerMoney >= neededMoney;

		YesText.text = TextDatabase.Localize("Yes");
		// Affordable costs are appended to the label, for example "Yes (" plus the formatted 50
		// plus ")"; otherwise the label becomes the localized shortfall text.
		if (neededMoney > 0)
		{
			if (GameManager.State.Jack.Money >= neededMoney)
			{
				YesText.text += " (" + GameUtilities.FormatMoney(neededMoney) + ")";
			}
			else
			{
				YesText.text = string.Format(TextDatabase.Localize("DontHaveNeededMoney"), neededMoney);
			}
		}

		Open();
		Animator.SetBool(ZoomHash, zoomAnimation);
	}

	public void OnYes()
	{
		accepted = true;
		Close();
	}

	public void OnNo()
	{
		accepted = false;
		Close();
	}

	protected override void OnClose()
	{
		base.OnClose();
		// The callback is cleared after use so the next Show starts without a stale handler.
		callback(accepted);
		callback = null;
	}
}
