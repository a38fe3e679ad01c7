/*
 * One card in the friends shop. Initialize fills the portrait, texts, price and duration from a
 * Friend and decides whether the card can be bought. Buy then charges the price, marks the friend
 * inactive, schedules the matching assignment and runs the callback that Initialize stored.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FriendItem : MonoBehaviour
{
	[SerializeField] private Button Button;

	[SerializeField] private Image Portrait;
	[SerializeField] private TextMeshProUGUI Name;
	[SerializeField] private Image Background;
	[SerializeField] private TextMeshProUGUI ServiceName;
	[SerializeField] private TextMeshProUGUI Description;
	[SerializeField] private TextMeshProUGUI Price;
	[SerializeField] private Image LogoImage;
	[SerializeField] private Image DurationImage;
	[SerializeField] private TradeControl Control;
	[SerializeField] private UITextLocalizer Message;

	private Friend friend;
	System.Action callback;

	public void Initialize(Friend friend, System.Action callback)
	{
		gameObject.SetActive(true);

		this.friend = friend;
		this.callback = callback;

		Portrait.sprite = FriendDatabase.GetPortrait(friend.Id);
		Name.text = friend.Name;

		Background.sprite = FriendDatabase.GetServiceImage(friend.Id);
		Description.text = friend.ServiceDescription;
		ServiceName.text = friend.ServiceName;
		Price.text = GameUtilities.FormatMoney(friend.Data.Price);

		LogoImage.sprite = FriendDatabase.GetServiceLogo(friend.Data.Service);
		// Duration is shown as a fraction of 3, so a duration of 2 fills two thirds of the image.
		DurationImage.fillAmount = (float)friend.Data.Duration / 3f;

		// The button works only for an active friend whose price Jack can afford. For an active
		// friend the message below reads as not enough money, and otherwise as bought.
		Button.interactable = friend.IsActive && !(GameManager.State.Jack.Money < friend.Data.Price);
		
		if (friend.IsActive)
			Message.SetId("NotEnoughMoney");
		else
			Message.SetId("Bought");
	}

	public void ShowControls()
	{
		if (!Button.interactable)
			return;

		Control.ShowControls();
	}

	public void HideControls()
	{
		Control.HideControls();
	}

	public void Buy()
	{
		// The button is disabled before any money is spent, so a second press on the same card
		// cannot buy again.
		Message.SetId("Bought");
		Button.interactable = false;

		GameManager.State.Jack.SpendMoney(friend.Data.Price);
		friend.IsActive = false;

		Assignment newAssignment;

		if (friend.Data.Service == FriendServices.Alcoholism)
			newAssignment = new CureAlcoholismAssignment(friend);
		else
			newAssignment = new FriendAssignment(friend);

		DayManager.Instance.ScheduleAssignment(newAssignment);
		callback();
	}
}
