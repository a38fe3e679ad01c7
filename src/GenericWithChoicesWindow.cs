/*
 * Shows a message window with three labelled choices and reports the chosen one. Show fills the
 * content, stores the callback and opens the window. Each choice handler records its choice and
 * closes the window, and OnClose passes the recorded choice to the callback. The choice field
 * keeps its last value between displays, so a close that does not go through a choice handler
 * reports whatever was stored before.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GenericWithChoicesWindow : BaseWindowSingleton<GenericWithChoicesWindow>
{
	[SerializeField]
	private Image Image;

	[SerializeField]
	private TextMeshProUGUI Title;

	[SerializeField]
	private TextMeshProUGUI Message;

	[SerializeField]
	private TextMeshProUGUI Sender;

	[SerializeField]
	private TextMeshProUGUI Choice1Text;

	[SerializeField]
	private TextMeshProUGUI Choice2Text;

	[SerializeField]
	private TextMeshProUGUI Choice3Text;

	private Action<GenericWindowChoices> callback;

	private GenericWindowChoices choice;

	public void Show(string title, string sender, string message, AssetCategory imageCategory, string imagePath, string choice1Text, string choice2Text, string choice3Text, Action<GenericWindowChoices> callback)
	{
		this.callback = callback;
		Image.sprite = GameAssetBundleManager.Load<Sprite>(imageCategory, imagePath);
		Title.text = title;
		Message.text = message;
		Sender.text = sender;
		// The whole sender block, two levels above the text, is hidden when the sender is null or
		// empty.
		Sender.transform.parent.parent.gameObject.SetActive(!string.IsNullOrEmpty(sender));
		Choice1Text.text = choice1Text;
		Choice2Text.text = choice2Text;
		Choice3Text.text = choice3Text;
		Open();
	}

	public void OnChoice1()
	{
		choice = GenericWindowChoices.Choice1;
		Close();
	}

	public void OnChoice2()
	{
		choice = GenericWindowChoices.Choice2;
		Close();
	}

	public void OnChoice3()
	{
		choice = GenericWindowChoices.Choice3;
		Close();
	}

	protected override void OnClose()
	{
		base.OnClose();
		// The callback is taken and cleared before it is called, so a callback that opens the
		// window again can register its own callback.
		Action<GenericWindowChoices> action = callback;
		callback = null;
		action(choice);
	}
}
