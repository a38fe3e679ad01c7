/*
 * Base for trade pages: it slides and fades a page horizontally through its CanvasGroup and keeps
 * focus and raycasts off while the page moves. Subclasses override GoBack and Cleanup; FadeOut
 * calls Cleanup after hiding the page. Each frame, Update sizes the layout to the item list's
 * height within configured bounds.
 */
using System.Collections;
using UnityEngine;

public class TradeWindowPage : UIFocusGroup {
	[SerializeField]
	protected TradeWindow Window;

	[SerializeField]
	private RectTransform ItemsRectTransform;

	[SerializeField]
	private RectTransform Layout;

	[SerializeField]
	private CanvasGroup CanvasGroup;

	[SerializeField]
	private float IemHeight = 220;

	[SerializeField]
	private float MaxHeight = 220;

	private bool canHaveFocus;

	public override bool HasFocus {
		get {
			// A page counts as focused only when its window has focus and the page is not in a
			// transition.
			return Window.HasFocus && CanHaveFocus;
		}
		set {
			base.HasFocus = value;
		}
	}
	protected bool CanHaveFocus {
		get {
			return canHaveFocus;
		}
		set {
			canHaveFocus = value;
			// Raycast blocking follows focus, so pointer input is also ignored while the page
			// animates.
			CanvasGroup.blocksRaycasts = canHaveFocus;
		}
	}

	const float screenWidth = 1920;
	protected IEnumerator FadeIn(bool comesFromRight) {
		gameObject.SetActive(true);
		CanvasGroup.alpha = 0;
		CanHaveFocus = false;
		var initialPosition = comesFromRight ? new Vector3(screenWidth, 0, 0) : new Vector3(-screenWidth, 0, 0);
		transform.localPosition = new Vector3(-screenWidth, 0, 0);
		const float FadeSpeed = 2;
		// At FadeSpeed 2 the fade lasts about half a second. SmoothStep(1, 0, alpha) eases the
		// offset from 1920 at alpha 0 to 960 at 0.5 and to 0 at 1.
		while (CanvasGroup.alpha < 1) {
			yield return null;
			CanvasGroup.alpha = Mathf.Clamp01(CanvasGroup.alpha + Time.deltaTime * FadeSpeed);
			transform.localPosition = initialPosition * Mathf.SmoothStep(1, 0, CanvasGroup.alpha);
		}
		// The loop ends on alpha, not on position, so the position is set exactly to rest here.
		transform.localPosition = Vector3.zero;
		CanHaveFocus = true;
	}

	public void ShowImmediately() {
		this.gameObject.SetActive(true);
		CanvasGroup.alpha = 1;
		CanHaveFocus = true;
		this.transform.localPosition = Vector3.zero;
	}

	public void ShowDisabled() {
		this.gameObject.SetActive(true);
		CanvasGroup.alpha = 1;
		CanHaveFocus = false;
		this.transform.localPosition = Vector3.zero;
	}

	public virtual void GoBack() {

	}

	protected IEnumerator FadeOut(bool goesToRight) {
		CanHaveFocus = false;
		yield return null;
		var initialPosition = goesToRight ? new Vector3(screenWidth, 0, 0) : new Vector3(-screenWidth, 0, 0);
		const float FadeSpeed = 2;
		while (CanvasGroup.alpha > 0) {
			yield return null;
			CanvasGroup.alpha -= Time.deltaTime * FadeSpeed;
			// Going out, SmoothStep grows from 0 at alpha 1 to the full 1920 offset at alpha 0.
			transform.localPosition = initialPosition * Mathf.SmoothStep(1, 0, CanvasGroup.alpha);
		}
		gameObject.SetActive(false);
		Cleanup();
	}

	protected virtual void Cleanup() {

	}

	void Update() {
		var numberOfItems = ItemsRectTransform.rect.height;
		// Keeps the layout height at least IemHeight and at most MaxHeight, and MaxHeight wins if
		// the two conflict. With 220 and 660, a list 400 high gives 400 and a list 100 high gives
		// 220.
		Layout.sizeDelta = new Vector2(0, Mathf.Min(Mathf.Max(numberOfItems, IemHeight), MaxHeight));
	}
}
