/*
 * Ends the player's phase when the button is held long enough: Update raises a fill value while
 * held, lowers it when released, shows it on the overlay image and calls EndPhase once it reaches
 * one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EndTurnButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler 
{
    [SerializeField]
    private Image Overlay = null;
	[SerializeField] private float FillSpeed = 1.0f;
	[SerializeField]
	private TacticsScreenUI TacticsUI = null;

    private bool holding = false;
	private float fill = 0.0f;

	public bool IsPressed { get; private set; }

	private void Update()
	{
		if (TacticsUI.Battle == null || !TacticsUI.Battle.GameStarted)
			return;

		if (TacticsUI.ModalUIVisible)
			return;

		var playerPhase = TacticsUI.Battle.PhaseController.PlayerPhase;
		if (playerPhase.IsActive && !playerPhase.AnyUnitExecutingAction && !playerPhase.IsPrepairing)
		{
			if (!holding)
			{
				// Fill changes by FillSpeed per second, so with FillSpeed 2 ending the phase takes
				// half a second of holding.
				fill -= Time.deltaTime * FillSpeed;
			}
			else
			{
				IsPressed = true;
				fill += Time.deltaTime * FillSpeed;
			}
            fill = Mathf.Clamp01(fill);
		}
		else
		{
			// Outside an active player phase with no unit acting and no preparation, the fill
			// drops to zero.
			fill = 0.0f;
		}

		Overlay.fillAmount = fill;
		
		// Clamp01 returns exactly 1 at the top, so the exact comparison is reached; the reset
		// stops EndPhase from repeating on the next frame.
		if (fill == 1.0f)
		{
			fill = 0.0f;
			playerPhase.EndPhase();
		}
	}
	
	public void OnButtonDown()
	{
		holding = true;
	}
	
	public void OnButtonUp()
	{
		IsPressed = false;
		holding = false;
	}

	void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
	{
		OnButtonDown();
	}

	void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
	{
		OnButtonUp();
	}
}
