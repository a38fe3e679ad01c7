/*
 * A list item for one informant slot of an assault entry, with a checkbox for bought intel, that
 * reports clicks through a callback given at setup. Once the wiretap is used, it shows the police
 * logo and a slot label. Otherwise it shows the informant's portrait, name, description and
 * prelude text, taken from AssaultEntryDatabase.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class AssaultInformantCard : UIListItem
{
    [SerializeField] Image Portrait;
    [SerializeField] UITextLocalizer Name;
    [SerializeField] UITextLocalizer Description;
    [SerializeField] UITextLocalizer Text;
    [SerializeField] UITextLocalizer SlotName;
    [SerializeField] GameObject Checkbox;
    [SerializeField] Sprite PoliceLogo;

    Action<AssaultInformantCard> onClickCallback;

    /// <summary>
    /// Holds the informantIndex passed to Initialize. The intel window passes 1-based values and
    /// subtracts one to read its unlock array.
    /// </summary>
    public int Index
    {
        get; private set;
    }

    public void Initialize(string entryId, int informantIndex, bool bought, bool wiretapUsed, Action<AssaultInformantCard> onClick)
    {
        onClickCallback = onClick;
        Index = informantIndex;

        gameObject.SetActive(true);

        Checkbox.SetActive(bought);

        if (wiretapUsed)
        {
            Portrait.sprite = PoliceLogo;

            SlotName.gameObject.SetActive(true);
            // The label id is the entry id followed by "_SLOT" and the index, so index 2 appends
            // "_SLOT2".
            SlotName.SetId(entryId + "_SLOT" + informantIndex);
            Name.gameObject.SetActive(false);
            Text.gameObject.SetActive(false);
            Description.gameObject.SetActive(false);
        }
        else
        {
            SlotName.gameObject.SetActive(false);

            Portrait.sprite = AssaultEntryDatabase.GetInformantPortrait(entryId, informantIndex);
            
            Text.gameObject.SetActive(true);
            Text.SetId(AssaultEntryDatabase.GetInformantPreludeId(entryId, informantIndex));

            Name.gameObject.SetActive(true);
            Name.SetId(AssaultEntryDatabase.GetInformantNameId(entryId, informantIndex));

            Description.gameObject.SetActive(true);
            Description.SetId(AssaultEntryDatabase.GetInformantDescriptionId(entryId, informantIndex));
        }
    }

    public void SetBought(bool value)
    {
        Checkbox.SetActive(value);
    }

    protected override void OnClick()
    {
        // Passes the card itself, so one handler can serve every card.
        onClickCallback(this);
    }
}
