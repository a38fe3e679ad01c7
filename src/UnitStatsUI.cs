/*
 * Fills a stat panel from an employee. The portrait is set only if one is assigned. Each of the
 * six stat bars uses the sprite at StatBars[stat - 1] and is hidden when the stat is 0 or less.
 * Item icons fill in order, and unused slots are hidden.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
public class UnitStatsUI : MonoBehaviour
{
    [SerializeField] Image Portrait;

    [SerializeField] Image Strength;
    [SerializeField] Image Intelligence;
    [SerializeField] Image Speed;
    [SerializeField] Image Stealth;
    [SerializeField] Image Shooting;
    [SerializeField] Image Negotiation;

    [SerializeField] Sprite[] StatBars;
    [SerializeField] Image[] ItemIcons;
    [SerializeField] bool AssaultItems = false;

    public void Initialize(Employee cop)
    {
        if (Portrait != null)
        {
            Portrait.sprite = cop.PortraitWide;
        }

        SetStat(Strength, cop.Stats.Strength);
        SetStat(Intelligence, cop.Stats.Intelligence);
        SetStat(Speed, cop.Stats.Speed);
        SetStat(Stealth, cop.Stats.Stealth);
        SetStat(Shooting, cop.Stats.Shooting);
        SetStat(Negotiation, cop.Stats.Negotiation);

        InitializeItems(cop.Items);
    }

    private void SetStat(Image bar, int stat)
    {
        bar.enabled = stat > 0;
        if (stat > 0)
        {
            // A stat of 3 uses StatBars[2], so stats cannot exceed the sprite count.
            bar.sprite = StatBars[stat - 1];
        }
    }

    private void InitializeItems(List<TacticsItems> items)
    {
        // With 4 icons and 2 items, the first two icons show and the last two hide; items beyond
        // the icon count are not shown.
        for (int i = 0; i < ItemIcons.Length; i++)
        {
            if (i < items.Count)
            {
                ItemIcons[i].enabled = true;
                ItemIcons[i].sprite = TacticsDatabase.GetActionIcon(items[i].GetAction());
            }
            else
            {
                ItemIcons[i].enabled = false;
            }
        }
    }


}
