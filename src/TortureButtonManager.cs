/*
 * Holds a location's torture buttons. It gives each one a fresh TortureOption built from the
 * member's gang id, hierarchy index and the button's type, then enables, disables or deselects
 * them as a group.
 */
using System;
using UnityEngine;

public class TortureButtonManager : MonoBehaviour
{
	[SerializeField]
	private TortureButton[] Buttons;

	public void Initialize(GangMember member, Action<TortureOption> useCallback)
	{
		TortureButton[] buttons = Buttons;
		foreach (TortureButton tortureButton in buttons)
		{
			TortureOption torture = new TortureOption(member.GangId, member.HierarchyIndex, tortureButton.TortureType);
			tortureButton.Initialize(torture, this, useCallback);
		}
	}

	public void EnableOptions()
	{
		for (int i = 0; i < Buttons.Length; i++)
		{
			// The IsInitialized check skips buttons whose option was cleared by OnDisable.
			if (Buttons[i].IsInitialized)
			{
				Buttons[i].Enable();
			}
		}
	}

	public void DisableOptions()
	{
		for (int i = 0; i < Buttons.Length; i++)
		{
			if (Buttons[i].IsInitialized)
			{
				Buttons[i].Disable();
			}
		}
	}

	public void DeselectOtherOptions(TortureButton selectedOption)
	{
		for (int i = 0; i < Buttons.Length; i++)
		{
			if (Buttons[i].IsInitialized && Buttons[i] != selectedOption)
			{
				Buttons[i].Deselect();
			}
		}
	}
}
