/*
 * Focus group for the shop's player controls. Show makes them clickable and turns the Collider
 * object off, while Hide does the reverse. HasFocus is true only while the controls are visible
 * and the owning window has focus.
 */
using UnityEngine;

public class ShopPlayerControls : UIFocusGroup
{
	[SerializeField]
	private CanvasGroup CanvasGroup;

	[SerializeField]
	private GameObject Collider;

	[SerializeField]
	private BaseWindow Window;

	private bool isVisible;

	public override bool HasFocus
	{
		get
		{
			return Window.HasFocus && isVisible;
		}
		set
		{
			base.HasFocus = value;
		}
	}

	public void Show()
	{
		CanvasGroup.blocksRaycasts = true;
		CanvasGroup.interactable = true;
		Collider.SetActive(false);
		isVisible = true;
	}

	public void Hide()
	{
		CanvasGroup.blocksRaycasts = false;
		CanvasGroup.interactable = false;
		Collider.SetActive(true);
		isVisible = false;
	}
}
