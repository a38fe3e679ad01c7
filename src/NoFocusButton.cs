/*
 * A button that forwards its onClick to an overridable OnClick and, each frame, clears the
 * EventSystem selection if it is selected. As a result it never keeps keyboard or controller focus
 * after being clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NoFocusButton : MonoBehaviour
{
	protected Button Button { get; private set; }

	protected virtual void Awake()
	{
		Button = GetComponent<Button>();
		Button.onClick.AddListener(OnClick);
	}

	protected virtual void OnClick()
	{
	}

	private void Update()
	{
		if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == base.gameObject)
		{
			EventSystem.current.SetSelectedGameObject(null);
		}
	}
}
