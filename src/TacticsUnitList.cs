/*
 * Shows a bar of unit cards during the player's phase and hides it again when the battle state no
 * longer allows it. Initialize(Battle) must run first: it builds one card per player-phase unit,
 * sets up the sniper card, links the cards for left and right gamepad navigation and narrows their
 * spacing when there are too many. Update then checks the battle every frame and calls Show or
 * Hide. Show and Hide switch the Animator flags, unit outlines, EventSystem selection and input
 * map category. Card callbacks send highlights to the info panel and selections to the player
 * phase.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TacticsUnitList : MonoBehaviour
{
	private enum InputTypes
	{
		Mouse,
		Touch,
		Controller
	}

	[SerializeField]
	private Animator Animator;

	[SerializeField]
	private TacticsUnitCard CardTemplate;

	[SerializeField]
	private Transform CardsRoot;

	[SerializeField]
	private GridLayoutGroup CardsLayoutGroup;

    [SerializeField]
    private CopInfoUI CopInfo;

    [SerializeField]
	private TacticsSniperCard SniperCard;

    [SerializeField]
    private GameObject Content;

    [SerializeField]
    private GameObject Persons;

    /// <summary>
    /// Animator parameter IDs are hashed once and shared by every instance.
    /// </summary>
    private static int IsVisibleHash = Animator.StringToHash("IsVisible");

	private static int CanBeShownHash = Animator.StringToHash("CanBeShown");

	private bool isVisible;

    private bool caneBeShown;

	public bool IsVisible
	{
		get
		{
			return isVisible;
		}
		// The Animator is written only when the value changes, so Update can assign this every
		// frame without setting the parameter again.
		private set
		{
			if (isVisible != value)
			{
				isVisible = value;
				Animator.SetBool(IsVisibleHash, value);
			}
		}
	}

	public bool CanBeShown
	{
		get
		{
			return caneBeShown;
		}
		private set
		{
			if (caneBeShown != value)
			{
				caneBeShown = value;
				Animator.SetBool(CanBeShownHash, value);
			}
		}
	}

	private Battle battle;

	private InputTypes inputUsed;

	private List<TacticsUnitCard> cards = new List<TacticsUnitCard>();

	private const int MaxCardCount = 6;

	private const int UsualCardSpacing = 10;

	private const int CardWidth = 134;

	private bool sniperSelected;

	public void Initialize(Battle battle)
	{
		this.battle = battle;
		Initialize();
	}

	private void Update()
	{
		if (battle == null)
		{
			return;
		}
		// Any one of these states forces CanBeShown off and closes an open list; the selected unit
		// must exist and be idle for the list to appear.
		if (battle.GameEnded || !battle.PhaseController.PlayerPhase.IsActive || battle.PhaseController.PlayerPhase.IsPrepairing || battle.TacticsUI.ModalUIExceptUnitListVisible || battle.InputManager.IsThrowing || battle.InputManager.IsChoosingCarryArea || battle.InputManager.SniperControl.IsControlling || battle.PhaseController.PlayerPhase.SelectedUnit == null || battle.PhaseController.PlayerPhase.SelectedUnit.IsMoving || battle.PhaseController.PlayerPhase.SelectedUnit.IsExecutingAction)
		{
			CanBeShown = false;
			if (IsVisible)
			{
				Hide();
			}
		}
		else
		{
			CanBeShown = true;
			Persons.SetActive(InputManager.CurrentDevice == InputDevices.MouseAndKeyboard);
			bool button = InputManager.GetButton(InputActions.UnitList);
			Vector3 mousePosition = InputManager.MousePosition;
			int pixelHeight = battle.CameraController.GameCamera.pixelHeight;
			if (!IsVisible)
			{
				if (button)
				{
					Show(InputTypes.Controller);
				}
				// On non-WebGL builds the mouse opens the list when its y is below 5% of the
				// camera height, e.g. below 54 for a 1080 pixel camera.
				if (Application.platform != RuntimePlatform.WebGLPlayer && mousePosition.y < (float)pixelHeight * 0.05f)
				{
					Show(InputTypes.Mouse);
				}
			}
			else
			{
				// A list opened with the controller stays open only while the button is held.
				if (inputUsed == InputTypes.Controller && !button)
				{
					Hide();
				}
				// A list opened with the mouse closes once y passes 23% of the height (248.4 at
				// 1080); the band between 5% and 23% lets the pointer move up onto the cards.
				if (Application.platform != RuntimePlatform.WebGLPlayer && inputUsed == InputTypes.Mouse && mousePosition.y > (float)pixelHeight * 0.23f)
				{
					Hide();
				}
			}
		}
	}

	private void Show(InputTypes input)
	{
		IsVisible = true;
        Content.gameObject.SetActive(true);
        inputUsed = input;
		Cop selectedUnit = battle.PhaseController.PlayerPhase.SelectedUnit;
		if (selectedUnit != null)
		{
			// The selected unit's card becomes the EventSystem selection, and OnSelect is called
			// directly so the button also draws as selected.
			TacticsUnitCard card = GetCard(selectedUnit);
			EventSystem.current.SetSelectedGameObject(card.gameObject);
			card.GetComponent<Button>().OnSelect(new UnityEngine.EventSystems.BaseEventData(EventSystem.current));
			ShowInfo(selectedUnit);
		}
		SetCopOutlines();
		Battleground battleground = battle.Battleground;
		for (int i = 0; i < battleground.Enemies.Count; i++)
		{
			TacticsUnit tacticsUnit = battleground.Enemies[i];
			if (tacticsUnit.IsVisible)
			{
				OutlineEffectManager.SetOutline(tacticsUnit.gameObject, null, Enemy.OutlineColor, allowFade: false);
			}
		}
		SniperCard.UpdateCard();
		// Input uses the Default map while the list is open; Hide switches it back to Tactics.
		InputManager.CurrentMapCategory = InputMapCategories.Default;
	}

	private void Hide()
	{
		IsVisible = false;
		OutlineEffectManager.ClearAllAutoOutlines();
		InputManager.CurrentMapCategory = InputMapCategories.Tactics;
		EventSystem.current.SetSelectedGameObject(null);
		// If the sniper card was chosen, a gamepad is in use and the sniper's cooldown is zero,
		// closing the list starts sniper control; the flag is then cleared for the next opening.
		if (sniperSelected && InputManager.UsingGamepad && battle.PhaseController.SniperCooldownTurns == 0)
		{
			battle.InputManager.SniperControl.StartSniperControl();
		}
		sniperSelected = false;
	}

	private void SetCopOutlines()
	{
		Battleground battleground = battle.Battleground;
		Cop selectedUnit = battle.PhaseController.PlayerPhase.SelectedUnit;
		for (int i = 0; i < battleground.Cops.Count; i++)
		{
			TacticsUnit tacticsUnit = battleground.Cops[i];
			// Dead cops and cops in the safe zone get no outline.
			if (tacticsUnit.IsDead || tacticsUnit.IsInSafeZone)
			{
				continue;
			}
			// The selected cop is white and other cops use Cop.OutlineColor, but any cop with no
			// action points left uses DoneOutlineColor, even the selected one.
			Color color = ((tacticsUnit == selectedUnit) ? Color.white : Cop.OutlineColor);
			if (tacticsUnit.ActionPoints == 0)
			{
				color = Cop.DoneOutlineColor;
			}
			// A carried unit or carried loot is passed as the second object of the outline call.
			if (tacticsUnit.CarryingUnit != null)
			{
				OutlineEffectManager.SetOutline(tacticsUnit.gameObject, tacticsUnit.CarryingUnit.gameObject, color, allowFade: false);
			}
			if (tacticsUnit.CarryingLoot != null)
			{
				OutlineEffectManager.SetOutline(tacticsUnit.gameObject, tacticsUnit.CarryingLoot.gameObject, color, allowFade: false);
			}
			else
			{
				OutlineEffectManager.SetOutline(tacticsUnit.gameObject, null, color, allowFade: false);
			}
		}
	}

	/// <summary>
	/// Linear search by cop; returns null when no card matches.
	/// </summary>
	private TacticsUnitCard GetCard(Cop cop)
	{
		for (int i = 0; i < cards.Count; i++)
		{
			if (cards[i].Cop == cop)
			{
				return cards[i];
			}
		}
		return null;
	}

	private void Initialize()
	{
		// The sniper card shows by default, follows HasSniper when a tactics Id is set, and is
		// always shown in test mode.
		bool showSniper = true;
		if (GameManager.State.Tactics.Id != null)
		{
			showSniper = GameManager.State.Tactics.HasSniper;
		}
		if (battle.IsTestMode)
		{
			showSniper = true;
		}
		SniperCard.gameObject.SetActive(showSniper);
		SniperCard.Initialize(battle, delegate
		{
			sniperSelected = true;
			HideInfo();
		}, delegate
		{
			battle.InputManager.SniperControl.StartSniperControl();
		});
		for (int i = 0; i < battle.PhaseController.PlayerPhase.UnitsCount; i++)
		{
			TacticsUnitCard tacticsUnitCard = Object.Instantiate(CardTemplate);
			tacticsUnitCard.transform.SetParent(CardsRoot, worldPositionStays: false);
			// Each new card moves to index 0, so child 1 is the card added in the previous pass.
			tacticsUnitCard.transform.SetAsFirstSibling();
			Cop cop = battle.PhaseController.PlayerPhase[i] as Cop;
			tacticsUnitCard.Initialize(cop, OnCardHighlighted, OnCardDehighlighted, OnCardSelected);
			cards.Add(tacticsUnitCard);
			// Links are made only once the root holds more than two children: the new card's left
			// goes to the previous card, and that card's right goes back to the new one.
			if (CardsRoot.childCount <= 2)
			{
				continue;
			}
			Button cardButton = tacticsUnitCard.GetComponent<Button>();
			Button previousButton = CardsRoot.GetChild(1).GetComponent<Button>();
			Navigation cardNavigation = cardButton.navigation;
			cardNavigation.selectOnLeft = previousButton;
			cardButton.navigation = cardNavigation;
			Navigation previousNavigation = previousButton.navigation;
			previousNavigation.selectOnRight = cardButton;
			previousButton.navigation = previousNavigation;
		}
		if (cards.Count > 1)
		{
			// The sniper card moves to the front. The last card links left to the card before it
			// and right to the sniper card, and the sniper card links left to the last card.
			SniperCard.transform.SetAsFirstSibling();
			Button sniperButton = SniperCard.GetComponent<Button>();
			Button lastCardButton = cards[cards.Count - 1].GetComponent<Button>();
			Navigation sniperNavigation = sniperButton.navigation;
			sniperNavigation.selectOnLeft = lastCardButton;
			sniperButton.navigation = sniperNavigation;
			Navigation lastCardNavigation = sniperButton.navigation;
			lastCardNavigation.selectOnLeft = cards[cards.Count - 2].GetComponent<Button>();
			lastCardNavigation.selectOnRight = sniperButton;
			lastCardButton.navigation = lastCardNavigation;
		}
		if (CardsRoot.childCount <= MaxCardCount)
		{
			CardsLayoutGroup.spacing = new Vector2(UsualCardSpacing, 0f);
		}
		else
		{
			// The extra children beyond six are spread over the gaps as negative spacing. With
			// eight children: 10 - 2/7 × 134 ≈ -28.3, so the row is 6 × 134 plus seven gaps of 10,
			// i.e. 874.
			float x = UsualCardSpacing - (float)(CardsRoot.childCount - MaxCardCount) / (float)(CardsRoot.childCount - 1) * CardWidth;
			CardsLayoutGroup.spacing = new Vector2(x, 0f);
		}
	}

	private void OnCardHighlighted(TacticsUnitCard card)
	{
		// Highlighting a unit card cancels a sniper choice, so Hide won't start sniper control.
		sniperSelected = false;
		ShowInfo(card.Cop);
	}

	private void OnCardDehighlighted(TacticsUnitCard card)
	{
	}

	private void OnCardSelected(TacticsUnitCard card)
	{
		battle.PhaseController.PlayerPhase.SelectUnit(card.Cop);
		// Outlines are redrawn so the white outline moves to the newly selected cop.
		SetCopOutlines();
	}

	private void ShowInfo(Cop unit)
	{
		CopInfo.gameObject.SetActive(true);
		CopInfo.Fill(unit);
		battle.TacticsUI.UnitOverlayInfo.Show(unit);
	}

	private void HideInfo()
	{
		CopInfo.gameObject.SetActive(false);
	}
}
