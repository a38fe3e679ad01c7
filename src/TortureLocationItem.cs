/*
 * One entry in a list of torture locations. Initialize stores the location, and the properties map
 * it to saved state flags, a price and a location image id. Church, Barn and Morgue have entries;
 * any other location reads as locked, priced 0, with a null id and not introduced. The item can be
 * bought when money covers the price and is visible only once introduced.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TortureLocationItem : MonoBehaviour
{
	[SerializeField]
	private Image Image;

	[SerializeField]
	private Animator Animator;

	[SerializeField]
	private Button Button;

	[SerializeField]
	private TextMeshProUGUI PriceText;

	public GangTortureLocations Location { get; private set; }

	public bool Unlocked
	{
		get
		{
			if (Location == GangTortureLocations.Church)
			{
				return GameManager.State.Gangs.ChurchUnlocked;
			}
			if (Location == GangTortureLocations.Barn)
			{
				return GameManager.State.Gangs.BarnUnlocked;
			}
			if (Location == GangTortureLocations.Morgue)
			{
				return GameManager.State.Gangs.MorgueUnlocked;
			}
			// Locations other than these three are never unlocked.
			return false;
		}
	}

	private int Price
	{
		get
		{
			if (Location == GangTortureLocations.Church)
			{
				return GameParametersDatabase.Instance.TortureChurchLocationPrice;
			}
			if (Location == GangTortureLocations.Barn)
			{
				return GameParametersDatabase.Instance.TortureBarnLocationPrice;
			}
			if (Location == GangTortureLocations.Morgue)
			{
				return GameParametersDatabase.Instance.TortureMorgueLocationPrice;
			}
			return 0;
		}
	}

	private string LocationId
	{
		get
		{
			if (Location == GangTortureLocations.Church)
			{
				return "LOCATION0004";
			}
			if (Location == GangTortureLocations.Barn)
			{
				return "LOCATION0003";
			}
			if (Location == GangTortureLocations.Morgue)
			{
				return "LOCATION0001";
			}
			return null;
		}
	}

	public bool Introduced
	{
		get
		{
			if (Location == GangTortureLocations.Church)
			{
				return GameManager.State.Gangs.ChurchIntroduced;
			}
			if (Location == GangTortureLocations.Barn)
			{
				return GameManager.State.Gangs.BarnIntroduced;
			}
			if (Location == GangTortureLocations.Morgue)
			{
				return GameManager.State.Gangs.MorgueIntroduced;
			}
			return false;
		}
		// The private setter writes straight into the game state, so Introduce is kept; other
		// locations are ignored.
		private set
		{
			if (Location == GangTortureLocations.Church)
			{
				GameManager.State.Gangs.ChurchIntroduced = value;
			}
			else if (Location == GangTortureLocations.Barn)
			{
				GameManager.State.Gangs.BarnIntroduced = value;
			}
			else if (Location == GangTortureLocations.Morgue)
			{
				GameManager.State.Gangs.MorgueIntroduced = value;
			}
		}
	}

	public void Initialize(GangTortureLocations location)
	{
		Location = location;
		int money = GameManager.State.Jack.Money;
		// Example: money 500 against a price of 800 leaves the button non-interactable.
		Button.interactable = money >= Price;
		PriceText.text = GameUtilities.FormatMoney(Price);
		Image.sprite = LocationDatabase.GetLocationImage(LocationId, GameManager.State.IsDay);
		// Hidden until introduced; Introduce shows it later with an animation.
		base.gameObject.SetActive(Introduced);
	}

	public void Introduce()
	{
		base.gameObject.SetActive(value: true);
		// Hidden is set before Enter so the animator starts from hidden before playing the entry.
		Animator.SetTrigger("Hidden");
		Animator.SetTrigger("Enter");
		Introduced = true;
	}

	public void OnMoneySpend()
	{
		// Inactive items skip the refresh; Initialize works out affordability again when they are
		// set up.
		if (base.gameObject.activeInHierarchy)
		{
			Button.interactable = GameManager.State.Jack.Money >= Price;
		}
	}
}
