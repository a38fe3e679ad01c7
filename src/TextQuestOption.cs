using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One selectable answer of a text quest. The result properties keep their defaults until Choose
/// runs.
/// </summary>
public class TextQuestOption
{
    private TextQuest quest;
    private TextQuestOptionData data;
    private TextQuestOptions option;

    // The constructor is called when quest is initialized. No result values are initialized.
    public TextQuestOption(TextQuest quest, TextQuestOptionData data, TextQuestOptions option)
    {
        this.quest = quest;
        this.data = data;
        this.option = option;
        IsSuccessful = false;
    }

    // Option text e.g. 'Listen to music'
    public string Text
    {
        get
        {
            // The localisation key is "{quest id}_{option enum name}_TEXT". SUCCESS and FAIL keys
            // below follow the same pattern.
            return TextDatabase.Localize(
                quest.Id + "_" + option.ToString() + "_" + "TEXT");
        }
    }

    // Result properties
    // They are exposed so world manager can modify the game state
    public bool IsSuccessful { get; private set; }
    public string ResultQuestId { get; private set; }
    public CrimeResults Result { get; private set; }
    public CrimeResultInjury Injury { get; private set; }
    
    // Success or failure result text
    public string ResultText
    {
        get
        {
            return IsSuccessful ? SuccessText : FailureText;
        }
    }

    // On success text e.g. 'You are a great negotiator!'
    private string SuccessText
    {
        get
        {
            return TextDatabase.Localize(
                quest.Id + "_" + option.ToString() + "_" + "SUCCESS");
        }
    }

    // On failure text e.g. 'Jake gets mad and hits you.'
    private string FailureText
    {
        get
        {
            return TextDatabase.Localize(
                quest.Id + "_" + option.ToString() + "_" + "FAIL");
        }
    }

    // Is this option requires a sniper with a rifle
    public bool IsSniper
    {
        get
        {
            return data.Sniper;
        }
    }

    // Can any specific cop choose this option?
    // Depending on required items in this option
    public bool CanAnyCopChoose(List<Employee> cops)
    {
        foreach (Employee cop in cops)
        {
            if (CanCopChoose(cop))
            {
                return true;
            }
        }

        return false;
    }

    // Can specific cop choose this option?
    // Depending on required items in this option
    public bool CanCopChoose(Employee cop)
    {
        // An option with no required item is open to every cop.
        if (data.Item != TacticsItems.None)
        {
            if (!cop.Items.Contains(data.Item))
            {
                return false;
            }

            // A taser also needs a cartridge, because choosing it spends the cartridge and not the
            // taser.
            if (data.Item == TacticsItems.Taser &&
                !cop.Items.Contains(TacticsItems.TaserCartridge))
            {
                return false;
            }
        }

        return true;
    }

    // A specific employee chooses this quest option. He can be a sniper or an interrogator
    public void Choose(Employee cop)
    {
        // A sniper option succeeds without a roll. It spends no items and applies no injury here.
        if (IsSniper)
        {
            DoSuccess();
            return;
        }

        // Items are spent before the roll, so they are lost on failure too. For a taser only the
        // cartridge goes; the other items are removed themselves.
        if (data.Item == TacticsItems.Taser)
        {
            cop.Items.Remove(TacticsItems.TaserCartridge);
        }

        if (data.Item == TacticsItems.StunGrenade)
        {
            cop.Items.Remove(TacticsItems.StunGrenade);
        }

        if (data.Item == TacticsItems.PepperSpray)
        {
            cop.Items.Remove(TacticsItems.PepperSpray);
        }

        if (data.Item == TacticsItems.Shocker)
        {
            cop.Items.Remove(TacticsItems.Shocker);
        }

        float successChance = GetSuccessChance(cop);

        // Both ends of the float range are inclusive and the check is <=, so a chance of 100
        // always succeeds.
        if (UnityEngine.Random.Range(0f, 100f) <= successChance)
        {
            DoSuccess();
        }
        else
        {
            DoFailure();
        }

        // Injury is set by DoSuccess or DoFailure just above, so this call must stay after them.
        DoInjury(cop, Injury);
    }

    // Gets a success chance e.g. Influence characteristic equals 2, success chance is 85
    public float GetSuccessChance(Employee cop)
    {
        // Some quest options don't need a characteristic check, e.g. SWAT can choose 'Kick door in without notice' option
        // Characteristic none means success chance is 100%
        if (data.Characteristic == Characteristics.None)
        {
            return 100f;
        }

        // The effective characteristic must be 0 to 3, and any other value throws. Each level maps
        // to a chance set in the game parameters.
        int characteristic = cop.Stats.GetEffectiveCharacteristic(data.Characteristic);

        switch (characteristic)
        {
            case 0:
                return GameParametersDatabase.Instance.QuestSuccessChance0;
            case 1:
                return GameParametersDatabase.Instance.QuestSuccessChance1;
            case 2:
                return GameParametersDatabase.Instance.QuestSuccessChance2;
            case 3:
                return GameParametersDatabase.Instance.QuestSuccessChance3;
            default:
                throw new Exception("Invalid characteristic number: " + characteristic);
        }
    }

    // Returns a success result and set internal data values
    private void DoSuccess()
    {
        IsSuccessful = true;
        ResultQuestId = data.SuccessQuestId;
        Result = data.SuccessResult;
        Injury = data.SuccessInjury;
    }

    // Returns a failure result and set internal data values
    private void DoFailure()
    {
        IsSuccessful = false;
        ResultQuestId = data.FailQuestId;
        Result = data.FailResult;
        Injury = data.FailInjury;
    }

    // Someone can be injured during this quest
    private void DoInjury(Employee cop, CrimeResultInjury injury)
    {
        switch (injury)
        {
            case CrimeResultInjury.None:
                break;
            case CrimeResultInjury.Injury12:
                // Unity's integer Range excludes the maximum. So Injury12 deals 1 or 2, Injury34
                // deals 3 or 4, and Injury56 deals 5 or 6.
                cop.GetInjured(UnityEngine.Random.Range(1, 3));
                break;
            case CrimeResultInjury.Injury34:
                cop.GetInjured(UnityEngine.Random.Range(3, 5));
                break;
            case CrimeResultInjury.Injury56:
                cop.GetInjured(UnityEngine.Random.Range(5, 7));
                break;
            case CrimeResultInjury.Dead:
                cop.Kill();
                break;
            default:
                // An unhandled injury value throws, after the result has already been stored.
                throw new Exception("Invalid injury: " + injury);
        }
    }
}
