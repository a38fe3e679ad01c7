/*
 * Shows one loot entry in a UI list. Initialize fills the name and sprite from LootDatabase by id,
 * IsSelected mirrors its flag into the Animator's IsSelected bool, and a click runs the optional
 * select callback.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class ClueLootItem : UIListItem
{
    [SerializeField] TextMeshProUGUI LootName;
    [SerializeField] Image Image;
    [SerializeField] Animator Animator;

    bool clueIsSelected;
    Action selectCallback;

    public string Id { get; private set; }
    public bool IsSelected
    {
        get
        {
            return clueIsSelected;
        }

        set
        {
            clueIsSelected = value;
            Animator.SetBool("IsSelected", clueIsSelected);
        }
    }

    public void Initialize(string id, Action selectCallback = null)
    {
        Id = id;

        LootName.text = LootDatabase.GetName(Id);
        Image.sprite = LootDatabase.GetImage(Id);

        this.selectCallback = selectCallback;
    }

    protected override void Reset()
    {
        base.Reset();

        Animator = GetComponent<Animator>();
    }

    /// <summary>
    /// A click does nothing when Initialize was given no callback.
    /// </summary>
    protected override void OnClick()
    {
        if (selectCallback != null)
            selectCallback();
    }
}
