/*
 * A window for spending a cop's level-up points, in two modes. Show lets the player place points
 * on any stat. AwardPoints applies a fixed amount to one characteristic on timers, with no input.
 * Lists of cops are chained: each window's close callback opens the next cop, and the final
 * callback runs after the last one. The perk window lists only skills gained since the snapshot
 * taken in Initialize.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CopLevelUpWindow : BaseWindowSingleton<CopLevelUpWindow>
{
	[SerializeField]
	private EmployeeStats[] Stats;

	[Space(20f)]
	[SerializeField]
	private TextMeshProUGUI Title;

	[SerializeField]
	private TextMeshProUGUI Description;

	[Space(20f)]
	[SerializeField]
	private TextMeshProUGUI WindowTitle;

	[SerializeField]
	private TextMeshProUGUI Surname;

	[SerializeField]
	private TextMeshProUGUI Name;

	[SerializeField]
	private Image Portrait;

	[SerializeField]
	private TextMeshProUGUI Points;

	[SerializeField]
	private Button NextButton;

	[SerializeField]
	private TextMeshProUGUI NextButtonText;

	public bool IsInteractive { get; private set; }

	private Action closeCallback;

	private Employee cop;

	private List<int> alreadyEarnedPerks;

	public void Show(Employee employee, Action callback)
	{
		// When there is nothing to spend, or the cop is dead or fired, no window opens and the
		// callback runs at once.
		if (employee.Stats.LevelUpPoints == 0 || employee.Stats.CharacteristicsMaxedOut || employee.IsDead || employee.IsFired)
		{
			if (callback != null)
			{
				callback();
			}
			return;
		}
		closeCallback = callback;
		Open();
		Initialize(employee);
		for (int i = 0; i < Stats.Length; i++)
		{
			Stats[i].Interactable = true;
		}
		Stats[0].Select();
		Title.text = Characteristics.Strength.GetTitle();
		Description.text = Characteristics.Strength.GetDescription();
		Points.text = string.Format(TextDatabase.Localize("PointsRemaining"), cop.Stats.LevelUpPoints);
		IsInteractive = true;
	}

	public void AwardPoints(Employee employee, Characteristics c, int amount, Action callback)
	{
		// 3 is the same ceiling that LevelUpAutomatic and OnInteractiveLevelUp treat as full, so a
		// capped stat skips the window.
		if (employee.Stats[c] == 3)
		{
			if (callback != null)
			{
				callback();
			}
			return;
		}
		closeCallback = callback;
		Open();
		Initialize(employee);
		for (int i = 0; i < Stats.Length; i++)
		{
			Stats[i].Interactable = Stats[i].Characteristic == c;
		}
		// Stats is indexed by characteristic value minus one, so its order must match the enum
		// starting at 1. For example, a characteristic with value 2 selects Stats[1].
		Stats[(int)(c - 1)].Select();
		Points.text = string.Empty;
		Title.text = c.GetTitle();
		Description.text = c.GetDescription();
		IsInteractive = false;
		// After 1 second the points are applied. After 2 seconds Next is enabled and newly earned
		// perks are shown.
		CoroutineScheduler.Invoke(delegate
		{
			LevelUpAutomatic(c, amount);
		}, 1f);
		CoroutineScheduler.Invoke(delegate
		{
			NextButton.interactable = true;
			ShowPerksWindow();
		}, 2f);
	}

	public void AwardPoints(List<Resource> employees, Characteristics c, int amount, Action callback)
	{
		ShowAwards(employees, 0, c, amount, callback);
	}

	private void ShowAwards(List<Resource> cops, int index, Characteristics c, int amount, Action callback)
	{
		// Every Sniper at the current position is skipped, so only Employees reach AwardPoints.
		while (index < cops.Count && cops[index] is Sniper)
		{
			index++;
		}
		if (index < cops.Count)
		{
			// Each cop's close callback recurses with the next index, so cops are shown one after
			// another, never at once.
			AwardPoints(cops[index] as Employee, c, amount, delegate
			{
				ShowAwards(cops, index + 1, c, amount, callback);
			});
		}
		else if (callback != null)
		{
			callback();
		}
	}

	public void OnNextButton()
	{
		Animator.SetBool("Next", true);
		Close();
	}

	protected override void OnOpen()
	{
		ShowTutorial();
	}

	private void Initialize(Employee employee)
	{
		if (employee.Id == "COP0072" && employee.Stats.Professionalism >= 1000)
		{
			AchievementsManager.UnlockAchievement(Achievements.MadeInAbyss);
		}
		cop = employee;
		Surname.text = cop.Surname;
		Name.text = cop.FirstName;
		Portrait.sprite = cop.PortraitBig;
		NextButton.interactable = false;
		// The perk snapshot is taken before the stat widgets are wired up, so later perk checks
		// compare against the state before any spending.
		UpdateAlreadyEarnedPerks();
		for (int i = 0; i < Stats.Length; i++)
		{
			Stats[i].Initialize(this, employee, OnInteractiveLevelUp, UpdateAlreadyEarnedPerks, OnStatSelected);
		}
	}

	private void OnInteractiveLevelUp()
	{
		SoundEffectManager.PlaySound("UISkillPoint");
		Points.text = string.Format(TextDatabase.Localize("PointsRemaining"), cop.Stats.LevelUpPoints);
		ShowPerksWindow();
		// Next becomes available once every stat is at 3 or no points remain.
		bool flag = true;
		EmployeeStats[] stats = Stats;
		foreach (EmployeeStats employeeStats in stats)
		{
			if (employeeStats.Points != 3)
			{
				flag = false;
				break;
			}
		}
		if (flag || cop.Stats.LevelUpPoints == 0)
		{
			NextButton.interactable = true;
		}
	}

	private void ShowPerksWindow()
	{
		List<int> list = new List<int>();
		// Skill indices 0 to 23 are checked by casting to TacticsSkills.
		for (int i = 0; i < 24; i++)
		{
			if (((TacticsSkills)i).CopHasSkill(cop) && !alreadyEarnedPerks.Contains(i))
			{
				list.Add(i);
			}
		}
		BaseWindowSingleton<PerkEarnedWindow>.Instance.Show(cop, list, delegate
		{
		});
	}

	private void OnStatSelected(Characteristics characteristic)
	{
		Title.text = characteristic.GetTitle();
		Description.text = characteristic.GetDescription();
	}

	private void UpdateAlreadyEarnedPerks()
	{
		alreadyEarnedPerks = new List<int>();
		for (int i = 0; i < 24; i++)
		{
			if (((TacticsSkills)i).CopHasSkill(cop))
			{
				alreadyEarnedPerks.Add(i);
			}
		}
	}

	private void LevelUpAutomatic(Characteristics characteristic, int amount)
	{
		SoundEffectManager.PlaySound("UISkillPoint");
		int num = (int)(characteristic - 1);
		// Level-ups stop at 3 and the rest of the amount is dropped. For example, amount 2 on a
		// stat at 2 gives one level-up.
		for (int i = 0; i < amount && Stats[num].Points < 3; i++)
		{
			Stats[num].LevelUp();
		}
	}

	public void Show(List<Employee> employees, Action callback)
	{
		ShowCopListRecursive(employees, 0, callback);
	}

	private void ShowCopListRecursive(List<Employee> cops, int index, Action callback)
	{
		if (index < cops.Count)
		{
			Show(cops[index], delegate
			{
				ShowCopListRecursive(cops, index + 1, callback);
			});
		}
		else if (callback != null)
		{
			callback();
		}
	}

	protected override void OnClose()
	{
		// The callback is cleared before it runs, so a Show inside it, such as the next cop in a
		// chain, can store its own callback.
		Action action = closeCallback;
		closeCallback = null;
		if (action != null)
		{
			action();
		}
	}

	private void ShowTutorial()
	{
		// The tutorial appears only until it is dismissed once, and the flag is saved so it stays
		// dismissed.
		if (!GameSettings.Current.Tutorial.CopUpgradeTutorial)
		{
			BaseWindowSingleton<TutorialMessageWindow>.Instance.Show(true);
			BaseWindowSingleton<TutorialMessageWindow>.Instance.ShowMessage(TextDatabase.Localize("UpgradeTutorial"), TutorialArrows.None, new Vector2(0f, 0f), false, delegate
			{
				GameSettings.Current.Tutorial.CopUpgradeTutorial = true;
				GameSettings.Current.Save();
				BaseWindowSingleton<TutorialMessageWindow>.Instance.Close();
			});
		}
	}

	[ContextMenu("Test Cop Interactive")]
	private void Test1()
	{
		IsInteractive = true;
		Employee employee = new Employee("COP0002");
		employee.Stats.LevelUpPoints = 5;
		Show(employee, null);
	}

	[ContextMenu("Test Cop Non-interactive")]
	private void Test2()
	{
		IsInteractive = false;
		Employee employee = new Employee("COP0002");
		AwardPoints(employee, Characteristics.Speed, 1, null);
	}

	[ContextMenu("Test Multiple Cops Interactive")]
	private void Test3()
	{
		IsInteractive = true;
		List<Employee> list = new List<Employee>();
		Employee employee = new Employee("COP0002");
		employee.Stats.LevelUpPoints = 4;
		Employee employee2 = new Employee("COP0003");
		employee2.Stats.LevelUpPoints = 3;
		list.Add(employee);
		list.Add(employee2);
		Show(list, null);
	}
}
