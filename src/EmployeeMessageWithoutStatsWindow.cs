/*
 * Message flow matching the stats version, but showing the portrait, surname and energy bar. It
 * includes the chained list display, where each close opens the next employee.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EmployeeMessageWithoutStatsWindow : BaseWindowSingleton<EmployeeMessageWithoutStatsWindow>
{
	private static int ZoomHash = Animator.StringToHash("Zoom");

	[SerializeField]
	private Image Portrait;
	[SerializeField]
	private TextMeshProUGUI Surname;
	[SerializeField]
	private TextMeshProUGUI Message;
	[SerializeField]
	private Image EnergyBar;

	private Action closeCallback;

	public void Show(Employee employee, string message, bool zoomAnimation, Action callback)
	{
		Portrait.sprite = employee.Portrait;
		Surname.text = employee.Surname;
		Message.text = message;

		// The fill is energy over the maximum, so 2 of 4 gives 0.5; the color index is energy
		// minus one, so energy 1 picks the first color.
		EnergyBar.fillAmount = (float)employee.Stats.Energy / (float)GameParametersDatabase.Instance.EmployeeMaxEnergy;
		EnergyBar.color = EmployeeDatabase.Instance.EnergyColors[employee.Stats.Energy - 1];

		closeCallback = callback;
		Open();
		Animator.SetBool(ZoomHash, zoomAnimation);
	}

	public void Show(List<Employee> employees, string overrideMessage, bool zoomAnimation, Action callback)
	{
		ShowCopListRecursive(employees, 0, overrideMessage, zoomAnimation, callback);
	}

	/// <summary>
	/// An empty list invokes callback at once without opening the window.
	/// </summary>
	private void ShowCopListRecursive(List<Employee> cops, int index, string overrideMessage, bool zoomAnimation, Action callback)
	{
		if (index < cops.Count)
		{
			Show(cops[index], overrideMessage ?? cops[index].CharacterPresetMessage(1), zoomAnimation, () =>
			{
				ShowCopListRecursive(cops, index + 1, overrideMessage, zoomAnimation, callback);
			});
		}
		else
		{
			callback?.Invoke();
		}
	}

	protected override void OnClose()
	{
		base.OnClose();
		// Copying and then clearing keeps the next employee's callback, stored during the invoke,
		// from being erased.
		Action currentCloseCallback = closeCallback;
		closeCallback = null;
		currentCloseCallback?.Invoke();
	}
}
