/*
 * Tab switching. Each tab's button calls ActivateTab, which shows that tab, swaps its button to
 * the selected sprite and deactivates every sibling UITab. Initialize may run before Awake, and
 * the flag keeps the listener from being added twice.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITab : MonoBehaviour
{
	#region Editor Fields

	[SerializeField] private Button Button = null;
	[SerializeField] private Sprite ButtonSelectedImage = null;
	[SerializeField] private Sprite ButtonUnselectedSprite = null;

	#endregion

	#region Fields

	private bool initialized;

	#endregion

	#region Methods

	private void Awake()
	{
		Initialize();
	}

	public void Initialize()
	{
		if (initialized)
			return;

		initialized = true;
		Button.onClick.AddListener(ActivateTab);
	}

	public void ActivateTab()
	{
		gameObject.SetActive(true);
		// The active tab is moved to the second-to-last place among its siblings.
		transform.SetSiblingIndex(transform.parent.childCount - 2);

		Button.GetComponent<Image>().sprite = ButtonSelectedImage;
		Button.interactable = false;

		foreach (UITab tab in transform.parent.GetComponentsInChildren<UITab>())
		{
			if (tab != this)
				tab.DeactivateTab();
		}
	}

	private void DeactivateTab()
	{
		gameObject.SetActive(false);

		Button.GetComponent<Image>().sprite = ButtonUnselectedSprite;
		Button.interactable = true;
	}
	#endregion
}
