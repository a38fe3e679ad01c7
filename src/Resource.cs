/*
 * Tracks a dispatched unit's trip to and from an assignment. SendToCall attaches it, UpdateTheCall
 * copies the assignment's travel progress as a fraction of its duration, and GoBack, Stay and
 * GoBackInstantly switch between returning, remaining on scene and being home. A return ends when
 * an update sees that fraction reach zero while going back.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public abstract class Resource
{
    protected Resource()
    {
    }

    public virtual ResourceTypes Type => ResourceTypes.Officer;

    [XmlIgnore]
    public virtual float TravelTimer { get; private set; }

    [XmlIgnore]
    public bool IsGoingBack { get; private set; }

    [XmlIgnore]
    public bool IsStayingOnCall { get; private set; }

    [XmlIgnore]
    public Assignment Call { get; private set; }

    [XmlIgnore]
    public bool IsOnAMission => Call != null || TravelTimer > 0f || IsStayingOnCall;

    [XmlIgnore]
    public virtual bool ShouldBeRemoved { get; set; }

    public virtual void SendToCall(Assignment call, bool canDieOnTheRoad)
    {
        Call = call;
        TravelTimer = 0f;
        IsGoingBack = false;
    }

    public void GoBackInstantly()
    {
        Call = null;
        IsGoingBack = false;
        IsStayingOnCall = false;
        TravelTimer = 0f;
    }

    public void GoBack()
    {
        // A unit staying on the call ignores GoBack; only GoBackInstantly clears the stay.
        if (IsStayingOnCall)
            return;

        IsGoingBack = true;
        TravelTimer = 1f;
    }

    public void Stay()
    {
        IsGoingBack = false;
        IsStayingOnCall = true;
        Call = null;
        TravelTimer = 1f;
    }

    public virtual void UpdateTheCall(Assignment call)
    {
        if (IsStayingOnCall)
            return;

        Call = call;
        // For example, a TravelTimer of 3 with a TravelDuration of 12 gives 0.25.
        TravelTimer = Call.TravelTimer / Call.TravelDuration;

        if (IsGoingBack && TravelTimer == 0f)
        {
            Call = null;
            IsGoingBack = false;
            MapSoundManager.OnCopsArrived();
        }
    }
}
