/*
 * Lists the open gangs as clickable cards and picks the list animation from how many are shown.
 * Each open clears the card listeners, then fills Buttons[0] and, when both gangs are open,
 * Buttons[1]. Clicking a card closes this window and opens that gang's screen with a callback that
 * reopens this list. The back button returns to the affairs screen.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GangsListScreen : BaseWindowSingleton<GangsListScreen>
{
	public void OnButtonClicked()
	{
		if (!base.CompletelyOpen)
		{
			return;
		}
		this.Close();
		BaseWindowSingleton<AffairsScreen>.Instance.Open();
	}

	public override void Open()
	{
		base.Open();
	}

	protected override void OnOpen()
	{
		Gang woodsmenGang = GameManager.State.Gangs.Items.Find((Gang g) => g.Id == "WOODSMEN");
		Gang spinachbersks = GameManager.State.Gangs.Items.Find((Gang g) => g.Id == "SPINACHBERSERKS");
		foreach (Button button in this.Buttons)
		{
			// Listeners are cleared first so that repeated opens do not stack duplicate handlers.
			button.onClick.RemoveAllListeners();
		}
		string text = string.Empty;
		// With one gang, that gang fills the first card only if it is open; otherwise the text
		// stays empty and no trigger fires.
		if (GameManager.State.Gangs.IsUnlocked && GameManager.State.Gangs.Items.Count == 1)
		{
			if (woodsmenGang != null && !woodsmenGang.IsClosed)
			{
				this.InitializeCard(woodsmenGang.Id);
			}
			if (spinachbersks != null && !spinachbersks.IsClosed)
			{
				this.InitializeCard(spinachbersks.Id);
			}
			text = "Enter1";
		}
		if (GameManager.State.Gangs.IsUnlocked && GameManager.State.Gangs.Items.Count == 2)
		{
			// This branch dereferences both lookups, so it expects the two gangs to be WOODSMEN
			// and SPINACHBERSERKS.
			if (!woodsmenGang.IsClosed && !spinachbersks.IsClosed)
			{
				this.InitializeCards();
				text = "Enter2Investigations";
			}
			else
			{
				// If both gangs are closed, no card is set and no trigger fires.
				if (!woodsmenGang.IsClosed)
				{
					this.InitializeCard(woodsmenGang.Id);
					text = "Enter1";
				}
				if (!spinachbersks.IsClosed)
				{
					this.InitializeCard(spinachbersks.Id);
					text = "Enter1";
				}
			}
		}
		if (text != string.Empty)
		{
			this.ListAnimator.SetTrigger(text);
		}
	}

	/// <summary>
	/// Both gangs use Buttons[0] and pick the picture by toggling the child Image1 or Image2; an
	/// unknown id changes nothing.
	/// </summary>
	private void InitializeCard(string Id)
	{
		if (Id == "WOODSMEN")
		{
			this.Buttons[0].gameObject.transform.Find("Image1").gameObject.SetActive(true);
			this.Buttons[0].gameObject.transform.Find("Image2").gameObject.SetActive(false);
			this.Buttons[0].onClick.AddListener(new UnityAction(this.OnWoodsmenClicked));
			this.Titles[0].text = TextDatabase.Localize("WOODSMEN_NAME", true);
		}
		if (Id == "SPINACHBERSERKS")
		{
			this.Buttons[0].gameObject.transform.Find("Image1").gameObject.SetActive(false);
			this.Buttons[0].gameObject.transform.Find("Image2").gameObject.SetActive(true);
			this.Buttons[0].onClick.AddListener(new UnityAction(this.OnSpinachberserksClicked));
			this.Titles[0].text = TextDatabase.Localize("SPINACHBERSERKS_NAME", true);
		}
	}

	/// <summary>
	/// Woodsmen goes on the first card with Image1, and Spinachberserks on the second with Image2.
	/// </summary>
	private void InitializeCards()
	{
		this.Buttons[0].gameObject.transform.Find("Image1").gameObject.SetActive(true);
		this.Buttons[0].gameObject.transform.Find("Image2").gameObject.SetActive(false);
		this.Buttons[0].onClick.AddListener(new UnityAction(this.OnWoodsmenClicked));
		this.Titles[0].text = TextDatabase.Localize("WOODSMEN_NAME", true);
		this.Buttons[1].gameObject.transform.Find("Image1").gameObject.SetActive(false);
		this.Buttons[1].gameObject.transform.Find("Image2").gameObject.SetActive(true);
		this.Buttons[1].onClick.AddListener(new UnityAction(this.OnSpinachberserksClicked));
		this.Titles[1].text = TextDatabase.Localize("SPINACHBERSERKS_NAME", true);
	}

	public void OnWoodsmenClicked()
	{
		if (!base.CompletelyOpen)
		{
			return;
		}
		this.Close();
		// The lookup also requires the gang to be open, so if it closed in the meantime,
		// GangScreen receives null.
		Gang gang = GameManager.State.Gangs.Items.Find((Gang g) => !g.IsClosed && g.Id == "WOODSMEN");
		BaseWindowSingleton<GangScreen>.Instance.Show(gang, delegate()
		{
			this.Open();
		}, false);
	}

	public void OnSpinachberserksClicked()
	{
		if (!base.CompletelyOpen)
		{
			return;
		}
		this.Close();
		Gang gang = GameManager.State.Gangs.Items.Find((Gang g) => !g.IsClosed && g.Id == "SPINACHBERSERKS");
		BaseWindowSingleton<GangScreen>.Instance.Show(gang, delegate()
		{
			this.Open();
		}, false);
	}

	[SerializeField]
	private Animator ListAnimator;

	[SerializeField]
	private UIGroupNavigation Navigation;

	[SerializeField]
	private List<Button> Buttons;

	[SerializeField]
	private List<TextMeshProUGUI> Titles;
}
