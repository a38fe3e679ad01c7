/*
 * Plays UI sounds for a Button: the click sound on each click while the object is active in the
 * hierarchy, and the select sound on selection or pointer enter, both only while the button is
 * interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonClickSound : MonoBehaviour, ISelectHandler, IPointerEnterHandler
{
	[SerializeField]
	private Button button;

	[SerializeField]
	[HideInInspector]
	private AudioSource audioSource;

	[SerializeField]
	private AudioClip ClickSound;

	[SerializeField]
	private AudioClip SelectSound;

	private bool isNoFocus;

	private void Awake()
	{
		isNoFocus = GetComponent<NoFocusButton>() != null;

		button.onClick.AddListener(OnClick);
	}

	private void Reset()
	{
		button = GetComponent<Button>();
	}

	private void OnClick()
	{
		if (gameObject.activeInHierarchy)
		{
			SoundEffectManager.PlaySound(ClickSound, true, true);
		}
	}

	void ISelectHandler.OnSelect(BaseEventData eventData)
	{
		if (!button.IsInteractable())
		{
			return;
		}

		// Buttons with a NoFocusButton component stay silent on selection but still play on
		// pointer enter.
		if (!isNoFocus && SelectSound != null)
		{
			SoundEffectManager.PlaySound(SelectSound, true, true);
		}
	}
	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
	{
		if (!button.IsInteractable())
		{
			return;
		}

		if (SelectSound != null)
		{
			SoundEffectManager.PlaySound(SelectSound, true, true);
		}
	}
}
