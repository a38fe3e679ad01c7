/*
 * Shows an investigation's main picture and zooms it in and out through Animator triggers. ZoomIn
 * and ZoomOut fire the triggers and play sounds, while ZoomInFinished and ZoomOutFinished record
 * that each animation has ended, and those flags gate the next zoom. Update fades the close button
 * opposite to the zoom direction over zoomTime and starts a zoom-out on any button press once
 * fully zoomed in. The focus group is registered on ZoomIn and released in ZoomOutFinished.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InvestigationMainImage : PriorityFocusGroup
{
	public override UIElementPriority Priority => UIElementPriority.Top;
	public bool IsZooming { get; set; }

	[SerializeField] private Button Button;
	[SerializeField] private Animator Animator;
	[SerializeField] private AudioSource AudioSource;
	[SerializeField] private AudioClip ZoomInSound;
	[SerializeField] private AudioClip ZoomOutSound;
	[SerializeField] private Image Image;
	[SerializeField] private TextMeshProUGUI Title;
	[SerializeField] private TextMeshProUGUI Description;
	[SerializeField, Space(20)] private GameObject GangInfoRoot;
	[SerializeField] private Image GangLogo;

	private CanvasGroup closeButton;
	private PointerEventData pointerData;
	private bool fullyZoomedIn;

	private const float zoomTime = 0.25f;
	private float time;
	private bool fullyZoomedOut = true;
	private static int ZoomInHash = Animator.StringToHash("ZoomIn");
	private static int ZoomOutHash = Animator.StringToHash("ZoomOut");
	private static int HaveNoGang = Animator.StringToHash("HaveNoGang");

	public void Initialize(Investigation investigation, CanvasGroup closeButton)
	{
		this.closeButton = closeButton;
		Image.sprite = investigation.Image;
		Title.text = investigation.Title;
		Description.text = investigation.Description;
		// The gang block is hidden and the Animator's HaveNoGang flag is set when the
		// investigation has no gang.
		GangInfoRoot.SetActive(investigation.Gang != null);
		if(investigation.Gang != null)
			GangLogo.sprite = investigation.Gang.Logo;
		Animator.SetBool(HaveNoGang, investigation.Gang == null);
	}

	/// <summary>
	/// Sends a synthetic pointer-enter to the Button so its hover visuals show without a mouse; the
	/// event data is created once and reused by Dehighlight.
	/// </summary>
	public void Highlight()
	{
		if (pointerData == null)
			pointerData = new PointerEventData(EventSystem.current);
		Button.OnPointerEnter(pointerData);
	}

	public void Dehighlight()
	{
		if (pointerData == null)
			pointerData = new PointerEventData(EventSystem.current);
		Button.OnPointerExit(pointerData);
	}

	public void ZoomIn()
	{
		// A new zoom-in is accepted only after ZoomOutFinished, so repeated calls during an
		// animation are ignored.
		if (!fullyZoomedOut)
			return;

		IsZooming = true;
		fullyZoomedIn = false;
		fullyZoomedOut = false;
		time = 0;
		Animator.SetTrigger(ZoomInHash);
		WindowManager.OnFocusGroupOpened(this);
		SoundUtility.Play(ZoomInSound, AudioSource);
	}

	public void ZoomOut()
	{
		if (!fullyZoomedIn)
			return;

		// Turning IsZooming off makes Update fade the close button back in, starting from the time
		// reset below.
		IsZooming = false;
		fullyZoomedIn = false;
		fullyZoomedOut = false;
		time = 0;
		Animator.SetTrigger(ZoomOutHash);
		SoundUtility.Play(ZoomOutSound, AudioSource);
	}

	public void ZoomInFinished()
	{
		fullyZoomedIn = true;
	}

	public void ZoomOutFinished()
	{
		fullyZoomedOut = true;
		WindowManager.OnFocusGroupClosed(this);
	}

	/// <summary>
	/// Re-enabling clears the zoomed-out lock, so an object disabled mid-zoom can zoom in again.
	/// </summary>
	private void OnEnable()
	{
		fullyZoomedOut = true;
	}

	private void Update()
	{
		if (fullyZoomedIn && InputManager.AnyButtonDown)
		{
			ZoomOut();
		}

		time += Time.deltaTime;
		// Time restarts at 0 on each zoom; at 0.125 s the ratio is 0.5 and the close button is at
		// half alpha in either direction.
		var ratio = Mathf.Clamp01(time / zoomTime);
		if (IsZooming)
			closeButton.alpha = Mathf.Clamp01(1 - ratio);
		else
			closeButton.alpha = Mathf.Clamp01(ratio);
	}

	private void Reset()
	{
		Animator = GetComponent<Animator>();
		AudioSource = GetComponent<AudioSource>();
	}
}
