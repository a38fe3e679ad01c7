/*
 * Window for choosing which employees work tomorrow, followed by the end-of-day story scenes. Show
 * opens the window and starts a coroutine that builds a card for every living, non-fired employee
 * and clears all work orders. It then preselects employees reserved for the assault. Clicks toggle
 * Employee.IsOrderedToWork unless a character rule refuses. EndDay plays the scenes for the
 * current day and then loads the next level. doingAnimation and endingDay block overlapping grid
 * animations and a second end-of-day.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TomorrowShiftSelectWindow : BaseWindowSingleton<TomorrowShiftSelectWindow>
{
	[SerializeField]
	private UnitInfoCard CardPrefab;

	[SerializeField]
	private AnimatedGrid CardsRoot;

	[SerializeField]
	private Animator ButtonAnimator;

	[SerializeField]
	private UIGroupNavigation Navigation;

	[SerializeField]
	private Button NextButton;

	[SerializeField]
	private TextMeshProUGUI CopsCounter;

	private bool doingAnimation;

	/// <summary>
	/// While the grid shows only selected cards, card clicks are ignored.
	/// </summary>
	private bool showingSelected;

	private bool endingDay;

	private int cardsCount;

	private int numSelected;

	private List<UnitInfoCard> CardToAdd = new List<UnitInfoCard>();

	public void Show()
	{
		Open();
		StartCoroutine(Initialize());
	}

	public void ToggleShowSelected()
	{
		if (endingDay || doingAnimation)
		{
			return;
		}

		// The flag stays set until the grid coroutine calls back, so toggles cannot overlap.
		doingAnimation = true;
		if (showingSelected)
		{
			ButtonAnimator.SetBool("ShowBoth", false);
			StartCoroutine(CardsRoot.ShowAll(() =>
				{
					doingAnimation = false;
					showingSelected = false;
					UpdateNavigation();
				}));
		}
		else
		{
			showingSelected = true;
			ButtonAnimator.SetBool("ShowBoth", true);
			StartCoroutine(CardsRoot.ShowSelected(() =>
				{
					doingAnimation = false;
					UpdateNavigation();
				}));
		}
	}

	public void EndDay()
	{
		if (endingDay || doingAnimation)
		{
			return;
		}

		// endingDay is never cleared here, which locks the window for the rest of the scene.
		endingDay = true;

		DoStoryScenes(() =>
			{
				// The final day ends the game and returns to the main menu; every other day
				// continues to DayStart.
				if (GameManager.State.Day == GameParametersDatabase.Instance.NumDays)
				{
					GameManager.GameOver();
					GameLevelManager.LoadLevel("MainMenu", false);
				}
				else
				{
					GameLevelManager.LoadLevel("DayStart", true);
				}
			});
	}

	private void DoStoryScenes(System.Action callback)
	{
		int day = GameManager.State.Day;
		// Each listed day plays its scenes as a callback chain; unlisted days continue at once.
		// Day 32 loads MapOld and never calls callback, so EndDay's level load is skipped.
		if (day == 3)
		{
			StorySceneVideoPlayer.Show("S13", () =>
				{
					AchievementsManager.UnlockAchievement(Achievements.AllCop);
					callback();
				});
		}
		else if (day == 5)
		{
			StorySceneObjectPlayer.Show("S14", callback);
		}
		else if (day == 6)
		{
			StorySceneObjectPlayer.Show("SX", callback);
		}
		else if (day == 8)
		{
			// Day 8 fades through white, shows the tab-failure message and restores black fading
			// before continuing.
			ScreenFade.SetFadeColor(Color.white);
			StorySceneObjectPlayer.Show("SY", () =>
				{
					DayEndScreen.ShowWhiteScreen();

					ScreenFade.FadeIn();
					BaseWindowSingleton<GenericMessageWindow>.Instance.Show(TextDatabase.Localize("TabsFailTitle"), null, TextDatabase.Localize("TabsFailMessage"), AssetCategory.Messages,
						"TabsFail", null, MessageItemTypes.Generic, () =>
					{
						ScreenFade.SetFadeColor(Color.black);
						callback();
					}
					);
				});
		}
		else if (day == 9)
		{
			StorySceneObjectPlayer.Show("S15", callback);
		}
		else if (day == 15)
		{
			StorySceneObjectPlayer.Show("S17-2", callback);
		}
		else if (day == 16)
		{
			StorySceneObjectPlayer.Show("SL-C", callback);
		}
		else if (day == 17)
		{
			StorySceneObjectPlayer.Show("S18", callback);
		}
		else if (day == 18)
		{
			StorySceneObjectPlayer.Show("S19", callback);
		}
		else if (day == 19)
		{
			StorySceneObjectPlayer.Show("S20-2", callback);
		}
		else if (day == 27)
		{
			StorySceneObjectPlayer.Show("SL-E", callback);
		}
		else if (day == 28)
		{
			StorySceneObjectPlayer.Show("S23", () =>
				{
					AchievementsManager.UnlockAchievement(Achievements.LikeAPoliceChief);
					StorySceneVideoPlayer.Show("S23-2", callback);
				});
		}
		else if (day == 29)
		{
			StorySceneObjectPlayer.Show("S24", () =>
				{
					StorySceneObjectPlayer.Show("S25", callback);
				});
		}
		else if (day == 30)
		{
			StorySceneObjectPlayer.Show("S27", () =>
				{
					StorySceneObjectPlayer.Show("S29", () =>
						{
							StorySceneObjectPlayer.Show("S28", callback);
						});
				});
		}
		else if (day == 31)
		{
			StorySceneObjectPlayer.Show("S30", callback);
		}
		else if (day == 32)
		{
			StorySceneObjectPlayer.Show("S31", () =>
				{
					GameLevelManager.LoadLevel("MapOld", false);
				});
		}
		else if (day == 34)
		{
			StorySceneObjectPlayer.Show("S33", callback);
		}
		else if (day == 35)
		{
			StorySceneObjectPlayer.Show("S34", callback);
		}
		else if (day == 36)
		{
			StorySceneObjectPlayer.Show("S35-1", callback);
		}
		else
		{
			callback();
		}
	}

	private IEnumerator Initialize()
	{
		NextButton.interactable = false;

		// Waits one frame after opening before building the cards.
		yield return null;

		foreach (var cop in GameManager.State.Employees.Employees)
		{
			if ((cop.IsDead == true) || (cop.IsFired == true))
			{
				continue;
			}

			// Every order is cleared first, so only reserved employees and later clicks count as
			// selected.
			cop.IsOrderedToWork = false;

			UnitInfoCard card = Instantiate(CardPrefab);
			CardToAdd.Add(card);

			card.Initialize(cop, null, OnCardClicked);
			card.Interactable = !cop.IsDead && !cop.IsFired;

			if (cop.IsReservedForAssult == true)
			{
				cop.IsOrderedToWork = true;
				card.CardIsSelected = true;
				NextButton.interactable = true;
				numSelected++;
			}
		}
		cardsCount = CardToAdd.Count;

		// Comparing b to a sorts cards in descending Employee order before they enter the grid.
		CardToAdd.Sort((a, b) =>
			{
				return b.Employee.CompareTo(a.Employee);
			});
		foreach (var card in CardToAdd)
		{
			CardsRoot.AddItem(card);
		}
		CardToAdd.Clear();
		UpdateNavigation();

		UpdateCounter();

		ShowTutorial();
	}

	private void UpdateNavigation()
	{
		Navigation.SetDirty(1);
	}

	private void OnCardClicked(UnitInfoCard card)
	{
		if (showingSelected == true)
		{
			return;
		}

		// Reserved, injured and refusing employees cannot be toggled; the order of these checks
		// decides which message appears.
		if (card.Employee.IsReservedForAssult == true)
		{
			return;
		}

		if (card.Employee.Injured == true)
		{
			return;
		}

		// Preset 2 refuses on days where Day % 7 == 1, for example day 8.
		if ((card.Employee.CharacterPreset == 2) && (GameManager.State.Day % 7 == 1))
		{
			BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(card.Employee, card.Employee.CharacterPresetMessage(1), true, () => { });
			return;
		}
		// Preset 7 refuses on days where Day % 7 is 3 or 6, for example days 10 and 13.
		if ((card.Employee.CharacterPreset == 7) && ((GameManager.State.Day % 7 == 3) || (GameManager.State.Day % 7 == 6)))
		{
			BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(card.Employee, card.Employee.CharacterPresetMessage(6), true, () => { });
			return;
		}

		if (card.Employee.CharacterPreset == 8)
		{
			if (card.Employee.IsFired == true)
			{
				BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(card.Employee, card.Employee.CharacterPresetMessage(4), true, () => { });
				return;
			}
			else if (card.Employee.CanWearVariousUniform == false)
			{
				var str = card.Employee.CharacterPresetMessage(1);
				// Accepting grants the uniform permission without selecting the card, so a second
				// click is needed. Denying fires the employee.
				BaseWindowSingleton<EmployeeConfirmationWindow>.Instance.Show(card.Employee, str, 0, true, (bool accept) =>
					{
						if (accept == true)
						{
							card.Employee.CanWearVariousUniform = true;
						}
						else
						{
							card.Employee.IsFired = true;
							card.UpdateInfo();

							BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(card.Employee, card.Employee.CharacterPresetMessage(4), true, () => { });
						}
					});
				return;
			}
		}

		// A disloyal employee already working today cannot be chosen.
		if (card.Employee.Stats.IsLoyal == false && card.Employee.IsWorkingToday == true)
		{
			BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(card.Employee, TextDatabase.Localize("Disloyal2DaysMessage"), true, () => { return; });
			return;
		}

		// Card selection and the work order flip together, so numSelected tracks both.
		card.CardIsSelected = !card.CardIsSelected;
		card.Employee.IsOrderedToWork = !card.Employee.IsOrderedToWork;

		if (card.CardIsSelected == true)
		{
			numSelected++;
		}
		else
		{
			numSelected--;
		}

		UpdateCounter();

		// Next stays enabled only while at least one employee is selected.
		NextButton.interactable = numSelected > 0;
	}

	private void UpdateCounter()
	{
		CopsCounter.text = string.Format("{0}/{1}", numSelected, cardsCount);
	}

	private void ShowTutorial()
	{
		// The tutorial appears once; its flag is saved only when the message is dismissed.
		if (GameSettings.Current.Tutorial.ShiftEndTutorial == true)
		{
			return;
		}

		BaseWindowSingleton<TutorialMessageWindow>.Instance.Show(true, false);
		BaseWindowSingleton<TutorialMessageWindow>.Instance.ShowMessage(TextDatabase.Localize("ShiftEndTutorial"), TutorialArrows.None, new Vector2(0.0f, 0.0f), false, () =>
			{
				BaseWindowSingleton<TutorialMessageWindow>.Instance.Close();

				GameSettings.Current.Tutorial.ShiftEndTutorial = true;
				GameSettings.Current.Save();
			});
	}
}
