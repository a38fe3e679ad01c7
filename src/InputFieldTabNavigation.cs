/*
 * Moves focus between legacy input fields with the Tab key. On Tab, it trims the text of the
 * selected input field and then selects the field below it, or the one above if none is below. A
 * pointer click is simulated on the target field so that it enters editing as if the user had
 * clicked it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputFieldTabNavigation : MonoBehaviour
{
	private EventSystem system;

	private void Start()
	{
		// Caches the EventSystem current at Start. A later switch of EventSystem is not picked up.
		system = EventSystem.current;
	}

	private void Update()
	{
		if (!Input.GetKeyDown(KeyCode.Tab))
		{
			return;
		}
		GameObject currentSelectedGameObject = system.currentSelectedGameObject;
		if (!(currentSelectedGameObject == null))
		{
			InputField inputField = currentSelectedGameObject.GetComponent<InputField>();
			if (!(inputField == null))
			{
				inputField.text = inputField.text.Trim();
				// Uses the explicit or automatic navigation of the selected object, so it must
				// also carry a Selectable.
				Selectable selectable = system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnDown();
				if (selectable == null)
				{
					selectable = system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnUp();
				}
				if (selectable != null)
				{
					InputField targetField = selectable.GetComponent<InputField>();
					if (targetField != null)
					{
						targetField.OnPointerClick(new PointerEventData(system));
					}
					system.SetSelectedGameObject(selectable.gameObject, new BaseEventData(system));
				}
			}
		}
	}
}
