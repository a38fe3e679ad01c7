/*
 * Drives an icon shown over an enemy. Show and Hide set the animator's visible and alarmed flags,
 * and the Alpha setter fades both sprites together. While the icon is shown, LateUpdate turns it
 * to match the camera's facing, so Initialize must supply the camera before the first Show.
 */
using UnityEngine;

public class EnemySuspicionIcon : MonoBehaviour
{
	[SerializeField]
	private Animator Animator;
	[SerializeField]
	private SpriteRenderer SuspiciousIcon;
	[SerializeField]
	private SpriteRenderer AlarmedIcon;
	private static int IsVisibleHash = Animator.StringToHash("IsVisible");
	private static int IsAlarmedHash = Animator.StringToHash("IsAlarmed");
	private bool isVisible;
	private float alpha;
	private Camera gameCamera;
	public void Show(bool alarmed)
	{
		isVisible = true;
		Animator.SetBool(IsVisibleHash, true);
		Animator.SetBool(IsAlarmedHash, alarmed);
	}
	public void Hide()
	{
		isVisible = false;
		Animator.SetBool(IsVisibleHash, false);
	}
	public float Alpha
	{
		get
		{
			return alpha;
		}
		set
		{
			alpha = value;
			Color color = SuspiciousIcon.color;
			color.a = value;
			SuspiciousIcon.color = color;
			// Both sprites get the suspicious sprite's colour with the new alpha, so the alarmed
			// sprite's own tint is replaced by it. Either sprite is switched off once alpha is
			// zero or below.
			SuspiciousIcon.enabled = color.a > 0f;
			AlarmedIcon.color = color;
			AlarmedIcon.enabled = color.a > 0f;
		}
	}
	public void Initialize(Camera gameCamera)
	{
		this.gameCamera = gameCamera;
	}
	private void LateUpdate()
	{
		if (!isVisible)
		{
			return;
		}
		// Copying the camera's forward, instead of aiming at the camera's position, keeps every
		// icon parallel to the view plane.
		Vector3 forward = gameCamera.transform.forward;
		forward.Normalize();
		base.transform.forward = forward;
	}
}
