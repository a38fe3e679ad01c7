/*
 * Shows a titled message with a portrait, first and last name and a text, and runs the given
 * callback once when the window closes.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TortureMessageWindow : BaseWindowSingleton<TortureMessageWindow>
{
	[Space(20f)]
	[SerializeField]
	private TextMeshProUGUI Title;

	[SerializeField]
	private Image Portrait;

	[SerializeField]
	private TextMeshProUGUI Name;

	[SerializeField]
	private TextMeshProUGUI Surname;

	[SerializeField]
	private TextMeshProUGUI Description;

	private Action callback;

	public void Show(string title, string name, string surname, string description, Sprite portrait, Action callback)
	{
		Title.text = title;
		Portrait.sprite = portrait;
		Name.text = name;
		Surname.text = surname;
		Description.text = description;
		this.callback = callback;
		Open();
	}

	protected override void OnClose()
	{
		// The callback is cleared before it is invoked, so a callback that reopens this window
		// keeps its new callback. A null callback would throw here.
		Action action = callback;
		callback = null;
		action();
	}
}
