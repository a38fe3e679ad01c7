/*
 * Window that shows one employee's message, plus a chain that shows a list of employees one at a
 * time by reopening the window from each close callback. OnClose hands off the stored callback.
 * ShowFeministMessage shows a one-time message from a qualifying employee, or simply continues
 * when none qualifies.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class EmployeeMessageWindow : BaseWindowSingleton<EmployeeMessageWindow>
{
	private static int ZoomHash = Animator.StringToHash("Zoom");

	[SerializeField]
	private UnitInfoCard UnitInfo;
	[SerializeField]
	private TextMeshProUGUI Message;

	private Action closeCallback;

	public void Show(Employee employee, string message, bool isReply = true, Action callback = null)
	{
		UnitInfo.Initialize(employee);
		Message.text = message;
		closeCallback = callback;

		Open();
		// isReply drives the Zoom animation flag.
		Animator.SetBool(ZoomHash, isReply);
	}

	public void Show(List<Employee> employees, string overrideMessage, bool zoomAnimation = true, Action callback = null)
	{
		ShowCopListRecursive(employees, 0, overrideMessage, zoomAnimation, callback);
	}

	public void ShowFeministMessage(Action callback)
	{
		if (!GameManager.GameInitialized)
		{
			return;
		}

		// Only a preset 12 employee who is alive, not injured and not fired qualifies.
		Employee portia = GameManager.State.Employees.Employees.Find(c => c.CharacterPreset == 12 && !c.IsDead && !c.Injured && !c.IsFired);

		if (portia == null || !GameManager.State.Employees.ShouldShowFeministMessage)
		{
			// The flag is cleared on both paths, so the message is offered at most once, and
			// callback still runs when nothing is shown.
			GameManager.State.Employees.ShouldShowFeministMessage = false;
			callback?.Invoke();
			return;
		}

		GameManager.State.Employees.ShouldShowFeministMessage = false;
		string portiaMessage = portia.CharacterPresetMessage(2);
		Show(portia, portiaMessage, true, callback);
	}

	private void ShowCopListRecursive(List<Employee> cops, int index, string overrideMessage, bool zoomAnimation, Action callback)
	{
		if (index < cops.Count)
		{
			// Each close moves index on by one: with 3 employees the window opens for 0, 1 and 2,
			// and then callback runs. A null overrideMessage uses each employee's own preset
			// message.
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
		// The callback is copied and cleared before it is invoked, because it may call Show again
		// and store a new callback that must survive.
		Action currentCloseCallback = closeCallback;
		closeCallback = null;
		currentCloseCallback?.Invoke();
	}
}
