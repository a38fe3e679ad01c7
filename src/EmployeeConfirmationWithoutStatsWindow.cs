/*
 * Yes/no window that shows only the portrait, surname, message and an energy bar instead of a full
 * info card. OnClose passes the button choice to the callback stored by Show.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EmployeeConfirmationWithoutStatsWindow : BaseWindowSingleton<EmployeeConfirmationWithoutStatsWindow>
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

	private Action<bool> callback;

	private bool accepted;

	public void Show(Employee employee, string message, bool zoomAnimation, Action<bool> callback)
	{
		Portrait.sprite = employee.Portrait;
		Surname.text = employee.Surname;
		Message.text = message;

		// The fill is energy over the maximum: 3 of 5 gives 0.6. The float casts avoid integer
		// division truncating the result to 0.
		EnergyBar.fillAmount = (float)employee.Stats.Energy / (float)GameParametersDatabase.Instance.EmployeeMaxEnergy;
		// The color list is indexed from energy 1, so energy must be at least 1 and no higher than
		// the number of colors.
		EnergyBar.color = EmployeeDatabase.Instance.EnergyColors[employee.Stats.Energy - 1];

		this.callback = callback;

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
		callback(accepted);
		callback = null;
	}
}
