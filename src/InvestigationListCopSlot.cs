/*
 * Puts an employee card into this slot at unit scale and zero offset, hides the empty-slot image
 * and shows the clue frame with the given sprite.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InvestigationListCopSlot : MonoBehaviour
{
	[SerializeField] private Image CardSlot;
	[SerializeField] private Image ClueSlot;
	[SerializeField] private Image Clue;

	public void AddCard(EmployeeCard card, Sprite clue)
	{
		card.transform.SetParent(transform);
		card.transform.localScale = Vector3.one;
		card.transform.localPosition = Vector3.zero;
		CardSlot.enabled = false;
		ClueSlot.gameObject.SetActive(true);
		ClueSlot.enabled = true;
		Clue.sprite = clue;
	}
}
