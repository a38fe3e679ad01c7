/*
 * Owns every unit info panel and floating marker on screen. A static instance, set in Awake and
 * cleared in OnDestroy, lets the static helpers be called from anywhere; they do nothing when no
 * manager exists. Info panels are keyed by unit and markers by transform, and both are recycled
 * through pools that the panels and markers refill when their exit ends. Bloodloss and stun change
 * markers are single objects created on first use. Both position helpers map a world point to
 * coordinates relative to the center of ItemsRoot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class UnitOverlayInfoManager : MonoBehaviour
{
    [SerializeField]
    private UnitOverlayInfo ItemTemplate;
    [SerializeField]
    private RectTransform ItemsRoot;

    [SerializeField]
    private UnitMarker PermanentMarkerTemplate;

    [SerializeField]
    private StatChangeMarker BloodlossMarkerPrefab;
    [SerializeField]
    private StatChangeMarker StunMarkerPrefab;

    /// <summary>
    /// Supplies the camera for the position helpers, so Initialize must set it before any panel or
    /// marker is placed.
    /// </summary>
    private Battle battle;

    private Dictionary<TacticsUnit, UnitOverlayInfo> overlays = new Dictionary<TacticsUnit, UnitOverlayInfo>();
    private List<UnitOverlayInfo> overlayPool = new List<UnitOverlayInfo>();

    private StatChangeMarker bloodlossMarker;
    private StatChangeMarker stunMarker;

    private Dictionary<Transform, UnitMarker> permanentMarkers = new Dictionary<Transform, UnitMarker>();
    private List<UnitMarker> permanentMarkerPool = new List<UnitMarker>();

    private static UnitOverlayInfoManager instance;

    public void Initialize(Battle battle)
    {
        this.battle = battle;
    }

    public static void AddMarkerForInjury(TacticsUnit unit, InjuryBodyParts bodyPart)
    {
        // A torso injury queues both the hand and leg markers; other body parts add nothing.
        switch (bodyPart)
        {
            case InjuryBodyParts.Hand:
                AddMarker(unit, OverlayMarkers.HandInjury);
                break;
            case InjuryBodyParts.Leg:
                AddMarker(unit, OverlayMarkers.LegInjury);
                break;
            case InjuryBodyParts.Torso:
                AddMarker(unit, OverlayMarkers.HandInjury);
                AddMarker(unit, OverlayMarkers.LegInjury);
                break;
        }
    }

    public static void AddMarker(Transform unit, OverlayMarkers type, int ringFillNotches)
    {
        if (instance == null)
        {
            return;
        }

        // Temporary markers use the unit's shared marker object; if one is created here its offset
        // is 0, and later permanent markers with another offset do not change it.
        var marker = GetMarkerForUnit(unit, 0);
        marker.AddTempMarker(type, ringFillNotches);
    }
    public static void AddMarker(TacticsObject unit, OverlayMarkers type, int ringFillNotches = 0)
    {
        if (instance == null)
        {
            return;
        }
        AddMarker(unit.transform, type, ringFillNotches);
    }

    public static bool HasMarker(Cop selectedCop)
    {
        if (instance == null)
        {
            return false;
        }
        
        return instance.permanentMarkers.ContainsKey(selectedCop.transform);
    }

    public static UnitMarker AddPermanentMarker(Transform unit, OverlayMarkers type, float offset = 0)
    {
        if (instance == null)
        {
            return null;
        }

        var marker = GetMarkerForUnit(unit, offset);
        marker.AddPermanentMarker(type);
        return marker;
    }

    public static UnitMarker AddPermanentMarker(TacticsObject unit, OverlayMarkers type, float offset = 0)
    {
        if (instance == null)
        {
            return null;
        }

        return AddPermanentMarker(unit.transform, type, offset);
    }

    private static UnitMarker GetMarkerForUnit(Transform unit, float offset)
    {
        UnitMarker marker = null;
        instance.permanentMarkers.TryGetValue(unit, out marker);
        if (marker != null)
        {
            // remove the marker if the unit is currently exiting
            if (marker.IsHiding)
            {
                // The exiting marker keeps playing its exit; when it ends, ReusePermanentMarker
                // pools it but leaves this unit's new entry alone.
                instance.permanentMarkers.Remove(unit);
                marker = null;
            }
        }

        if  (marker == null)
        {
            // use an existing instance if able
            if (instance.permanentMarkerPool.Count > 0)
            {
                marker = instance.permanentMarkerPool.PopItem();
            }
            else
            {
                marker = GameObject.Instantiate(instance.PermanentMarkerTemplate, instance.ItemsRoot, false);
            }
            // Initialize reactivates and positions the marker before it is stored under the unit.
            marker.Initialize(unit, instance, offset);
            instance.permanentMarkers[unit] = marker;
        }

        return marker;
    }

    public static void AddBloodlossMarker(Vector3 unitPosition, int oldValue, int newValue, int fullValue, System.Action callback)
    {
        if (instance == null)
        {
            return;
        }

        // One bloodloss marker object serves every call; each call reinitializes that same object.
        if (instance.bloodlossMarker == null)
        {
            instance.bloodlossMarker = GameObject.Instantiate(instance.BloodlossMarkerPrefab, instance.ItemsRoot, false);
        }
        instance.bloodlossMarker.Initialize(oldValue, newValue, fullValue, instance, unitPosition, callback);
    }

    public static void AddStunMarker(Vector3 unitPosition, int oldValue, int newValue, int fullValue, System.Action callback)
    {
        if (instance == null)
        {
            return;
        }

        // Same single-object scheme for the stun marker.
        if (instance.stunMarker == null)
        {
            instance.stunMarker = GameObject.Instantiate(instance.StunMarkerPrefab, instance.ItemsRoot, false);
        }
        instance.stunMarker.Initialize(oldValue, newValue, fullValue, instance, unitPosition, callback);
    }

    public Vector2 GetOverlayPosition(Vector3 position)
    {
        // For a 1920x1080 camera and a 1000x500 root, screen point (1440, 540) becomes (0.25, 0)
        // after normalizing and centering, then (250, 0) in root units, and the overlay sits 70
        // lower at (250, -70).
        var screenPos = battle.CameraController.GameCamera.WorldToScreenPoint(position);
        screenPos.x = screenPos.x / battle.CameraController.GameCamera.pixelWidth - 0.5f;
        screenPos.y = screenPos.y / battle.CameraController.GameCamera.pixelHeight - 0.5f;
        screenPos.x *= ItemsRoot.rect.width;
        screenPos.y *= ItemsRoot.rect.height;
        screenPos.y -= 70f;
        return screenPos;
    }

    public Vector2 GetMarkerPosition(Vector3 position)
    {
        var screenPos = battle.CameraController.GameCamera.WorldToScreenPoint(position);
        screenPos.x = screenPos.x / battle.CameraController.GameCamera.pixelWidth - 0.5f;
        screenPos.y = screenPos.y / battle.CameraController.GameCamera.pixelHeight - 0.5f;
        screenPos.x *= ItemsRoot.rect.width;
        screenPos.y *= ItemsRoot.rect.height;
        // Markers use the same mapping but sit 100 units above the point instead of 70 below.
        screenPos.y += 100f;
        return screenPos;
    }

    public void ReuseOveraly(UnitOverlayInfo item)
    {
        // Called by a panel once its shrink has finished; dropping the entry lets Show build a new
        // panel for that unit later.
        overlays.Remove(item.Unit);
        overlayPool.Add(item);
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void ReusePermanentMarker(UnitMarker marker)
    {
        UnitMarker cur = null;
        permanentMarkers.TryGetValue(marker.Unit, out cur);
        // The entry is removed only while it still points to this marker, so a replacement made by
        // GetMarkerForUnit during the exit survives.
        if (cur != null && cur == marker)
        {
            permanentMarkers.Remove(marker.Unit);
        }
        permanentMarkerPool.Add(marker);
    }

    public void Hide()
    {

        // Hide only starts each panel's shrink, so the dictionary is not changed during this loop;
        // panels leave it later through ReuseOveraly.
        foreach (var overlay in overlays)
        {
            overlay.Value.Hide();
        }
    }

    public void HidePermanentMarkers()
    {
        foreach (var marker in permanentMarkers)
        {
            marker.Value.Hide();
        }
    }

    public void Show(TacticsObject highlightedObject)
    {
        var unit = highlightedObject as TacticsUnit;
        if (unit == null)
        {
            Hide();
            return;
        }

        // Highlighting a hidden enemy leaves the current panels as they are.
        if (unit is Enemy && !(unit as Enemy).IsVisible)
        {
            return;
        }

        // A unit that already has a panel keeps it; otherwise every other panel starts hiding and
        // a new one is made for this unit.
        if (!overlays.ContainsKey(unit))
        {
            Hide();
            AddOverlay(unit);
        }
    }

    public bool UnitCanHaveOverlayIcons(TacticsUnit unit)
    {
        // A dead or carried unit gets only the name strip.
        if (unit.IsDead || unit.IsBeingCarried)
        {
            return false;
        }
        // Otherwise icons show only when at least one of bloodloss, stun, safe zone, arrest or
        // injury applies.
        if (unit.BloodlossTurnsTillDeath == 0 &&
            unit.RemainingStunnedTurns == 0 &&
            !unit.IsInSafeZone &&
            (!(unit is Enemy) || !(unit as Enemy).IsArrested) &&
            unit.Injury == InjuryBodyParts.None)
        {
            return false;
        }
        return true;
    }

    private void AddOverlay(TacticsUnit unit)
    {
        UnitOverlayInfo item;
        if (overlayPool.Count > 0)
        {
            // Pooled panels are taken from the end of the list.
            item = overlayPool.PopItemAt(overlayPool.Count - 1);
        }
        else
        {
            item = GameObject.Instantiate(ItemTemplate, ItemsRoot, false);
        }
        item.Initialize(unit, this);
        overlays[unit] = item ;
    }
}
