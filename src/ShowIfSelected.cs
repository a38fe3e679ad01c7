/*
 * Activates Target each frame only while Selectable is the EventSystem's selected object, and
 * deactivates it otherwise.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ShowIfSelected : MonoBehaviour
{
	[SerializeField]
	private GameObject Selectable;

	[SerializeField]
	private GameObject Target;

	private void Update()
	{
		Target.SetActive(EventSystem.current.currentSelectedGameObject == Selectable);
	}
}
