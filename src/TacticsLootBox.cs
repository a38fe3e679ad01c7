/*
 * A loot box sitting on a grid cell that never blocks movement and can be stood on only once
 * damaged. Entering the safe zone collects its loot into the player phase, shows an effect and
 * schedules Disappear, unless the box is damaged; UpdateVisibility reveals it the first time the
 * battleground reports it in view.
 */
using UnityEngine;

public class TacticsLootBox : TacticsObject
{
    [SerializeField]
    private GameObject Normal;

    [SerializeField]
    private GameObject Damaged;

    [SerializeField]
    private GameObject SafeZoneEffect;

    private bool isDamaged;
    private TacticsLootData lootData;
    private Battle battle;

    public static readonly Color OutlineColor = new Color(0.675f, 0.17f, 0.17f, 1);

    public override bool BlocksCell
    {
        get
        {
            return false;
        }
    }

    public override bool CanUnitStopOnCell
    {
        get
        {
            return isDamaged;
        }
    }

    public bool IsDamaged
    {
        get { return isDamaged; }
        // Swaps which model is shown, so the Normal and Damaged objects are never both active
        // after a set.
        set
        {
            isDamaged = value;
            Normal.SetActive(!isDamaged);
            Damaged.SetActive(isDamaged);
        }
    }

    public void Initialize(TacticsLootData lootData, Battle battle)
    {
        this.battle = battle;
        this.lootData = lootData;
        GridX = lootData.X;
        GridY = lootData.Y;
        transform.position = CellData.GetCellWorldPos3D(lootData.X, lootData.Y);
    }

    public void OnEnterSafeZone()
    {
        if (IsDamaged)
        {
            //can't collect loot from damaged boxes
            return;
        }

        CollectLoot();
        SafeZoneEffect.SetActive(true);
        CoroutineScheduler.Invoke(Disappear, 2f);
    }

    public void CollectLoot()
    {
        // A box may carry a loot id, an item, both or neither; each present part is added to its
        // own list.
        if (!string.IsNullOrEmpty(lootData.LootId))
        {
            battle.PhaseController.PlayerPhase.CollectedLoot.Add(lootData.LootId);
        }

        if (lootData.Item != TacticsItems.None)
        {
            battle.PhaseController.PlayerPhase.CollectedItems.Add(lootData.Item);
        }
    }

    public bool UpdateVisibility(Cop cop = null)
    {
        // Once visible it is never re-checked, so true is returned only on the call that first
        // reveals it.
        if (IsVisible)
        {
            return false;
        }

        var isVisible = battle.Battleground.IsObjectVisible(this);
        
        if(IsVisible == isVisible)
        {
            return false;
        }

        IsVisible = isVisible;

        if (IsVisible)
        {
            StartCoroutine(ShowBlinkingOutline(OutlineColor));
        }
        return IsVisible;
    }
}
