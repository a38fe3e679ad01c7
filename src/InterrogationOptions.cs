/*
 * Builds a list of interrogation buttons from a template under QuestionList and drives the list's
 * UIGroupNavigation. AddNewButton fills the list, SelectList activates the group and focuses the
 * first item, and ClearButtons destroys every button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InterrogationOptions : SimpleFocusGroup
{
	[SerializeField]
	private Transform QuestionList;

	[SerializeField]
	private GangInterrogationButton QuestionItemTemplate;

	private UIGroupNavigation listNavigation;

	private List<GangInterrogationButton> buttons = new List<GangInterrogationButton>();

	public void AddNewButton(string text, Action callback)
	{
		GangInterrogationButton gangInterrogationButton = UnityEngine.Object.Instantiate(QuestionItemTemplate, QuestionList, worldPositionStays: false);
		gangInterrogationButton.Initialize(text, callback);
		buttons.Add(gangInterrogationButton);
	}

	public void SelectList()
	{
		IsActive = true;
		// Navigation is marked dirty so it picks up newly added buttons before selecting the first
		// one.
		listNavigation.SetDirty();
		listNavigation.SelectFirstItem();
	}

	public void ExitAllButtons()
	{
		foreach (GangInterrogationButton button in buttons)
		{
			button.Exit();
		}
	}

	public void ClearButtons()
	{
		foreach (GangInterrogationButton button in buttons)
		{
			UnityEngine.Object.Destroy(button.gameObject);
		}
		buttons.Clear();
		// Marked dirty again so navigation drops the destroyed buttons.
		listNavigation.SetDirty();
	}

	private void Awake()
	{
		listNavigation = QuestionList.GetComponent<UIGroupNavigation>();
	}
}
