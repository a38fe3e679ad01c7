/*
 * Draws per-frame feedback for the player's selected cop: the areas it can reach and outlines and
 * markers on things it can use nearby. GridWalkableVisualizer polls the selected unit every frame.
 * It redraws its two area overlays only when the unit, its cell or its action points change. The
 * first overlay reaches up to MaxMoveDistance, and the second reaches from there to twice that
 * when more than one action point is left. InteractiveObjectManager.Set removes the previous
 * highlights, outlines the windows, back doors, cell objects, injured allies, shootable enemies
 * and loot boxes around the cop, adds overlay markers on the cop, and sets CanInteractCloseRange;
 * Clear undoes all of it. Both classes take the battle through Initialize, and
 * GridWalkableVisualizer.Update does nothing until that call.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridWalkableVisualizer : MonoBehaviour
{
    [SerializeField]
    private GridWalkableArea Visualizer1;

    [SerializeField]
    private GridWalkableArea Visualizer2;

    public bool CanShow { get; set; }

    private Battle battle;

    private TacticsUnit selectedUnit;

    /// <summary>
    /// Cached state of the last drawn unit; -1 means nothing is drawn yet. With selectedUnit still
    /// null, any selected unit differs from it and forces a redraw.
    /// </summary>
    int lastUnitX = -1, lastUnitY = -1, lastUnitActionPoints = -1;

    /// <summary>
    /// Passes the battle to both area overlays; until this runs, Update returns at once.
    /// </summary>
    public void Initialize(Battle battle)
    {
        this.battle = battle;

        Visualizer1.Initialize(battle);
        Visualizer2.Initialize(battle);
    }

    private void Update()
    {
        if (battle == null)
        {
            return;
        }

        // Read again every frame; a null selection falls through to the else branch, which hides
        // everything and resets the cache.
        Cop unit = battle.PhaseController.PlayerPhase.SelectedUnit;
        if (CanShow && unit != null && unit.CanMove)
        {
            // No redraw while the unit walks or acts, so the overlay stays where it was drawn
            // until the unit stops.
            if (!unit.IsMoving && !unit.IsExecutingAction)
            {
                // Prevents updateing every single frame
                if (unit != selectedUnit || unit.GridX != lastUnitX || unit.GridY != lastUnitY || unit.ActionPoints != lastUnitActionPoints)
                {
                    // Both overlays are hidden before redrawing, so a unit without action points
                    // ends up with no area shown instead of a stale one from its previous cell.
                    Visualizer1.Hide();
                    Visualizer2.Hide();

                    selectedUnit = unit;
                    lastUnitX = unit.GridX;
                    lastUnitY = unit.GridY;
                    lastUnitActionPoints = unit.ActionPoints;

                    if (unit.HasActionPoints)
                    {
                        // The first overlay gets -1 and MaxMoveDistance as bounds, and the second
                        // starts where this one ends. With MaxMoveDistance 6 and 2 or more action
                        // points, the bounds are -1 to 6 and 6 to 12.
                        Visualizer1.ShowWalkableArea(unit.GridX, unit.GridY, -1, unit.MaxMoveDistance);

                        if (unit.ActionPoints > 1)
                        {
                            Visualizer2.ShowWalkableArea(unit.GridX, unit.GridY, unit.MaxMoveDistance, unit.MaxMoveDistance * 2);
                        }
                        else
                        {
                            Visualizer2.Hide();
                        }
                    }
                }
            }
      
            // Cop was set, but did not move
            if (selectedUnit != null && !selectedUnit.HasActionPoints && !selectedUnit.IsMoving)
            {
                // Checked every frame, outside the change test, so the overlays stay hidden once
                // the last drawn unit has spent its action points and stopped, even though its
                // cached values did not change.
                Visualizer1.Hide();
                Visualizer2.Hide();
            }
        }
        else
        {
            // Clearing selectedUnit makes the next selection redraw; lastUnitActionPoints is not
            // reset, but the null selectedUnit already forces the redraw.
            Visualizer1.Hide();
            Visualizer2.Hide();
            selectedUnit = null;
            lastUnitX = -1;
            lastUnitY = -1;
        }
    }
}

/// <summary>
/// Every OutlineEffect that SetOutline returns is kept in outlines or closeRangeOutline, and every
/// marker added is listed in addedMarkers, so that Clear can remove exactly what Set added.
/// </summary>
public class InteractiveObjectManager : MonoBehaviour
{
    /// <summary>
    /// When false, Set returns without clearing, so the highlights that are already on screen stay;
    /// Initialize sets it to true.
    /// </summary>
    public bool IsVisible { get; set; }
    /// <summary>
    /// True only after a Set call that found at least one close-range interaction; Clear resets it
    /// to false.
    /// </summary>
    public bool CanInteractCloseRange { get; private set; }

    [SerializeField]
    private Color InteractiveColor = Color.yellow;

    [SerializeField]
    private Color NonInteractiveColor = new Color(0.84f, 0.84f, 0.84f);

    private Battle battle;
    /// <summary>
    /// Holds the UnitMarker returned by the latest AddPermanentMarker call. Every call targets the
    /// same cop, so Clear removes each entry of addedMarkers through this one reference.
    /// </summary>
    private UnitMarker marker;
    private List<OutlineEffect> outlines = new List<OutlineEffect>();
    private List<OverlayMarkers> addedMarkers = new List<OverlayMarkers>();
    /// <summary>
    /// The outline on the cop itself, kept apart from outlines and cleared on its own in Clear.
    /// </summary>
    private OutlineEffect closeRangeOutline;

    public void Initialize(Battle battle)
    {
        this.battle = battle;
        IsVisible = true;
    }

    public void Set(Cop cop)
    {
        if (!IsVisible)
        {
            return;
        }

        // Clear runs before the loyalty check, so selecting an enemy still removes the highlights
        // of the previously selected cop.
        Clear();
        if (!cop.IsLoyal)
        {
            //This is enemy, return;
            return;
        }

        bool setCloseRange = false;
        GameObject window = battle.Battleground.GetNormalInteractiveDoorOrWindowForUnit(cop.GridX, cop.GridY);
        if (window != null)
        {
            // True is passed as canBeOpened, so the colour depends only on the cop's state and
            // skills. setCloseRange becomes true even when the window is drawn in
            // NonInteractiveColor.
            OutlineEffect outline = OutlineEffectManager.SetOutline(window, null, GetDoorWindowColor(cop, true), true);
            outlines.Add(outline);
            setCloseRange = true;
        }

        bool backDoorOutline = false;
        TacticsDoor door = battle.Battleground.GetBackDoorForUnit(cop.GridX, cop.GridY);
        if (door != null)
        {
            bool canBeOpened = door.CanBeOpened(cop.GridX, cop.GridY);
            Color color = canBeOpened ? InteractiveColor : NonInteractiveColor; 
            OutlineEffect doorOutline = OutlineEffectManager.SetOutline(door.gameObject, null, color, true);
            outlines.Add(doorOutline);
            // A back door that cannot be opened from the cop's cell is still outlined, in
            // NonInteractiveColor, but it does not count as an interaction.
            backDoorOutline = canBeOpened;
        }

        bool objectOutline = false;
        CellData cell = battle.grid.GetCellBy2DCoords(cop.GridX, cop.GridY);
        // These checks are separate ifs, but a cell has a single Content value, so at most one of
        // them matches.
        if (cell.Content == CellContent.LightSwitch)
        {
            OutlineEffect lightSwitch = OutlineEffectManager.SetOutline(battle.StartData.GetLightSwitchData(cell).ObjectInScene, null, InteractiveColor, true);
            outlines.Add(lightSwitch);
            objectOutline = true;
        }

        if (cell.Content == CellContent.CameraFeed)
        {
            OutlineEffect lightSwitch = OutlineEffectManager.SetOutline(battle.StartData.GetCameraFeedData(cell).ObjectInScene, null, InteractiveColor, true);
            outlines.Add(lightSwitch);
            objectOutline = true;
        }

        if (cell.Content == CellContent.Bomb)
        {
            TacticsBomb bomb = battle.Battleground.GetBomb(cell.PositionX, cell.PositionY);
            OutlineEffect bombOutline = OutlineEffectManager.SetOutline(bomb.gameObject, null, bomb.IsDefused ? NonInteractiveColor : InteractiveColor, true);
            outlines.Add(bombOutline);
            // A defused bomb is outlined in NonInteractiveColor and does not count as an
            // interaction.
            objectOutline |= !bomb.IsDefused;
        }

        if (cell.Content == CellContent.Switch)
        {
            SwitchData data = battle.StartData.GetSwitchData(cell);
            // A switch whose Id is in DisabledSwitches gets no outline at all. An enabled switch
            // is outlined and counts as an interaction only when CanSwitchBeUsed allows it.
            if (!battle.Battleground.DisabledSwitches.Contains(data.Id))
            {
                bool switchOutline = battle.Battleground.CanSwitchBeUsed(cell.PositionX, cell.PositionY);
                OutlineEffect switcOutline = OutlineEffectManager.SetOutline(data.SwitchObject, null, switchOutline ? InteractiveColor : NonInteractiveColor, true);
                outlines.Add(switcOutline);
                objectOutline |= switchOutline;
            }
        }

        bool pickUp = false;
        // The loop condition includes the cop's own injury, so an injured cop never reaches the
        // body and gets no ally-carry outlines.
        for (int i = 0; i < battle.Battleground.Cops.Count && cop.Injury == InjuryBodyParts.None; i++)
        {
            TacticsUnit unit = battle.Battleground.Cops[i];

            if (unit == cop || unit.IsDead || unit.IsInSafeZone || unit.IsBeingCarried)
            {
                continue;
            }

            // Only allies injured in the leg or torso are offered for carrying; uninjured or
            // otherwise injured allies are skipped.
            if (unit.Injury != InjuryBodyParts.Leg && unit.Injury != InjuryBodyParts.Torso)
            {
                continue;
            }

            if (!battle.Battleground.CanPickup(cop.GridX, cop.GridY, unit.GridX, unit.GridY))
            {
                continue;
            }

            // If the cop already carries something, that object is passed as the second argument
            // to SetOutline. Carried loot is chosen over a carried unit when both are set.
            GameObject outlineObject = cop.IsCarrying ? (cop.CarryingLoot != null ? cop.CarryingLoot.gameObject : cop.CarryingUnit.gameObject) : null;

            // Within this loop the cop is uninjured, so GetCopCarryColor returns
            // NonInteractiveColor only when the cop is already carrying.
            OutlineEffect carryOutline = OutlineEffectManager.SetOutline(unit.gameObject, outlineObject, GetCopCarryColor(cop), true);
            outlines.Add(carryOutline);
            pickUp = true;
        }

        for (int i = 0; i < battle.Battleground.Enemies.Count; i++)
        {
            TacticsUnit unit = battle.Battleground.Enemies[i];

            if (unit.IsDead || unit.IsInSafeZone || !unit.IsVisible || unit.IsBeingCarried)
            {
                continue;
            }

            // Enemies are outlined when the cop can shoot them at its CurrentShotRange; the colour
            // turns grey only when the cop has a hand injury.
            if (!battle.Battleground.CanShoot(cop, unit, cop.CurrentShotRange))
            {
                continue;
            }

            OutlineEffect carryOutline = OutlineEffectManager.SetOutline(unit.gameObject, null, GetShootEnemyColor(cop), true);
            outlines.Add(carryOutline);
            // A shootable enemy within pick-up reach also sets pickUp when the cop is uninjured,
            // without getting a second outline.
            pickUp |= battle.Battleground.CanPickup(cop.GridX, cop.GridY, unit.GridX, unit.GridY) && cop.Injury == InjuryBodyParts.None;
        }

        for (int i = 0; i < battle.Battleground.Objects.Count && cop.Injury == InjuryBodyParts.None; i++)
        {
            // Entries that are not TacticsLootBox become null through the as cast and are skipped,
            // together with damaged loot boxes.
            TacticsLootBox lootBox = battle.Battleground.Objects[i] as TacticsLootBox;
            if(lootBox == null || lootBox.IsDamaged)
            {
                continue;
            }

            if (!battle.Battleground.CanPickup(cop.GridX, cop.GridY, lootBox.GridX, lootBox.GridY))
            {
                continue;
            }

            OutlineEffect carryOutline = OutlineEffectManager.SetOutline(lootBox.gameObject, null, GetCopCarryColor(cop), true);
            outlines.Add(carryOutline);
            pickUp = true;
        }

        // The lock-pick and force-open markers appear only when a window or door was found and the
        // cop has the matching skill; a cop with both skills gets both markers.
        if (setCloseRange)
        {
            if (cop.Skills.Contains(TacticsSkills.LockPick))
            {
                marker = UnitOverlayInfoManager.AddPermanentMarker(cop, OverlayMarkers.LockPick, 0);
                addedMarkers.Add(OverlayMarkers.LockPick);
            }

            if (cop.Skills.Contains(TacticsSkills.ForceOpen))
            {
                marker = UnitOverlayInfoManager.AddPermanentMarker(cop, OverlayMarkers.ForceOpen, 0);
                addedMarkers.Add(OverlayMarkers.ForceOpen);
            }
        }

        if (backDoorOutline || objectOutline)
        {
            marker = UnitOverlayInfoManager.AddPermanentMarker(cop, OverlayMarkers.Interact, 0);
            addedMarkers.Add(OverlayMarkers.Interact);
        }

        if (pickUp)
        {
            marker = UnitOverlayInfoManager.AddPermanentMarker(cop, OverlayMarkers.Carry, 0);
            addedMarkers.Add(OverlayMarkers.Carry);
        }

        // Combines every interaction flag found above. For example, a cop next to an openable back
        // door but with nothing to carry still gets the highlight on itself.
        CanInteractCloseRange = backDoorOutline || setCloseRange || pickUp || objectOutline;

        if(CanInteractCloseRange)
        {
            // Outlines the cop together with whatever it carries, in InteractiveColor.
            closeRangeOutline = OutlineEffectManager.SetOutline(cop.gameObject, cop.CarryingGameObject, InteractiveColor, true);
        }
    }

    /// <summary>
    /// Set passes true for canBeOpened, so from Set the result depends on the carry, leg-injury and
    /// skill checks that follow.
    /// </summary>
    private Color GetDoorWindowColor(Cop cop, bool canBeOpened)
    {
        if (!canBeOpened)
        {
            return NonInteractiveColor;
        }

        if (cop.IsCarrying || cop.Injury == InjuryBodyParts.Leg)
        {
            return NonInteractiveColor;
        }

        if (cop.Skills.Contains(TacticsSkills.ForceOpen) || cop.Skills.Contains(TacticsSkills.LockPick))
        {
            return InteractiveColor;
        }

        return NonInteractiveColor;
    }

    /// <summary>
    /// Carrying anything, or a leg or hand injury, makes carrying impossible and turns the colour
    /// grey; for example, a cop with a torso injury still gets InteractiveColor.
    /// </summary>
    private Color GetCopCarryColor(Cop cop)
    {
        if (cop.IsCarrying || cop.Injury == InjuryBodyParts.Leg || cop.Injury == InjuryBodyParts.Hand)
        {
            return NonInteractiveColor;
        }

        return InteractiveColor;
    }

    private Color GetShootEnemyColor(Cop cop)
    {
        if (cop.Injury == InjuryBodyParts.Hand)
        {
            return NonInteractiveColor;
        }

        return InteractiveColor;
    }

    /// <summary>
    /// A second call in a row does nothing more, because the lists are empty, marker and
    /// closeRangeOutline are null, and the flag is already false.
    /// </summary>
    public void Clear()
    {
        foreach(OutlineEffect outline in outlines)
        {
            outline.ClearOutline();
        }

        outlines.Clear();

        if (marker != null)
        {
            foreach (OverlayMarkers addedMarker in addedMarkers)
            {
                marker.RemovePermanentMarker(addedMarker);
            }
            marker = null;
        }

        addedMarkers.Clear();

        if (closeRangeOutline != null)
        {
            closeRangeOutline.ClearOutline();
            closeRangeOutline = null;
        }

        CanInteractCloseRange = false;
    }
}
