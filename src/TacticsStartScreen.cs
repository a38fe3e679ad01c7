/*
 * Runs the pre-battle screen where the player assigns tactics skills to each cop. Show opens the
 * window and creates one skill button per listed skill. It then adds a portrait per cop, forcing
 * in that cop's locked skill from the game state by list position. Picking a skill button moves
 * the skill into the current cop's slots and hides the button. Removing a slot shows the button
 * again, except for the locked skill, which stays put. UpdateUI and UpdateSkillSlots redraw
 * everything from the current cop and the active state of the buttons. Closing stops the looping
 * map sound, switches input to the Tactics map and runs the stored callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System.Linq;

public class TacticsStartScreen : BaseWindowSingleton<TacticsStartScreen>
{
	[SerializeField] Transform PortraitListRoot;
	[SerializeField] TacticsUnitPortrait UnitPortraitTemplate;
	[SerializeField] UnitInfoCard Card;
	[SerializeField] Image SkillSlectedCardBackground;
	[SerializeField] Image SkillIcon;
	[SerializeField] TextMeshProUGUI SkillTitle;
	[SerializeField] TextMeshProUGUI SkillDescription;
	[SerializeField] Transform SkillListRoot;
	[SerializeField] SkillButton SkillButtonTemplate;
	[SerializeField] Image[] SkillSlotIcons;
	[SerializeField] Color LockedSkillColor = Color.green;
	[SerializeField] UIGroupNavigation Navigation;
	[SerializeField] GameObject NoSkillsMessage;
	[SerializeField] GameObject SkillsRoot;
	[SerializeField] GameObject SkillDescriptionRoot;
	[SerializeField] GameObject SkillsAssignedMessage;
	Action closeCallback;
	/// <summary>
	/// Maps each skill to its button; a button being active is what marks the skill as still
	/// available for the current cop.
	/// </summary>
	Dictionary<TacticsSkills, SkillButton> skills = new Dictionary<TacticsSkills, SkillButton>();
	List<TacticsUnitPortrait> portraits = new List<TacticsUnitPortrait>();
	List<Cop> cops;
	int selectedCop;
	AudioSource tacticalMapSound;
	int currentCopIndex;
	int numSkills;
	/// <summary>
	/// Not read by this code.
	/// </summary>
	const int NumSkillsInARow = 8;

	public void Show(List<Cop> cops, Action callback)
	{
        Open();
        this.closeCallback = callback;
        AddSkills();
		this.cops = cops;
		for (int i = 0; i < cops.Count; i++)
			AddCop(cops[i], GetLockedSkill(i));
        currentCopIndex = 0;
		UpdateUI();
		InputManager.CurrentMapCategory = InputMapCategories.Default;
	}

	protected override void PlayOpenSound()
	{
		// The returned source is kept so OnClose or OnDestroy can fade the looping sound out.
		tacticalMapSound = SoundEffectManager.PlaySound("UITacticalMap", false, true);
		tacticalMapSound.loop = true;
	}

	public void SelectNextCop()
	{
		// Selection stops at the last cop instead of wrapping around.
		if (currentCopIndex == cops.Count - 1)
			return;
		
		portraits[currentCopIndex].Deselect();
		currentCopIndex++;
		UpdateUI();
	}

	public void SelectPreviousCop()
	{
        if (currentCopIndex == 0)
			return;
		
		portraits[currentCopIndex].Deselect();
        currentCopIndex--;
		UpdateUI();
	}
	
	public void SelectCop(Cop cop)
	{
		// If the cop is not found, the current portrait stays deselected and the UI is not
		// refreshed.
		portraits[currentCopIndex].Deselect();
		for (int i = 0; i < cops.Count; i++)
		{
			if (cops[i] == cop)
			{
				currentCopIndex = i;
				UpdateUI();
				break;
			}
		}
	}

	public void RemoveSkill(int index)
	{
		var cop = cops[currentCopIndex];
		var lockedSkill = GetLockedSkill(currentCopIndex);
        // An index past the cop's skill count removes nothing but still refreshes the slots and
        // plays the click.
        if (cop.Skills.Count > index)
		{
			if (cop.Skills[index] == lockedSkill)
				return;

			var skill = cop.Skills.PopItemAt(index);
            skills[skill].gameObject.SetActive(true);
		}
		UpdateSkillSlots();
		SoundEffectManager.PlaySound("Click");
    }

	public void RemoveAllSkills()
	{
        var cop = cops[currentCopIndex];
		var lockedSkill = GetLockedSkill(currentCopIndex);
        for (int i = 0; i < cop.Skills.Count; i++)
        {
			if (cop.Skills[i] == lockedSkill)
				continue;

            // PopItemAt shifts the later skills down, so i is stepped back to re-check the same
            // index. For skills A, L, B with L locked, A is popped, L is skipped, then B is
            // popped, leaving L.
            var skill = cop.Skills.PopItemAt(i);
            skills[skill].gameObject.SetActive(true);
			i--;
        }
        UpdateSkillSlots();
		SelectFirstSkill();
		SoundEffectManager.PlaySound("Click");
	}

	/// <summary>
	/// The locked skill for a cop is the entry at the same position in the game state's skill list,
	/// or None when the list is shorter.
	/// </summary>
	TacticsSkills GetLockedSkill(int copIndex)
	{
		var skill = TacticsSkills.None;
		var skills = GameManager.State.Tactics.Skills;
		if (skills.Count > copIndex)
			skill = skills[copIndex];
		return skill;
    }

	public void OnSlotHighlighted(int slotIndex)
	{
        var cop = cops[currentCopIndex];
        if (cop.Skills.Count > slotIndex)
        {
            ShowSkillInfo(cop.Skills[slotIndex]);
        }
    }

	void UpdatePortraitBackgroundColor(int index)
	{
        var cop = cops[index];
        SkillSlectedCardBackground.gameObject.SetActive(cop.Skills.Count > 0);
		portraits[index].UpdateColor();
    }

	protected override void Update()
    {
        base.Update();
	}

	protected override void OnClose()
	{
		if (tacticalMapSound != null)
		{
			SoundEffectManager.FadeOut(tacticalMapSound);
			tacticalMapSound = null;
		}
		InputManager.CurrentMapCategory = InputMapCategories.Tactics;

		var callback = this.closeCallback;
		this.closeCallback = null;
		callback?.Invoke();
	}

	void AddSkills()
	{
		AddSkillButton(TacticsSkills.AimedShot);
		AddSkillButton(TacticsSkills.AllCoversFull);
		AddSkillButton(TacticsSkills.BetterShot);
		AddSkillButton(TacticsSkills.CarryFar);
		AddSkillButton(TacticsSkills.Evasion);
		AddSkillButton(TacticsSkills.MoveFar);
		AddSkillButton(TacticsSkills.MultipleGunshots);
		AddSkillButton(TacticsSkills.OrderToSurrender);
		AddSkillButton(TacticsSkills.SeeFar);
		AddSkillButton(TacticsSkills.HeavyHitter);
		AddSkillButton(TacticsSkills.SilentShooter);
		AddSkillButton(TacticsSkills.CrossFences);
		AddSkillButton(TacticsSkills.ForceOpen);
		AddSkillButton(TacticsSkills.LockPick);
		AddSkillButton(TacticsSkills.AdrenalineRush);
		AddSkillButton(TacticsSkills.Triangulation);
		AddSkillButton(TacticsSkills.Overwatch);
		AddSkillButton(TacticsSkills.MoveHidden);
		AddSkillButton(TacticsSkills.Patience);
		AddSkillButton(TacticsSkills.Interrogate);
		AddSkillButton(TacticsSkills.MisterFreeze);
		AddSkillButton(TacticsSkills.SeeAndDisarmTraps);
		AddSkillButton(TacticsSkills.PostponeTheEnd);
		AddSkillButton(TacticsSkills.Ninja);
	}

	void AddSkillButton(TacticsSkills skill)
	{
        var button = Instantiate(SkillButtonTemplate);
		button.transform.SetParent(SkillListRoot, false);
		button.transform.localScale = Vector3.one;
		button.Initialize(skill, selected =>
		{
			ShowSkillInfo(selected.Skill);
		}, AddSkillToCop);
		skills[skill] = button;
		numSkills += 1;
	}

	void AddCop(Cop cop, TacticsSkills lockedSkill)
	{
		// The locked skill is added only if missing, so reopening with the same cop does not
		// duplicate it.
		if (lockedSkill != TacticsSkills.None && !cop.Skills.Contains(lockedSkill))
			cop.Skills.Add(lockedSkill);

        var portrait = Instantiate(UnitPortraitTemplate);
		portrait.transform.SetParent(PortraitListRoot, false);
		portrait.transform.localScale = Vector3.one;
		portrait.Initialze(cop, this);
		portraits.Add(portrait);
	}

    void AddSkillToCop(SkillButton button)
    {
		var cop = cops[currentCopIndex];
		// A cop can hold at most 4 skills; a full cop or a duplicate skill leaves the button
		// unchanged.
		if (cop.Skills.Count == 4 || cop.Skills.Contains(button.Skill))
            return;
		
		button.gameObject.SetActive(false);
		cop.Skills.Add(button.Skill);
		UpdateSkillSlots();
		SoundEffectManager.PlaySound("Click");
    }

	void UpdateUI()
	{
		var cop = cops[currentCopIndex];
		portraits[currentCopIndex].Select();
		Card.Initialize(cop.EmployeeData, null, null);
		foreach (var skill in skills)
		{
			// A button shows only if the cop qualifies for the skill and has not yet been assigned
			// it, and only if the skill is passive or the employee is loyal.
			skill.Value.gameObject.SetActive(skill.Key.CopHasSkill(cop.EmployeeData) &&
			                                !cop.Skills.Contains(skill.Key) &&
			                                (skill.Key.IsPassive() || cop.EmployeeData.Stats.IsLoyal));
		}
		
        UpdateSkillSlots();
		SelectFirstSkill();
	}

	void UpdateSkillSlots()
	{
		var cop = cops[currentCopIndex];
		// A cop whose characteristics sum to zero shows the no-skills message instead of the skill
		// list and description.
		if (cop.EmployeeData.Stats.CharacteristicsSum == 0)
		{
			NoSkillsMessage.SetActive(true);
			SkillsRoot.SetActive(false);
			SkillDescriptionRoot.SetActive(false);
		}
		else
		{
			NoSkillsMessage.SetActive(false);
			SkillsRoot.SetActive(true);
			SkillDescriptionRoot.SetActive(true);
		}
		// When no skill buttons are active, the all-assigned message is shown.
		if (AvailableSkillsCount() == 0)
		{
			SkillsAssignedMessage.SetActive(true);
		}
		else
		{
			SkillsAssignedMessage.SetActive(false);
		}
		var lockedSkill = GetLockedSkill(currentCopIndex);
		for (int i = 0; i < SkillSlotIcons.Length; i++)
		{
			if (i < cop.Skills.Count)
			{
				SkillSlotIcons[i].enabled = true;
				SkillSlotIcons[i].sprite = TacticsDatabase.GetActionIcon(cop.Skills[i].GetAction());
				// The locked skill is tinted and its slot button is made non-interactable, which
				// keeps it from being removed through the slot; empty slots stay interactable.
				SkillSlotIcons[i].color = cop.Skills[i] == lockedSkill ? LockedSkillColor : Color.white;
				SkillSlotIcons[i].transform.parent.GetComponent<Button>().interactable = cop.Skills[i] != lockedSkill;
			}
			else
			{
				SkillSlotIcons[i].enabled = false;
                SkillSlotIcons[i].transform.parent.GetComponent<Button>().interactable = true;
            }
		}
		UpdatePortraitBackgroundColor(currentCopIndex);
		// Tells the navigation group that the set of selectable controls has changed.
		Navigation.SetDirty(1);
	}

	int AvailableSkillsCount()
	{
		int res = 0;
		foreach (var skill in skills)
		{
			if (skill.Value.gameObject.activeSelf)
				res++;
		}
		return res;
    }

	/// <summary>
	/// Takes the first active button in dictionary enumeration. It is given UI selection only with
	/// a gamepad, though its info is shown either way; with none active the info panel is blanked.
	/// </summary>
	void SelectFirstSkill()
	{
		SkillButton firstSkill = null;
		foreach (var skill in skills)
		{
            if (skill.Value.gameObject.activeSelf)
            {
				firstSkill = skill.Value;
				break;
            }
		}
		if (firstSkill == null)
		{
			HideSkillInfo();
		}
		else
		{
			if (InputManager.UsingGamepad)
			{
				firstSkill.Select();
			}
			ShowSkillInfo(firstSkill.Skill);
		}
    }

	void ShowSkillInfo(TacticsSkills skill)
	{
        SkillIcon.enabled = true;
        SkillIcon.sprite = TacticsDatabase.GetActionIcon(skill.GetAction());
        SkillTitle.text = skill.GetAction().GetName();
        SkillDescription.text = skill.GetAction().GetDescription();
    }

	void HideSkillInfo()
	{
        SkillIcon.enabled = false;
		SkillTitle.text = string.Empty;
		SkillDescription.text = string.Empty;
	}

	void OnDestroy()
	{
		if (tacticalMapSound != null)
		{
			SoundEffectManager.FadeOut(tacticalMapSound);
			tacticalMapSound = null;
		}
	}
}
