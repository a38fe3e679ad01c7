/*
 * A context menu popup that registers itself as a top-priority focus group while shown. Show
 * starts a 0.15 s delay, after which the menu animates in and is reparented to the root as the
 * last sibling so it draws above the list. Hide animates out, and after 0.2 s FinishHiding puts
 * the menu back under its original parent at its original index, position and scale, deactivates
 * it and unregisters the focus group.
 */
using UnityEngine;

public class ListItemContextMenu : PriorityFocusGroup
{
	private static int isVisibleHandle = Animator.StringToHash("IsVisible");

	private Animator animator;

	private Transform parent;

	private int siblingIndex;

	private bool initialized;

	private Vector3 position;

	private Vector3 scale;

	private bool hiding;

	/// <summary>
	/// Stays true through the hide delay, so Show calls made while hiding are ignored until
	/// FinishHiding runs.
	/// </summary>
	public bool IsVisisble { get; private set; }

	public override UIElementPriority Priority => UIElementPriority.Top;

	public bool StartedShowAnimation { get; private set; }

	/// <summary>
	/// Focus is withheld until the delayed show animation has started.
	/// </summary>
	public override bool HasFocus => base.HasFocus && StartedShowAnimation;

	private void Awake()
	{
		animator = GetComponent<Animator>();
		parent = base.transform.parent;
		siblingIndex = base.transform.GetSiblingIndex();
	}

	/// <summary>
	/// Position and scale are captured lazily on the first Show, not in Awake, and only once, so
	/// later shows never record an already detached transform.
	/// </summary>
	private void Initialize()
	{
		if (!initialized)
		{
			initialized = true;
			position = base.transform.localPosition;
			scale = base.transform.localScale;
		}
	}

	public void Show()
	{
		if (IsVisisble)
		{
			return;
		}
		StartedShowAnimation = false;
		IsVisisble = true;
		hiding = false;
		Initialize();
		WindowManager.OnFocusGroupOpened(this);
		base.Invoke("StartAnimation", 0.15f);
	}

	private void StartAnimation()
	{
		animator.SetBool(isVisibleHandle, value: true);
		DetachFromParent();
		StartedShowAnimation = true;
	}

	public void Hide()
	{
		// The hiding flag keeps a second Hide during the 0.2 s delay from scheduling FinishHiding
		// twice.
		if (!IsVisisble || hiding)
		{
			return;
		}
		hiding = true;
		animator.SetBool(isVisibleHandle, value: false);
		Invoke("FinishHiding", 0.2f);
	}

	private void DetachFromParent()
	{
		base.transform.SetParent(base.transform.root);
		base.transform.SetAsLastSibling();
	}

	/// <summary>
	/// The restore order matters: reparenting first, then sibling index, then local position and
	/// scale, so the local values apply under the original parent.
	/// </summary>
	private void FinishHiding()
	{
		hiding = false;
		IsVisisble = false;
		base.transform.SetParent(parent);
		base.transform.SetSiblingIndex(siblingIndex);
		base.transform.localPosition = position;
		base.transform.localScale = scale;
		base.gameObject.SetActive(false);
		WindowManager.OnFocusGroupClosed(this);
	}
}
