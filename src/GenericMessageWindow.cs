/*
 * Shows a single modal message with a title, optional sender, text, image, optional looping sound
 * and a close label, and can record it in the game state's backlog. A message requested while
 * another one with a pending callback is on screen is chained onto that callback, so messages
 * appear one after another as each is closed. The loot and item variants build a default title and
 * text from localized templates and then go through the same display path. Closing fades the sound
 * and runs the stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GenericMessageWindow : BaseWindowSingleton<GenericMessageWindow>
{
	[SerializeField]
	private TMPro.TextMeshProUGUI Title;

	[SerializeField]
	private Image Image;

	[SerializeField]
	private TMPro.TextMeshProUGUI From;

	[SerializeField]
	private GameObject FromOverlayObject;

	[SerializeField]
	private TMPro.TextMeshProUGUI Message;

	[SerializeField]
	private TMPro.TextMeshProUGUI CloseButtonText;

	[SerializeField]
	private Transform ResourcesListRoot;

	[SerializeField]
	private GameObject ResourcesScrollObject;

	[SerializeField]
	private GameObject EmployeeCardTemplate;

	[SerializeField]
	private UIButtonActionActivator CloseButtonActivator;

	/// <summary>
	/// Set while a displayed message is waiting to be closed. A non-null value is what makes Show
	/// queue a new message instead of replacing the current one.
	/// </summary>
	private Action callback;

	/// <summary>
	/// Handle of the sound started by Show, kept so OnClose can fade it out.
	/// </summary>
	private AudioSource soundEffect;

	/// <summary>
	/// Both Submit and Cancel close the window. The close button is rebound to them on every
	/// display.
	/// </summary>
	private InputActions[] submitCloseActions = new InputActions[] { InputActions.Submit, InputActions.Cancel };

	/// <summary>
	/// Returns the backlog result from SaveTobacklogIfNeeded when a backlog category is given, and
	/// 0 otherwise or when the message is only queued.
	/// </summary>
	public int Show(string title, string from, string message, AssetCategory imageCategory, string imagePath, string audioPath = null, MessageItemTypes backlogCategory = MessageItemTypes.None, Action callback = null, string closeText = null)
	{
		// Queuing only happens when the message on screen registered a callback. Without one, a
		// new call simply overwrites the window content. The wrapper runs the earlier callback
		// first and then re-enters Show with this message, so queued messages keep their calling
		// order.
		if (this.callback != null)
		{
			Action call = this.callback;
			this.callback = delegate
			{
				call();
				Show(title, from, message, imageCategory, imagePath, audioPath, backlogCategory, callback);
			};
			return 0;
		}
		this.callback = callback;
		CloseButtonActivator.SetAction(submitCloseActions);
		Open();
		Title.text = title;
		if (!string.IsNullOrEmpty(from))
		{
			FromOverlayObject.SetActive(true);
			From.text = from;
		}
		else
		{
			FromOverlayObject.SetActive(false);
		}
		Message.text = message;
		if (string.IsNullOrEmpty(closeText))
		{
			CloseButtonText.text = TextDatabase.Localize("Ok");
		}
		else
		{
			CloseButtonText.text = closeText;
		}
		SetImage(imageCategory, imagePath);
		// The sound is requested with both flags true, and the handle is kept so OnClose can stop
		// it.
		if (!string.IsNullOrEmpty(audioPath))
		{
			soundEffect = SoundEffectManager.PlaySound(audioPath, true, true);
		}
		// Any category whose underlying value is nonzero is saved.
		if (backlogCategory != 0)
		{
			return SaveTobacklogIfNeeded(title, from, message, imageCategory, imagePath, audioPath, backlogCategory);
		}
		return 0;
	}

	public void ShowReceivedLoot(string lootId, string title, string from, string message, Action callback, bool fromIYF = false)
	{
		if (string.IsNullOrEmpty(title))
		{
			title = TextDatabase.Localize("LootFound");
		}
		if (string.IsNullOrEmpty(message))
		{
			if (string.IsNullOrEmpty(from))
			{
				// The item name is looked up by appending "_NAME" to the loot id, so a loot id "X"
				// is localized under "X_NAME" and shown in bold.
				message = string.Format(TextDatabase.Localize("LootFoundMessage"), "<b>" + TextDatabase.Localize(lootId + "_NAME") + "</b>");
			}
			else
			{
				message = string.Format(TextDatabase.Localize("LootRecievedMessage"), "<b>" + TextDatabase.Localize(lootId + "_NAME") + "</b>");
			}
		}
		Show(title, from, message, AssetCategory.Loots, lootId, null, MessageItemTypes.None, callback);
		// Rebinds the close actions even when Show only queued the message and returned early.
		CloseButtonActivator.SetAction(submitCloseActions);
	}

	public void ShowReceivedItem(TacticsItems item, string title, string from, string message, Action callback)
	{
		if (string.IsNullOrEmpty(title))
		{
			title = TextDatabase.Localize("LootFound");
		}
		if (string.IsNullOrEmpty(message))
		{
			if (string.IsNullOrEmpty(from))
			{
				message = string.Format(TextDatabase.Localize("LootFoundMessage"), "<b>" + item.GetName() + "</b>");
			}
			else
			{
				message = string.Format(TextDatabase.Localize("LootRecievedMessage"), "<b>" + item.GetName() + "</b>");
			}
		}
		// The sprite is looked up in the loot category under "TACTICSITEM_" followed by the item's
		// string form.
		Show(title, from, message, AssetCategory.Loots, "TACTICSITEM_" + item, null, MessageItemTypes.None, callback);
		CloseButtonActivator.SetAction(submitCloseActions);
	}

	private void SetImage(AssetCategory imageCategory, string imagePath)
	{
		Sprite sprite = GameAssetBundleManager.Load<Sprite>(imageCategory, imagePath);
		Image.sprite = sprite;
		Image.gameObject.SetActive(value: true);
	}

	protected override void OnClose()
	{
		if (soundEffect != null)
		{
			SoundEffectManager.FadeOut(soundEffect);
			soundEffect = null;
		}
		// The callback is cleared before it runs. A callback that calls Show then finds no pending
		// callback, so its message is displayed at once instead of being queued behind itself.
		Action action = callback;
		if (action != null)
		{
			callback = null;
			action();
		}
	}

	/// <summary>
	/// Always adds a backlog entry, stamped with the current in-game day, and returns whatever the
	/// backlog's AddMessage returns.
	/// </summary>
	private int SaveTobacklogIfNeeded(string title, string from, string message, AssetCategory imageCategory, string imagePath, string audioPath, MessageItemTypes category)
	{
		BacklogMessage backlogMessage = new BacklogMessage();
		backlogMessage.Category = category;
		backlogMessage.Day = GameManager.State.Day;
		backlogMessage.Title = title;
		backlogMessage.Sender = from;
		backlogMessage.Text = message;
		backlogMessage.ImageCategory = imageCategory;
		backlogMessage.ImagePath = imagePath;
		backlogMessage.AudioPath = audioPath;
		BacklogMessage item = backlogMessage;
		return GameManager.State.Backlog.AddMessage(item);
	}
}
