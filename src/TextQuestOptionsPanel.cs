/*
 * Fills a text quest panel with a title, description, image and one button per option, then
 * controls which buttons are clickable and dimmed. Clickability depends on the cop given. Sniper
 * options follow the quest's HasSniper, and other options ask whether that cop, or any quest cop
 * when none is given, may choose them. After each change, DarkenButtons dims every interactable,
 * unchosen button once some button is chosen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class TextQuestOptionsPanel : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI Title;
    [SerializeField]
    private TextMeshProUGUI Description;
    [SerializeField]
    private Image QuestImage;

    [SerializeField]
    private TextQuestOptionButton[] OptionButtons;
    [SerializeField]
    private SimpleFocusGroup OptionsFocusGroup;
    [SerializeField]
    private Button ConfirmButton;

    private TextQuest quest;
    public void Initailize(TextQuest quest, Action<TextQuestOptionButton> selected)
    {
        this.quest = quest;
        // When the combined title is longer than 30 characters, it falls back to the quest title
        // alone.
        Title.text = quest.Title + ": " + quest.Location.Name;
        if (Title.text.Length > 30) Title.text = quest.Title;
        Description.text = quest.Description;
        if (quest.Image != null) QuestImage.sprite = quest.Image;

        // Expects quest.Options to have at least as many entries as there are buttons, matched by
        // index.
        for (int i = 0; i < OptionButtons.Length; i++)
        {
            OptionButtons[i].Initialize(quest.Options[i], selected);
        }

        EnableOptionsForCop(null);
        ConfirmButton.interactable = false;
        ActivateOptions();
    }

    public void EnableOptionsForCop(Employee cop)
    {
        for (int i = 0; i < OptionButtons.Length; i++)
        {
            var button = OptionButtons[i];
            if (button.Option.IsSniper)
            {
                button.Interactable = quest.HasSniper;
            }
            else if (cop != null)
            {
                OptionButtons[i].Interactable = quest.Options[i].CanCopChoose(cop);
            }
            else
            {
                OptionButtons[i].Interactable = quest.Options[i].CanAnyCopChoose(quest.Cops);
            }
        }

        DarkenButtons();
    }

    public void ActivateOptions()
    {
        OptionsFocusGroup.IsActive = true;
        DarkenButtons();
    }

    public void DeactivateOptions()
    {
        OptionsFocusGroup.IsActive = false;
        DarkenButtons();
    }

    public void ToggleConfirmationButton(bool isActive)
    {
        ConfirmButton.interactable = isActive;
    }

    public void ClearButtons()
    {
        for (int i = 0; i < OptionButtons.Length; i++)
        {
            var button = OptionButtons[i];
            button.IsChosen = false;
            button.SetCop(null);
        }
    }

    /// <summary>
    /// Example: with three interactable buttons and the second chosen, the first and third darken.
    /// With none chosen, none darken.
    /// </summary>
    public void DarkenButtons()
    {
        bool didChoose = false;

        for (int i = 0; i < OptionButtons.Length; i++)
        {
            if (OptionButtons[i].IsChosen)
            {
                didChoose = true;
                break;
            }
        }
        
        for (int i = 0; i < OptionButtons.Length; i++)
        {
            var button = OptionButtons[i];
            button.Darken(didChoose && !button.IsChosen && button.Interactable);
        }
    }
}
