/*
 * Food option that scales up when the pointer enters and down when it leaves, using animator
 * triggers. ScaleUp and ScaleDown are public so a row can move focus with other input.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class FoodDeliveryBlock : UIFocusGroup, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField]
	private Animator animator;

	public void OnPointerEnter(PointerEventData eventData)
	{
		ScaleUp();
	}

	public void ScaleUp()
	{
		HasFocus = true;
		StartCoroutine(ScaleUpCoroutine());
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		ScaleDown();
	}

	public void ScaleDown()
	{
		HasFocus = false;
		StartCoroutine(ScaleDownCoroutine());
	}

	private IEnumerator ScaleDownCoroutine()
	{
		// Waits out any running transition on layer 0 before switching. The opposite trigger is
		// reset so a pending one doesn't fire after this one.
		while (animator.IsInTransition(0))
		{
			yield return null;
		}

		animator.ResetTrigger("ScaleUp");
		animator.SetTrigger("ScaleDown");
	}

	private IEnumerator ScaleUpCoroutine()
	{
		while (animator.IsInTransition(0))
		{
			yield return null;
		}

		animator.ResetTrigger("ScaleDown");
		animator.SetTrigger("ScaleUp");
	}
}
