/*
 * Shows an informant's hint for a tactics level or an assault entry and calls the given callback
 * once when closed. The same window is reused, so each show path turns the name, surname, slot
 * name and description fields on or off, since the other path may have changed them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TacticsClueWindow : BaseWindowSingleton<TacticsClueWindow>
{
    [SerializeField]
    private Image Portrait = null;
    [SerializeField]
    private TextMeshProUGUI Name = null;
    [SerializeField]
    private TextMeshProUGUI Surname = null;
    [SerializeField]
    private UITextLocalizer Description = null;
    [SerializeField]
    private UITextLocalizer Message = null;
    [SerializeField]
    private UITextLocalizer SlotName = null;
	[SerializeField]
	private Sprite PoliceLogo = null;
    [SerializeField]
    private Image CheckBox = null;

    private Action callback = null;


	public void ShowTactics(string id, int informantIndex, Action callback)
	{
        this.callback = callback;

        Portrait.sprite = TacticsDatabase.GetInformantPortrait(id, informantIndex);
        SetName(TacticsDatabase.GetInformantNameId(id, informantIndex));
        // The assault wiretap view hides the description, so it is turned back on here.
        Description.gameObject.SetActive(true);
        Description.SetId(TacticsDatabase.GetInformantDescriptionId(id, informantIndex));
        Message.SetId(TacticsDatabase.GetInformantHintId(id, informantIndex));
        CheckBox.enabled = true;
        // Tactics hints show a checkbox in the informant's color; assault hints hide it.
        CheckBox.color = TacticsDatabase.GetInformantColor(id, informantIndex);

        Open();
	}

	public void ShowAssault(AssaultEntry entry, int informantIndex, Action callback)
	{
        this.callback = callback;

        // After a completed wiretap, the informant is replaced by the police logo, a slot name and
        // the wiretap text.
        if (entry.WiretapCompleted)
        {
            Portrait.sprite = PoliceLogo;
            Message.SetId(AssaultEntryDatabase.GetInformantWiretapId(entry.Id, informantIndex));
            SlotName.gameObject.SetActive(true);
            SlotName.SetId(entry.Id + "_SLOT" + informantIndex);
            Name.gameObject.SetActive(false);
            Surname.gameObject.SetActive(false);
            Description.gameObject.SetActive(false);
        }
        else
        {
            SetName(AssaultEntryDatabase.GetInformantNameId(entry.Id, informantIndex));
            Description.gameObject.SetActive(true);
            Description.SetId(AssaultEntryDatabase.GetInformantDescriptionId(entry.Id, informantIndex));
            Portrait.sprite = AssaultEntryDatabase.GetInformantPortrait(entry.Id, informantIndex);
            Message.SetId(AssaultEntryDatabase.GetInformantInfoId(entry.Id, informantIndex));
        }
        
        CheckBox.enabled = false;

        Open();
    }

    private void SetName(string fullNameId)
    {
        // Undoes the wiretap layout, which hides the name fields and shows the slot name.
        SlotName.gameObject.SetActive(false);
        Name.gameObject.SetActive(true);
        Surname.gameObject.SetActive(true);

        var completeName = TextDatabase.Localize(fullNameId, true);
        char[] seperator = TextDatabase.GetNameSeperator();
        // At most two parts: the text before the first separator is the name, and the rest is the
        // surname.
        var splitName = completeName.Split(seperator, 2);

        Name.text = splitName[0];
        Surname.text = splitName[1];
    }

    protected override void OnClose()
    {
        base.OnClose();

        var c = callback;
        // Cleared before the call so the callback runs once per opening.
        callback = null;

        if (c != null)
            c();
    }
}
