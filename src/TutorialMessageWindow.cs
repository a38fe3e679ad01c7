/*
 * Tutorial overlay window that shows a sequence of text bubbles with arrow pointers, plus
 * non-interactive copies of on-screen objects to highlight. Show sets up the slides and opens the
 * window. ShowMessage then sizes, places and animates a bubble, and Proceed hides it and runs that
 * message's callback once the panel is gone, which usually chains the next ShowMessage.
 * FocusObject adds clones to three parallel lists, which FadeOutFocusObject and ClearFocusObject
 * empty together. One-shot callbacks are cleared before they run, so a callback may register the
 * next one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialMessageWindow : BaseWindowSingleton<TutorialMessageWindow> {

	[SerializeField]
	private Image[] Slides;

	[SerializeField]
	private Sprite NormalSlides;

	[SerializeField]
	private Sprite ThinSlides;

	[SerializeField]
	private GameObject DarkScreen;
	[SerializeField]
	private GameObject IDs;

	[SerializeField]
	private Image FrameFill;

	[SerializeField]
	private TextMeshProUGUI Text;

	[SerializeField]
	private RectTransform TextContainerRectTransform;

	[SerializeField]
	private RectTransform TextRectTransform;

	[SerializeField]
	private int MinMessageWidth = 600;

	[SerializeField]
	private int MaxMessageWidth = 1000;

	[SerializeField]
	private TMP_FontAsset LatinFont;

	[SerializeField]
	private TMP_FontAsset RussianFont;

	[SerializeField]
	private TMP_FontAsset OtherFont;

	[SerializeField]
	private Transform FocusObjectRoot;

	[SerializeField]
	private RectTransform[] ArrowHeads;

	[SerializeField]
	private Vector2[] ArrowHeadSizes;

	[SerializeField]
	private Vector2[] ArrowHeadPositions;

	[SerializeField]
	private RectTransform MessagePanel;

	[SerializeField]
	private GameObject[] Icons;

	private Action openCallback;

	public static bool ShowingMapPinTutorial {
		get {
			// IsLoaded is tested before Instance is touched, and && stops at the first false.
			return Map.ShowingPinTutorial && IsLoaded && Instance.IsOpen;
		}
	}

	public void Show(bool darkenScreen = true, bool thinSlides = false, Action openCallback = null) {
		// Stored rather than invoked here; OnOpen runs it once the window opens.
		this.openCallback = openCallback;
		var slides = thinSlides ? ThinSlides : NormalSlides;
		DarkScreen.SetActive(darkenScreen);
		IDs.SetActive(!thinSlides);
		for (int i = 0; i < Slides.Length; i++) {
			Slides[i].sprite = slides;
		}
		// Resetting the count means the first message after opening skips the NextSlide trigger.
		currentSlide = 0;
		Open();
	}

	protected override void OnOpen() {
		// Copied and cleared before invoking, so a callback that calls Show again keeps the
		// callback it registers.
		var openCallback = this.openCallback;
		this.openCallback = null;
		openCallback?.Invoke();
	}

	protected override void OnClose() {
		ClearFocusObject();
	}

	private int currentSlide;
	private Action callback;
	private bool waitingForInput;

	public void ShowIcon(TutorialIcons icon) {
		// TutorialIcons values index Icons directly, and ClearFocusObject hides all of them again.
		Icons[(int)icon].SetActive(true);
	}

	List<CanvasGroup> focusObjects = new List<CanvasGroup>();
	List<bool> focusObjectsCentered = new List<bool>();
	List<GameObject> originalFocusObjects = new List<GameObject>();
	List<Component> components = new List<Component>();
	public void FocusObject(GameObject obj, bool centered = false, Action callback = null) {
		// worldPositionStays is true, so the clone appears exactly over the original even under a
		// different parent.
		var focusObject = Instantiate(obj, FocusObjectRoot, true);
		focusObject.GetComponentsInChildren<Component>(true, components);
		for (int i = 0; i < components.Count; i++) {
			var component = components[i];
			// Removing these leaves a static copy that cannot be clicked or animated. components
			// is a reused buffer and is cleared after each use.
			if (component is Button || component is Animator || component is MapPin || component is NoFocusButton) {
				Destroy(component);
			}
		}
		components.Clear();
		if (centered) {
			// Centered copies are shown at double scale near the middle of the root instead of
			// over the original.
			focusObject.transform.localPosition = new Vector3(0, 200);
			focusObject.transform.localScale = new Vector3(2, 2, 2);
		}
		var focusObjectCanvasGroup = focusObject.GetComponent<CanvasGroup>();
		if (focusObjectCanvasGroup == null) {
			focusObjectCanvasGroup = focusObject.AddComponent<CanvasGroup>();
		}
		// Starts invisible and never blocks raycasts. Fading in at 4 per second reaches full alpha
		// in about a quarter second, and then the callback runs.
		focusObjectCanvasGroup.alpha = 0;
		focusObjectCanvasGroup.blocksRaycasts = false;
		StartCoroutine(FadeInFocusObject(focusObjectCanvasGroup, callback));
		// The three lists are appended together and must stay the same length, because
		// FadeOutFocusObject reads them by a shared index.
		focusObjects.Add(focusObjectCanvasGroup);
		focusObjectsCentered.Add(centered);
		originalFocusObjects.Add(obj);
	}
	private System.Collections.IEnumerator FadeInFocusObject(CanvasGroup obj, Action callback) {
		while (obj.alpha < 1) {
			obj.alpha += Time.deltaTime * 4;
			yield return null;
		}
		callback?.Invoke();
	}
	public void ClearFocusObject() {
		for (int i = 0; i < focusObjects.Count; i++) {
			var obj = focusObjects[i];
			// Deactivated first because Destroy takes effect only at the end of the frame.
			obj.gameObject.SetActive(false);
			Destroy(obj.gameObject);
		}
		focusObjects.Clear();
		focusObjectsCentered.Clear();
		originalFocusObjects.Clear();
		for (int i = 0; i < Icons.Length; i++) {
			Icons[i].SetActive(false);
		}
	}

	public void FadeOutFocusObject() {
		for (int i = 0; i < focusObjects.Count; i++) {
			var obj = focusObjects[i];
			var centered = focusObjectsCentered[i];
			if (centered) {
				var originalObj = originalFocusObjects[i];
				StartCoroutine(FadeOutCenteredFocusObject(obj, centered, originalObj));
			} else {
				StartCoroutine(FadeOutFocusObject(obj));
			}
		}
		// The lists can be cleared at once, since each started coroutine holds its own references.
		focusObjects.Clear();
		focusObjectsCentered.Clear();
		originalFocusObjects.Clear();
	}
	private System.Collections.IEnumerator FadeOutFocusObject(CanvasGroup obj) {
		while (obj.alpha > 0) {
			obj.alpha -= Time.deltaTime * 4;
			yield return null;
		}
		obj.gameObject.SetActive(false);
		Destroy(obj.gameObject);
	}
	private System.Collections.IEnumerator FadeOutCenteredFocusObject(CanvasGroup obj, bool centered, GameObject original) {
		var speed = Vector3.zero;
		// Each frame the copy eases toward the original's current position, with a 0.4 second
		// smooth time. It snaps to the original once within 5 units on x and y, then fades out.
		while (true) {
			var targetPos = original.transform.position;
			var newPos = Vector3.SmoothDamp(obj.transform.position, targetPos, ref speed, 0.4f);
			if (Vector2.Distance(newPos, targetPos) > 5) {
				obj.transform.position = newPos;
			} else {
				obj.transform.position = targetPos;
				break;
			}
			yield return null;
		}
		while (obj.alpha > 0) {
			obj.alpha -= Time.deltaTime * 4;
			yield return null;
		}
		obj.gameObject.SetActive(false);
		Destroy(obj.gameObject);
	}

	public void ShowMessage(string text, TutorialArrows arrow, Vector2 position, bool keepPosition, Action callback, TutorialArrows secondArrow = TutorialArrows.None, Vector2? secondArrowPosition = null) {
		this.callback = callback;
		StartCoroutine(ShowMessageCoroutine(text, arrow, position, keepPosition, secondArrow, secondArrowPosition));
	}

	static int MessageVisibleHash = Animator.StringToHash("MessageVisible");
	static int NextSlideHash = Animator.StringToHash("NextSlide");
	private System.Collections.IEnumerator ShowMessageCoroutine(string text, TutorialArrows arrow, Vector2 position, bool keepPosition, TutorialArrows secondArrow, Vector2? secondArrowPosition) {
		// Text is laid out once before the NextSlide trigger and again after it. currentSlide is
		// above zero only for the second and later messages since the window opened.
		yield return SetText(text);
		if (currentSlide > 0) {
			Animator.SetTrigger(NextSlideHash);
		}
		currentSlide++;
		yield return SetText(text);
		SetPosition(arrow, position, keepPosition, secondArrow, secondArrowPosition);
		// Waits until MessagePanel's GameObject, which SetText switched on, is inactive again
		// before raising MessageVisible. Input is accepted 0.25 seconds after that.
		yield return new WaitWhile(() => MessagePanel.gameObject.activeSelf);
		Animator.SetBool(MessageVisibleHash, true);
		yield return new WaitForSeconds(0.25f);
		waitingForInput = true;
	}

	private System.Collections.IEnumerator SetText(string text) {
		// The Animator is off during measuring so it cannot change the panel inside the loop.
		Animator.enabled = false;
		MessagePanel.gameObject.SetActive(true);
		if (GameSettings.Current.Language == SystemLanguage.Russian) {
			Text.font = RussianFont;
		} else if (GameSettings.Current.Language == SystemLanguage.Korean || GameSettings.Current.Language == SystemLanguage.Japanese || GameSettings.Current.Language == SystemLanguage.Chinese) {
			Text.font = OtherFont;
		} else {
			Text.font = LatinFont;
		}
		Text.text = text;
		var panelHeight = MessagePanel.rect.height;
		var preferedHeight = TextContainerRectTransform.rect.height;
		// Widens the panel in 100-unit steps until the rendered text is no taller than the
		// container measured at the start. With 600 and 1000 it tries 600, 700, 800, 900 and 1000,
		// and stays at 1000 if nothing fits. Each try waits a frame after ForceMeshUpdate before
		// reading renderedHeight.
		for (var width = this.MinMessageWidth; width <= this.MaxMessageWidth; width += 100) {
			MessagePanel.sizeDelta = new Vector2(width, panelHeight);
			Text.ForceMeshUpdate();
			yield return null;
			var textHeight = Text.renderedHeight;
			if (textHeight <= preferedHeight) {
				break;
			}
			yield return null;
		}
		Animator.enabled = true;

	}

	[ContextMenu("Collect arrow data")]
	void CollectArrowData() {
		this.ArrowHeadPositions = new Vector2[this.ArrowHeads.Length];
		this.ArrowHeadSizes = new Vector2[this.ArrowHeads.Length];
		for (int i = 0; i < this.ArrowHeads.Length; i++) {
			this.ArrowHeadPositions[i] = this.ArrowHeads[i].transform.localPosition;
			this.ArrowHeadSizes[i] = this.ArrowHeads[i].sizeDelta;
		}
	}

	private void SetPosition(TutorialArrows arrow, Vector2 position, bool keepPosition, TutorialArrows secondArrow, Vector2? secondArrowPosition) {
		// Each arrow value selects ArrowHeads[value - 1], and only that head is left active.
		var arrowIndex = (int)arrow - 1;
		for (int i = 0; i < ArrowHeads.Length; i++) {
			this.ArrowHeads[i].gameObject.SetActive(i == arrowIndex);
		}
		if (arrow == TutorialArrows.None) {
			// With no arrow, the panel is centered horizontally on position: with width 600,
			// position (100, 50) gives (-200, 50).
			MessagePanel.localPosition = position - new Vector2(MessagePanel.rect.width * 0.5f, 0);
		} else {
			var arrowHead = ArrowHeads[arrowIndex];
			var arrowHeadPosition = ArrowHeadPositions[arrowIndex];
			var arrowHeadSize = ArrowHeadSizes[arrowIndex];
			// Right-pointing heads keep their current layout as the base; all others are first
			// reset to the recorded values.
			if (arrow == TutorialArrows.Right || arrow == TutorialArrows.BottomRightDiagonal || arrow == TutorialArrows.TopRightDiagonal) {
				arrowHeadPosition = arrowHead.localPosition;
				arrowHeadSize = arrowHead.sizeDelta;
			} else {
				arrowHead.localPosition = arrowHeadPosition;
				arrowHead.sizeDelta = arrowHeadSize;
			}
			// Placing the panel at position minus the head's offset makes panel position plus head
			// offset equal position.
			var diff = (Vector3)position - arrowHead.localPosition;
			if (keepPosition) {
				// keepPosition leaves the panel at its current y and moves and stretches the head
				// by the difference instead. A wanted y of 300 with the panel at 100 gives yDelta
				// 200: the panel stays at y 100 and the head becomes 200 taller and 200 higher.
				var yDelta = diff.y - MessagePanel.localPosition.y;
				diff.y -= yDelta;
				arrowHeadSize.y += yDelta;
				arrowHeadPosition.y += yDelta;
				arrowHead.localPosition = arrowHeadPosition;
				arrowHead.sizeDelta = arrowHeadSize;
			}
			MessagePanel.localPosition = diff;
		}
		if (secondArrow != TutorialArrows.None) {
			var secondIndex = (int)secondArrow - 1;
			var secondArrowHead = ArrowHeads[secondIndex];
			secondArrowHead.gameObject.SetActive(true);
			if (secondArrowPosition.HasValue) {
				// Only x is adjusted: the head moves and widens by the distance from its recorded
				// spot, relative to the placed panel, to the target. Target x 500, recorded x 50
				// and panel x 200 give 250, so the head moves to 300 and grows 250 wider.
				var secondPosition = (Vector3)secondArrowPosition.Value - ((Vector3)ArrowHeadPositions[secondIndex] + MessagePanel.localPosition);
				var secondSize = ArrowHeadSizes[secondIndex];
				var secondHeadPosition = ArrowHeadPositions[secondIndex];
				secondSize.x += Mathf.Abs(secondPosition.x);
				secondHeadPosition.x += secondPosition.x;
				secondArrowHead.localPosition = secondHeadPosition;
				secondArrowHead.sizeDelta = secondSize;
			}
		}
	}

	public void Proceed() {
		if (!this.waitingForInput) {
			return;
		}
		// Cleared first, so repeated presses before the panel hides raise only one callback.
		this.waitingForInput = false;
		Animator.SetBool(MessageVisibleHash, false);
		StartCoroutine(RaiseCallback());
	}

	private System.Collections.IEnumerator RaiseCallback() {
		// The callback runs only after the panel has been deactivated. It is cleared first, so it
		// may register the next message's callback.
		yield return new WaitUntil(() => !MessagePanel.gameObject.activeSelf);
		var call = this.callback;
		this.callback = null;
		call?.Invoke();
	}

	[ContextMenu("Test")]
	private void Test() {
		if (!IsOpen) {
			Show(false, false);
		}
		string longMessage = "Be the first to check out upcoming Unity features by running your project in the latest Unity beta! By reporting any bugs you encounter using the Unity Bug Reporter Tool in the Help menu, you’ll help us catch edge cases faster. Now available in Beta, Unity Hub simplifies how you find, download, and manage your Unity Editor installs and view all your Unity projects. It will also help you discover features to help you get started faster - such as the new Templates feature.";
		string mediumMessage = "Be the first to check out upcoming Unity features by running your project in the latest Unity beta! By reporting any bugs you encounter using the Unity Bug Reporter Tool in the Help menu, you’ll help us catch edge cases faster. Now available in Beta, Unity Hub simplifies how you find, download, and manage your Unity Editor installs and view all your Unity projects. ";
		string bugMessage = "Be the first to check out upcoming Unity features by running your project in the latest Unity beta! By reporting any bugs you encounter using the Unity Bug Reporter Tool in the Help menu, you’ll help us catch edge cases faster.";
		string shortMessage = "Be the first to check out upcoming Unity features by running your project in the latest Unity beta!";
		ShowMessage(bugMessage, TutorialArrows.Top, Vector2.zero, false, () => {
			Close(() => {
				Show(true, false, () => {
					ShowMessage(longMessage, TutorialArrows.Top, Vector2.zero, false, () => {
						ShowMessage(shortMessage, TutorialArrows.Top, Vector2.zero, false, () => {
							ShowMessage(mediumMessage, TutorialArrows.Top, Vector2.zero, false, () => {
								ShowMessage(bugMessage, TutorialArrows.Top, Vector2.zero, false, () => {
									Close();
								});
							});
						});
					});
				});
			});
		});
	}
}
