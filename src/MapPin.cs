/*
 * Shows one Assignment as a clickable pin on the 2D map canvas. Initialize must run first: it
 * stores the call, sets the sprite and position, and triggers the map sound for crimes or
 * investigations. Each frame, Update refreshes the timer text and critical animation, fades
 * animation speed and saturation while paused, and plays the exit animation once the call is done
 * with. During the tutorial the pin ignores clicks and hover, and LateUpdate eases it between its
 * map spot and a fixed centre.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapPin : NoFocusButton, IPointerEnterHandler, IPointerExitHandler
{
	private static int SaturationId = -1;

	private static int EndingParameter = Animator.StringToHash("Ending");

	private static int ExitParameter = Animator.StringToHash("Exit");

	private static int SpeedParameter = Animator.StringToHash("Speed");

	private readonly Vector2 centerPosition = new Vector3(-100f, 50f);

	[SerializeField]
	private Animator Animator;

	[SerializeField]
	private Image Image;

	[SerializeField]
	private RectTransform RectTransform;

	[SerializeField]
	private Sprite[] Sprites;

	[SerializeField]
	private TextMeshProUGUI TimeText;

	[SerializeField]
	private Image Glow;

	private TimedAssignment timedCall;

	private bool tutorial;

	private float tutorialFactor;

	private bool endingTutorial;

	/// <summary>
	/// Starts at 1 so the first UpdateInfo call passes the 0.2 second throttle at once.
	/// </summary>
	private float timeSinceUpdate = 1f;

	private Material material;

	/// <summary>
	/// Pause fade level from 0 (paused) to 1 (running); it drives both the animator speed and the
	/// material saturation.
	/// </summary>
	private float speed = 1f;

	public Vector3 PositionOn3DMap
	{
		get;
		private set;
	}

	public bool BeingRemoved
	{
		get;
		private set;
	}

	public bool HasTiming
	{
		get
		{
			// True for timed calls that have a timer label, and for DayZeroAssignment calls even
			// without one.
			return (timedCall != null && TimeText != null) || Call is DayZeroAssignment;
		}
	}

	public CallListItem CallListItem
	{
		get;
		private set;
	}

	public Assignment Call
	{
		get;
		private set;
	}

	public int OffsetIndex
	{
		get;
		private set;
	}

	public void Initialize(Assignment call, int offsetIndex)
	{
		Call = call;
		timedCall = (call as TimedAssignment);
		OffsetIndex = offsetIndex;
		if (timedCall != null)
		{
			UpdateSprite();
		}
		UpdateFriendSprite();
		PositionOn3DMap = MapRoutePlanner.GetPositionOn3DMap(call.Location.Position);
		UpdatePosition();
		base.transform.localRotation = Quaternion.identity;
		UpdateInfo();
		if (call is Crime)
		{
			MapSoundManager.OnCrimeInProgress(call);
			if (GameManager.State.Day == 1)
			{
				Crime crime = call as Crime;
				// On day 1 the glow shows only for the crime flagged as the first call.
				Glow.gameObject.SetActive(crime.FirstCall);
			}
		}
		else if (call is InvestigationAssignment)
		{
			MapSoundManager.OnInvestigation(call as InvestigationAssignment);
		}
	}

	public void SetCallListItem(CallListItem callListItem)
	{
		CallListItem = callListItem;
	}

	public void UpdatePosition()
	{
		RectTransform.anchoredPosition = MapRoutePlanner.GetPositionOn2DPinCanvas(Call.Location.Position, OffsetIndex);
	}

	public void Select()
	{
		Selectable component = GetComponent<Button>();
		component.OnSelect(null);
	}

	protected override void OnClick()
	{
		if (tutorial)
		{
			return;
		}
		if (BeingRemoved)
		{
			return;
		}
		if (Call.IsCallFinished)
		{
			return;
		}
		Map.ShowDispatchWindow(Call, false);
	}

	public void StartTutorial()
	{
		RectTransform.anchoredPosition = centerPosition;
		tutorial = true;
		tutorialFactor = 1f;
	}

	public void EndTutorial()
	{
		// LateUpdate reads this flag and runs tutorialFactor down from 1 to 0 over about one
		// second, then clears tutorial.
		endingTutorial = true;
	}

	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
	{
		if (!tutorial)
		{
			// Hovering the pin highlights its list entry, so SetCallListItem must have been called
			// before pointer events arrive.
			this.CallListItem.GetComponent<Button>().OnSelect(null);
		}
	}

	void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
	{
		if (!tutorial)
		{
			this.CallListItem.GetComponent<Button>().OnDeselect(null);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Each pin gets its own material copy, so changing saturation on one pin leaves the others
		// alone; OnDestroy frees the copy.
		material = new Material(Image.material);
		Image.material = material;
		if (SaturationId == -1)
		{
			SaturationId = Shader.PropertyToID("_Saturation");
		}
	}

	private void Update()
	{
		if (!tutorial && GameManager.GameInitialized)
		{
			UpdateInfo();
			RemoveIfNeeded();
			UpdatePause();
		}
	}

	private void LateUpdate()
	{
		if (!tutorial)
		{
			return;
		}
		if (endingTutorial)
		{
			tutorialFactor = Mathf.Clamp01(tutorialFactor - Time.deltaTime);
			if (tutorialFactor == 0f)
			{
				tutorial = false;
			}
		}
		Vector2 b = MapRoutePlanner.GetPositionOn2DPinCanvas(Call.Location.Position, OffsetIndex);
		// Example: at tutorialFactor 0.5 SmoothStep gives 0.5, so the pin sits halfway between its
		// map spot and the centre at scale 1.5; at 1 it is at the centre at double size.
		RectTransform.anchoredPosition = Vector2.Lerp(b, centerPosition, Mathf.SmoothStep(0f, 1f, tutorialFactor));
		float a = Mathf.SmoothStep(0f, 1f, tutorialFactor);
		base.transform.localScale = Vector3.one * (1f + a);
	}

	private void UpdateInfo()
	{
		timeSinceUpdate += Time.deltaTime;
		// Runs at most every 0.2 seconds of frame time rather than every frame.
		if (!(timeSinceUpdate < 0.2f))
		{
			timeSinceUpdate = 0f;
			if (timedCall != null && TimeText != null)
			{
				TimeText.text = timedCall.RemainingTimeText;
				if (GameManager.State.Day > 1)
				{
					TimeText.color = Call.TextColor;
					UpdateSprite();
				}
			}
			if (timedCall == null && TimeText != null)
			{
				TimeText.gameObject.SetActive(false);
			}
			Animator.SetBool(EndingParameter, Call.IsCritical);
		}
	}

	private void UpdateSprite()
	{
		if (timedCall is Crime)
		{
			// Sprites is indexed by the crime's sprite index, so the array must be long enough for
			// every index that call returns.
			int crimeSpriteIndex = timedCall.GetCrimeSpriteIndex();
			if (Image != null && Sprites[crimeSpriteIndex] != Image.sprite)
			{
				Image.sprite = Sprites[crimeSpriteIndex];
			}
		}
	}

	private void UpdatePause()
	{
		if (!BeingRemoved)
		{
			float num = speed;
			// Moves speed toward 0 while paused and toward 1 otherwise, at one unit per second, so
			// a full fade takes one second.
			speed = ((!GameManager.IsPaused) ? Mathf.Clamp01(speed + Time.deltaTime) : Mathf.Clamp01(speed - Time.deltaTime));
			if (speed != num)
			{
				Animator.SetFloat(SpeedParameter, speed);
				material.SetFloat(SaturationId, speed);
			}
		}
	}

	private void UpdateFriendSprite()
	{
		if (Call is FriendAssignment)
		{
			// Uses Sprites slots 0 to 2 by service: Alcoholism 0, Energy 1, any other service 2.
			switch ((Call as FriendAssignment).Service)
			{
			case FriendServices.Alcoholism:
				Image.sprite = Sprites[0];
				break;
			case FriendServices.Energy:
				Image.sprite = Sprites[1];
				break;
			default:
				Image.sprite = Sprites[2];
				break;
			}
		}
		else if (Call is CureAlcoholismAssignment)
		{
			Image.sprite = Sprites[0];
		}
	}

	private void RemoveIfNeeded()
	{
		if (!BeingRemoved && (Call.OfficersSent || Call.ShouldRemoveCall))
		{
			// Set first so clicks, pause fading and this check stop acting on a pin that is
			// leaving.
			BeingRemoved = true;
			GetComponent<Animator>().SetBool(ExitParameter, value: true);
			// The one-second delay lets the Exit animation play before the object goes.
			UnityEngine.Object.Destroy(base.gameObject, 1f);
		}
	}

	private void OnDestroy()
	{
		UnityEngine.Object.Destroy(material);
	}
}
