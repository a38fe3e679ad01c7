/*
 * Zooms a framed UI element out of its animated parent to the centre of the root canvas and back.
 * ZoomIn records the element's world position, rotation, parent and grandparent scale, disables
 * the parent's Animator and reparents the element to the root. Update then interpolates position
 * and rotation toward the origin over zoomTime while fading the close button out. After a button
 * press it runs the same interpolation in reverse and reattaches the element to the stored parent.
 * Each animated frame sets needsLateUpdate so that LateUpdate can correct the scale, and the
 * element stays registered with WindowManager as a focus group while zoomed.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvestigationFrameZoom : PriorityFocusGroup
{
	/// <summary>
	/// Stays true through the zoom-out animation, because zoomComplete is false until the element
	/// is reattached.
	/// </summary>
	public bool IsZooming => IsZoomedIn || !zoomComplete;
	public override UIElementPriority Priority => UIElementPriority.Top;

	[SerializeField] private Animator Animator;
	[SerializeField] private RectTransform RectTransform;
	[SerializeField] private AudioSource AudioSource;
	[SerializeField] private AudioClip ZoomInSound;
	[SerializeField] private AudioClip ZoomOutSound;
	[SerializeField] private Image FrameImage;


	private Vector3 initialPosition;
	private Vector3 initialScale;
	private Transform initialParent;
	private Quaternion initialRotation;
	private float pixelPerUnit;

	private bool isZoomedIn;
	private CanvasGroup closeButton;
	private bool zoomComplete = true;

	private const float zoomTime = 0.25f;
	private const float interactionTime = 0.5f;
	/// <summary>
	/// Starts at interactionTime so the cooldown check in ZoomIn does not block the first zoom.
	/// </summary>
	private float time = interactionTime;
	private bool needsLateUpdate;


	public void ZoomIn()
	{
		// The time checks enforce a 0.5 s cooldown after each zoom start; time < zoomTime is
		// already covered by time < interactionTime. The method also refuses while another element
		// holds exclusive input focus.
		if (time < zoomTime || IsZoomedIn || needsLateUpdate || time < interactionTime || InputManager.ExclusiveFocusHolder != null)
			return;

		IsZoomedIn = true;
		time = 0;
		zoomComplete = false;
		SoundUtility.Play(ZoomInSound, AudioSource);

		initialPosition = RectTransform.position;
		// The grandparent's scale is lost once the element moves to the root, so LateUpdate
		// multiplies it back in while the element is detached.
		initialScale = transform.parent.parent.localScale;
		initialRotation = transform.rotation;
		initialParent = transform.parent;
		// Disabled for the time the element is away from this parent and re-enabled in Update when
		// the zoom-out completes.
		initialParent.GetComponent<Animator>().enabled = false;
		transform.SetParent(transform.root);
		FrameImage.color = Color.black;

		WindowManager.OnFocusGroupOpened(this);
	}

	private void Reset()
	{
		Animator = GetComponent<Animator>();
		RectTransform = GetComponent<RectTransform>();
		AudioSource = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Lazily cached inverse of the canvas x scale, where 0 means not yet computed; a canvas scale
	/// of 0.5 gives 2.
	/// </summary>
	private float PixelPerUnit
	{
		get
		{
			if (pixelPerUnit != 0)
				return pixelPerUnit;

			var canvas = GetComponentInParent<Canvas>();
			pixelPerUnit = 1 / canvas.transform.localScale.x;
			return pixelPerUnit;
		}
	}

	private static int IsZoomedInHash = Animator.StringToHash("IsZoomedIn");
	/// <summary>
	/// The setter mirrors every change into the Animator's IsZoomedIn bool, so the field and the
	/// animation state cannot drift apart.
	/// </summary>
	private bool IsZoomedIn
	{
		get { return isZoomedIn; }
		set 
		{ 
			isZoomedIn = value;
			Animator.SetBool(IsZoomedInHash, value); 
		}
	}

	/// <summary>
	/// Must run before any zoom, because Update writes closeButton.alpha in both directions.
	/// </summary>
	public void Initialize(CanvasGroup closeButton)
	{
		this.closeButton = closeButton;
	}

	private void Update()
	{
		time += Time.deltaTime;

		if (zoomComplete && !IsZoomedIn)
			return;

		if (IsZoomedIn)
		{
			// At time 0.1 the ratio is 0.4, so the close button sits at alpha 0.6 and the frame is
			// 40% of the way to the origin.
			var ratio = Mathf.Clamp01(time / zoomTime);
			closeButton.alpha = 1 - ratio;
			RectTransform.position = Vector3.Lerp(initialPosition, Vector3.zero, ratio);
			RectTransform.rotation = Quaternion.Lerp(initialRotation, Quaternion.identity, ratio);

			if (time >= zoomTime)
			{
				zoomComplete = true;
				RectTransform.anchoredPosition = Vector3.zero;
			}

			needsLateUpdate = true;
		}
		else
		{
			var ratio = Mathf.Clamp01(time / zoomTime);
			RectTransform.position = Vector3.Lerp(Vector3.zero, initialPosition, ratio);
			RectTransform.rotation = Quaternion.Lerp(Quaternion.identity, initialRotation, ratio);
			closeButton.alpha = ratio;

			// On completion the element returns to its parent with identity local transform, the
			// parent's Animator resumes, and the focus group is released.
			if (time >= zoomTime)
			{
				zoomComplete = true;
				transform.SetParent(initialParent);
				transform.localPosition = Vector3.zero;
				transform.localScale = Vector3.one;
				transform.localRotation = Quaternion.identity;
				initialParent.GetComponent<Animator>().enabled = true;
				WindowManager.OnFocusGroupClosed(this);
			}
			needsLateUpdate = true;
		}

		// A zoom-out starts only once the current zoom has finished and at least interactionTime
		// has passed since it began.
		if (zoomComplete && time >= interactionTime && InputManager.AnyButtonDown)
		{
			SoundUtility.Play(ZoomOutSound, AudioSource);
			IsZoomedIn = false;
			time = 0;
			zoomComplete = false;
		}
	}

	private void LateUpdate()
	{
		if (!needsLateUpdate)
			return;
		needsLateUpdate = false;

		// Once reattached the scale resets to one; while detached the current local scale is
		// multiplied by the stored grandparent scale.
		if (transform.parent == initialParent)
		{
			transform.localScale = Vector3.one;
		}
		else
		{
			var scale = transform.localScale;
			transform.localScale = new Vector3(scale.x * initialScale.x, scale.y * initialScale.y, scale.z * initialScale.z);
		}
	}
}
