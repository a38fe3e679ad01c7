/*
 * Shows one floating icon above a unit and cycles through the markers queued for it. Temporary
 * markers, each with a ring notch count, are shown in order and dropped after their turn;
 * permanent markers rotate only while no temporary marker waits. Each icon stays at least
 * MarkerMinDuration seconds, and a change goes through the Switch animation: OnSwitchIconAnimation
 * swaps the sprite and OnSwitchIconAnimationEnded lets the queue move again. With nothing left,
 * Hide plays the exit animation and ExitAnimationEnded empties the lists and hands the marker back
 * to the manager's pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnitMarker : MonoBehaviour
{
    [SerializeField]
    public RectTransform RectTransform;
    [SerializeField]
    private Image Image;
    [SerializeField]
    private Animator Animator;

    [SerializeField]
    private Image Ring;
    [SerializeField]
    private Sprite[] Rings;

    public bool IsEmpty { get { return permaMarkers.Count == 0 && tempMarkers.Count == 0; } }
    public bool IsHiding { get; private set; }
    public Transform Unit { get; private set; }

    private UnitOverlayInfoManager manager;
    private List<OverlayMarkers> permaMarkers = new List<OverlayMarkers>();
    /// <summary>
    /// Queue of temporary markers with their ring notch counts; index 0 is the one showing or next
    /// to show.
    /// </summary>
    private List<KeyValuePair<OverlayMarkers, int>> tempMarkers = new List<KeyValuePair<OverlayMarkers, int>>();
    private float offset;

    private const float MarkerMinDuration = 1.5f;
    private float currentIconTimer;
    private OverlayMarkers currentMarker;
    /// <summary>
    /// Position in permaMarkers of the marker last shown in the rotation.
    /// </summary>
    private int permanentMarkerIndex;
    private bool switching;
    private static int SwitchHash = Animator.StringToHash("Switch");
    private static int RingFilledHash = Animator.StringToHash("RingFilled");
    private static int ExitHash = Animator.StringToHash("Exit");
    /// <summary>
    /// Ring state and sprite kept between SwitchTo and OnSwitchIconAnimation, which applies them
    /// partway through the animation.
    /// </summary>
    private bool ringFilled;
    private Sprite iconToSwitchTo;

    public void Initialize(Transform unit, UnitOverlayInfoManager manager, float offset)
    {
        gameObject.SetActive(true);
        Unit = unit;
        this.manager = manager;
        this.offset = offset;
        UpdatePosition();
    }

    public void AddPermanentMarker(OverlayMarkers marker)
    {
        // On an empty marker the first icon shows at once without the switch animation; later
        // markers only join the list.
        if (IsEmpty)
        {
            gameObject.SetActive(true);
            Image.sprite = TacticsDatabase.Instance.Markers[(int)marker];
            currentIconTimer = MarkerMinDuration;
            currentMarker = marker;
            permanentMarkerIndex = 0;
        }
        permaMarkers.Add(marker);
    }

    public void AddTempMarker(OverlayMarkers marker, int ringFillNotches)
    {
        if (IsEmpty)
        {
            Image.sprite = TacticsDatabase.Instance.Markers[(int)marker];
            gameObject.SetActive(true);
            currentIconTimer = MarkerMinDuration;
            currentMarker = marker;
            SetRing(ringFillNotches);
            Animator.SetBool(RingFilledHash, ringFilled);
        }
        tempMarkers.Add(new KeyValuePair<OverlayMarkers, int>(marker, ringFillNotches));
    }

    public void RemovePermanentMarker(OverlayMarkers marker)
    {
        permaMarkers.Remove(marker);
        // If the removed marker was on screen, the next one is switched in, preferring the head of
        // the temporary queue.
        if (currentMarker == marker && !IsEmpty)
        {
            if (tempMarkers.Count > 0)
            {
                SwitchTo(tempMarkers[0].Key, tempMarkers[0].Value);
            }
            else if (permaMarkers.Count > 0)
            {
                SwitchTo(permaMarkers[0], 0);
            }
        }

        if (IsEmpty)
        {
            Hide();
        }
    }

    private void LateUpdate()
    {
        // A destroyed unit compares equal to null under Unity's object equality, so the marker
        // exits instead of following a missing transform.
        if (Unit == null)
        {
            Hide();
            return;
        }

        UpdatePosition();
        UpdatIconQueue();
    }

    private void UpdatIconQueue()
    {
        // The timer is frozen during a switch or exit, so an icon's full duration counts from the
        // end of its switch.
        if (switching || IsHiding)
        {
            return;
        }

        currentIconTimer -= Time.deltaTime;

        if (currentIconTimer <= 0)
        {
            if (tempMarkers.Count > 0)
            {
                // The head temporary marker is dropped only once it has actually been shown; one
                // still waiting behind a permanent icon is kept.
                if (currentMarker == tempMarkers[0].Key)
                {
                    tempMarkers.RemoveAt(0);
                }
            }

            if (tempMarkers.Count > 0)
            {
                SwitchTo(tempMarkers[0].Key, tempMarkers[0].Value);
            }
            else if (permaMarkers.Count > 0)
            {
                // The rotation wraps, so three permanent markers go 0, 1, 2, 0. With one permanent
                // marker no switch plays and the timer stays expired, so the check repeats every
                // frame.
                permanentMarkerIndex++;
                if (permanentMarkerIndex >= permaMarkers.Count)
                {
                    permanentMarkerIndex = 0;
                }

                if (permaMarkers[permanentMarkerIndex] != currentMarker)
                {
                    SwitchTo(permaMarkers[permanentMarkerIndex], 0);
                }
            }
            else
            {
                Hide();
            }
        }
    }

    private void SwitchTo(OverlayMarkers marker, int ringFillNotches)
    {
        switching = true;
        SetRing(ringFillNotches);
        currentIconTimer = MarkerMinDuration;
        currentMarker = marker;
        iconToSwitchTo = TacticsDatabase.Instance.Markers[(int)marker];
        Animator.SetTrigger(SwitchHash);
        // RingFilled is cleared during the switch and set to the new value when
        // OnSwitchIconAnimation swaps the sprite.
        Animator.SetBool(RingFilledHash, false);
    }

    private void SetRing(int ringFillNotches)
    {
        // A count of 1 or more picks Rings[count - 1]; zero or less turns the ring off through the
        // flag and leaves the old sprite.
        ringFilled = ringFillNotches > 0;
        if (ringFilled)
        {
            Ring.sprite = Rings[ringFillNotches - 1];
        }
    }

    public void Hide()
    {
        if (IsHiding)
        {
            return;
        }

        IsHiding = true;
        Animator.SetTrigger(ExitHash);
    }

    private void UpdatePosition()
    {
        // Sits 30 units plus this unit's offset above the point the manager computes.
        RectTransform.anchoredPosition = manager.GetMarkerPosition(Unit.position) + new Vector2(0, 30f + offset);
    }

    public void OnSwitchIconAnimation()
    {
        Image.sprite = iconToSwitchTo;
        Animator.SetBool(RingFilledHash, ringFilled);
    }

    public void OnSwitchIconAnimationEnded()
    {
        switching = false;
    }

    public void ExitAnimationEnded()
    {
        // Resets every flag and list so a pooled marker starts empty when it is reused.
        IsHiding = false;
        switching = false;
        tempMarkers.Clear();
        permaMarkers.Clear();
        gameObject.SetActive(false);
        manager.ReusePermanentMarker(this);
    }
}
