/*
 * A board position holding a reference to one frame. It raises Changed whenever a frame is put on
 * it or cleared from it. As a drop target it takes dragged frames whose FrameId is not 0. If it is
 * already occupied, it swaps its current frame into the slot the dragged frame came from.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class InvestigationFrameSlot : MonoBehaviour, IDropHandler
{
    public bool IsSequenceSlot;
    public InvestigationFrame Frame { get; private set; }

    public event Action<InvestigationFrameSlot> Changed;

    public void PutFrameOnThisSlot(InvestigationFrame frame)
    {
        // An occupied slot only logs a warning; the new frame still replaces the reference. The
        // frame is then reparented here with zero offset, unit scale and the slot's rotation.
        if (Frame != null)
        {
            Debug.LogWarning("This slot is not empty!");
        }

        Frame = frame;
        frame.Slot = this;
        frame.transform.SetParent(transform);
        frame.transform.localPosition = Vector3.zero;
        frame.transform.localScale = Vector3.one;
        frame.transform.rotation = transform.rotation;

        if (Changed != null)
        {
            Changed(this);
        }
    }

    public InvestigationFrame ClearSlot()
    {
        if (Frame == null)
        {
            return null;
        }

        var prevFrame = Frame;
        // The frame becomes a child of the root, but its Slot property keeps pointing here, which
        // lets an unaccepted drag return it.
        Frame.transform.SetParent(transform.root);
        Frame = null;

        if (Changed != null)
        {
            Changed(this);
        }

        return prevFrame;
    }

    public void SendFrameToOtherList()
    {
        if (Frame == null)
        {
            return;
        }

        InvestigationScreen.Instance.SendFrameToOtherList(this);
    }

    void IDropHandler.OnDrop(PointerEventData eventData)
    {
        // A held frame that is no longer parented here has moved elsewhere, so the stale reference
        // is dropped.
        if (Frame != null && Frame.transform.parent != transform)
        {
            Frame = null;
        }

        var frame = eventData.pointerDrag.GetComponent<InvestigationFrame>();
        if (frame == null || frame.FrameId == 0)
        {
            return;
        }

        if (Frame != null)
        {
            var prevFrame = Frame;
            ClearSlot();
            // Swap: the current occupant goes to the dragged frame's origin slot, then the dragged
            // frame is placed here; Changed fires for each step.
            frame.Slot.PutFrameOnThisSlot(prevFrame);
            PutFrameOnThisSlot(frame);
        }
        else
        {
            PutFrameOnThisSlot(frame);
        }
    }
}
