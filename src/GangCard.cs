/*
 * A list card that shows one gang's logo, name, leader and counts of members and informers, and
 * opens the GangScreen singleton for that gang when clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class GangCard : ListUIItem
{
    [SerializeField]
    Image Logo;

    [SerializeField]
    TextMeshProUGUI Name;

    [SerializeField]
    TextMeshProUGUI Leader;

    [SerializeField]
    TextMeshProUGUI Members;

    [SerializeField]
    TextMeshProUGUI Informers;

    [NonSerialized]
    Gang gang;

    public void Initialize(Gang gang)
    {
        this.gang = gang;

        Logo.sprite = gang.Logo;
        Name.text = gang.Name;
        // Members[0] is shown as the leader, so the gang's member list must not be empty.
        Leader.text = gang.Members[0].Name;
        Members.text = gang.NumAllMembers.ToString();
        Informers.text = gang.NumInformers.ToString();
    }

    protected override void OnClick()
    {
        BaseWindowSingleton<GangScreen>.Instance.Show(gang);
    }
}
