/*
 * An entry inside a context menu. A click disables the button, plays a "Clicked" trigger and,
 * after 0.3 s, re-enables it. It then tells the owning list item to close the menu before raising
 * its own click event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ListItemContextMenuItem : ListUIItem
{
	[SerializeField]
	private UnityEvent OnClickEvent;

	private ListItemWithContextMenu owner;

	protected override void Awake()
	{
		base.Awake();
		// The owner is resolved once from the parents, so the entry must sit under a
		// ListItemWithContextMenu when Awake runs.
		owner = GetComponentInParent<ListItemWithContextMenu>();
	}

	protected override void OnClick()
	{
		GetComponent<Button>().interactable = false;
		GetComponent<Animator>().SetTrigger("Clicked");
		Invoke("DoClick", 0.3f);
	}

	private void DoClick()
	{
		GetComponent<Button>().interactable = true;
		owner.OnItemSelected();
		if (OnClickEvent != null)
		{
			OnClickEvent.Invoke();
		}
	}
}
