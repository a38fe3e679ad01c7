/*
 * Shows one call as a card in the call list. Initialize fills in the title, location name,
 * optional timer and, for friend-type calls, a call image. Update refreshes the colours and
 * remaining time at most every 0.2 seconds. When officers have been sent or the call is flagged
 * for removal, the card plays its Exit animation and destroys itself after one second. ShowHide
 * reuses the same Exit flag and disables the button, and CallList reads the button to count active
 * cards. Selection is forwarded to the linked pin, and clicks open the call's dispatch window.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CallListItem : MapListItem {

    [SerializeField]
    private TextMeshProUGUI TitleText;
    [SerializeField]
    private TextMeshProUGUI TimeText;
    [SerializeField]
    private TextMeshProUGUI DescriptionText;
    [SerializeField]
    private Image BackgroundImage;
    [SerializeField]
    private Image CallImage;
    [SerializeField]
    private Button Button;
    
    private static int ExitParameter = Animator.StringToHash("Exit");
    private Assignment call;
    private TimedAssignment timedCall;
    private MapPin pin;
    private bool removing;
    private bool hiden;
    /// <summary>
    /// Starts at 1 so the UpdateInfo call inside Initialize passes the 0.2 second throttle and
    /// fills the timer at once.
    /// </summary>
    private float timeSinceUpdate = 1f;

    public void Initialize(Assignment call)
    {
        this.call = call;
        timedCall = call as TimedAssignment;
        if(TimeText != null)
        {
            // TimeText is optional, and when present it is shown only for timed calls.
            TimeText.gameObject.SetActive(timedCall != null);
        }
        TitleText.text = call.Title;
        DescriptionText.text = call.Location.Name;
        if(call is FriendAssignment)
        {
            CallImage.sprite = FriendDatabase.GetCallImage((call as FriendAssignment).Service);
        }
        if(call is CureAlcoholismAssignment)
        {
            CallImage.sprite = FriendDatabase.GetCallImage(FriendServices.Alcoholism);
        }

        UpdateInfo();
    }

    public void SetPin(MapPin pin)
    {
        this.pin = pin;
    }

    private void Update()
    {
        // The card does nothing until Initialize sets call, or while the game is not initialized.
        if (call == null || !GameManager.GameInitialized)
        {
            return;
        }
        UpdateInfo();
        RemoveIfNeeded();
    }


    private void RemoveIfNeeded()
    {
        // Ensures the exit animation and delayed Destroy are scheduled only once.
        if(removing)
        {
            return;
        }
        if(call.OfficersSent || call.ShouldRemoveCall)
        {
            removing = true;
            Animator.SetBool(ExitParameter, true);
            Destroy(gameObject, 1.0f);
        }
    }

    public void ShowHide()
    {
        // A toggle rather than a setter, so callers must pair each hide with a show; the Exit
        // animation doubles as the hidden state.
        hiden = !hiden;
        Button.interactable = !hiden;
        Animator.SetBool(ExitParameter, hiden);
    }

    private void UpdateInfo()
    {
        timeSinceUpdate += Time.deltaTime;
        if (timeSinceUpdate < 0.2f)
        {
            return;
        }

        // Crime colours come from the call only after day 1; on day 1 the card keeps its
        // template's colours.
        if (call is Crime && GameManager.State.Day > 1)
        {
            BackgroundImage.color = call.Color;
            TitleText.color = call.TextColor;
            TimeText.color = call.TextColor;
            DescriptionText.color = call.TextColor;
        }
        if(call is TimedAssignment && TimeText != null)
        {
            TimeText.text = (call as TimedAssignment).RemainingTimeText;
        }
        timeSinceUpdate = 0;
    }

    protected override void OnSelect()
    {
        // Mirrors selection onto the pin's Button with null event data.
        pin.GetComponent<Button>().OnSelect(null);
    }

    protected override void OnDeselect()
    {
        pin.GetComponent<Button>().OnDeselect(null);
    }

    protected override void OnClick()
    {
        // Clicks are ignored while the card is leaving or once the call has finished.
        if(removing)
        {
            return;
        }
        if(call.IsCallFinished)
        {
            return;
        }
        Map.ShowDispatchWindow(call);
    }

    protected override void Awake()
    {
        base.Awake();
    }
}
