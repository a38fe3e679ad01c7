/*
 * Holds one suspect's frames on the board. Initialize returns any frames in the slots to a pool,
 * then fills slots in order with the suspect's found frames that are not in the sequence. The
 * ShowNewFrames coroutine places each new frame in the first empty slot with an enter animation,
 * then marks the suspect's frames old. Frames are reused from framesPool before new ones are
 * instantiated. MoveBack stores a callback and triggers an animation, and OnAnimationEnded runs
 * that callback once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class InvestigationFramesPanel : MonoBehaviour
{
    [SerializeField]
    private Animator Animator;
    [SerializeField]
    private InvestigationFrameSlot[] FramesSlots;
    [SerializeField]
    private InvestigationFrame FrameTemplate;
    [SerializeField]
    private CanvasGroup CloseButton;
    [SerializeField]
    private TextMeshProUGUI SuspectTitle;
    [SerializeField]
    private GameObject Content;
    [SerializeField]
    private CanvasGroup CanvasGroup;
    private Investigation investigation;
    private Action hideCallback;
    private List<InvestigationFrame> frames = new List<InvestigationFrame>();
    private List<InvestigationFrame> framesPool = new List<InvestigationFrame>();

    public SuspectInvestigation Suspect { get; private set; }
    public bool DoingFrameAnimations { get; private set; }

    public bool BlocksRaycasts
    {
        get
        {
            return CanvasGroup.blocksRaycasts;
        }
        set
        {
            CanvasGroup.blocksRaycasts = value;
        }
    }

    /// <summary>
    /// Moves the frame from the given slot into the first empty slot here and plays a sound; it
    /// does nothing if every slot is full.
    /// </summary>
    public void PutFrameFromSlot(InvestigationFrameSlot slot)
    {
        for (int i = 0; i < FramesSlots.Length; i++)
        {
            var closestSlot = FramesSlots[i];
            if (closestSlot.Frame == null)
            {
                var frameInSlot = slot.ClearSlot();
                closestSlot.PutFrameOnThisSlot(frameInSlot);
                SoundEffectManager.PlaySound("UICardPut", true, true);
                break;
            }
        }
    }

    public void Initialize(Investigation investigation, SuspectInvestigation suspect)
    {
        this.investigation = investigation;
        Suspect = suspect;
        SuspectTitle.text = suspect.Title;

        ClearSlots();

        // slotIndex advances only for placed frames, so skipped frames leave no gaps: found [4, 7,
        // 9] with 7 in the sequence puts 4 in slot 0 and 9 in slot 1.
        int slotIndex = 0;
        for (int j = 0; j < suspect.FoundFrames.Count; j++)
        {
            var frameId = suspect.FoundFrames[j];
            if (suspect.IsFrameInSequence(frameId))
            {
                continue;
            }

            var frame = CreateFrame(frameId);
            FramesSlots[slotIndex].PutFrameOnThisSlot(frame);
            slotIndex++;
            frames.Add(frame);
        }
    }

    public void ShowContent()
    {
        Content.SetActive(true);
    }

    public void HideContent()
    {
        Content.SetActive(false);
    }

    public void HideFrames()
    {
        foreach (var frame in frames)
        {
            frame.gameObject.SetActive(false);
        }
    }

    public void ShowFrames()
    {
        foreach (var frame in frames)
        {
            frame.gameObject.SetActive(true);
        }
    }

    public void MoveBack(Action callback)
    {
        hideCallback = callback;
        BlocksRaycasts = false;
        Animator.SetTrigger("MoveToBack");
    }

    public IEnumerator ShowNewFrames()
    {
        // Input is blocked while frames arrive: 0.1 s between frames, then 0.5 s after the last if
        // there were any. For example, 3 new frames take about 0.8 s.
        BlocksRaycasts = false;
        DoingFrameAnimations = true;
        for (int i = 0; i < Suspect.NewFrames.Count; i++)
        {
            var slot = GetEmptySlot();
            var frame = CreateFrame(Suspect.NewFrames[i]);
            slot.PutFrameOnThisSlot(frame);
            frame.Enter();
            yield return new WaitForSeconds(0.1f);
        }
        if (Suspect.NewFrames.Count > 0)
        {
            yield return new WaitForSeconds(0.5f);
        }
        // New frames are marked old only after all of them have been placed.
        Suspect.MakeAllFramesOld();
        DoingFrameAnimations = false;
        BlocksRaycasts = true;
    }

    private InvestigationFrameSlot GetEmptySlot()
    {
        for (int i = 0; i < FramesSlots.Length; i++)
        {
            if (FramesSlots[i].Frame == null)
            {
                return FramesSlots[i];
            }
        }
        return null;
    }

    public void OnGoToBackground()
    {
        transform.SetAsFirstSibling();
        HideContent();
    }

    public void OnAnimationEnded()
    {
        // The callback is cleared before it runs, so it fires once even if the animation ends
        // again.
        var callback = hideCallback;
        hideCallback = null;
        if (callback != null)
        {
            callback();
        }
    }

    private void ClearSlots()
    {
        foreach (var slot in FramesSlots)
        {
            // Cleared frames are deactivated and pooled for CreateFrame to reuse; the frames list
            // is emptied too.
            var frame = slot.ClearSlot();
            if (frame != null)
            {
                frame.gameObject.SetActive(false);
                framesPool.Add(frame);
            }
        }
        frames.Clear();
    }

    private InvestigationFrame CreateFrame(int frameId)
    {
        InvestigationFrame frame;
        // A pooled frame is reactivated, and every frame, pooled or new, is re-initialized for the
        // current suspect.
        if (framesPool.Count > 0)
        {
            frame = framesPool.PopItem();
            frame.gameObject.SetActive(true);
        }
        else
        {
            frame = Instantiate(FrameTemplate);
        }
        frame.InitializeFrame(Suspect, frameId, CloseButton);

        return frame;
    }

    private void CreateEndFrame(Transform list)
    {
        // Builds the investigation's last frame under the given transform at unit scale.
        var frame = Instantiate(FrameTemplate).GetComponent<InvestigationFrame>();
        frame.InitializeLastFrame(investigation, CloseButton);
        frame.transform.SetParent(list);
        frame.transform.localScale = new Vector3(1f, 1f, 1f);
    }
}
