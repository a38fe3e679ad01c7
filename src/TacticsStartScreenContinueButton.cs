/*
 * Closes the tactics start screen only after the button is held until a fill overlay completes.
 * Update raises the fill by deltaTime times FillSpeed while held and lowers it otherwise, clamped
 * to 0 to 1. With FillSpeed 1 that takes one second of holding. Once full, it closes the screen
 * and stops updating until OnEnable resets it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TacticsStartScreenContinueButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	[SerializeField] TacticsStartScreen StartScreen;
	[SerializeField] Image Overlay;
	[SerializeField] float FillSpeed = 1f;
	bool holding;
	bool wasHolding;
	float fill;
	bool activated;

	void Update()
	{
		if (activated)
			return;

        if (holding)
			fill = Mathf.Clamp01(fill + Time.deltaTime * FillSpeed);
		else
			fill = Mathf.Clamp01(fill - Time.deltaTime * FillSpeed);

		// The select sound plays only on the frame the hold starts, detected against the previous
		// frame's state.
		if (holding && !wasHolding)
			SoundEffectManager.PlaySound("Select");

		Overlay.fillAmount = fill;

		if (fill == 1)
		{
            StartScreen.Close();
            // Setting activated stops further updates, so Close runs only once per enable.
            activated = true;
            fill = 1;
            SoundEffectManager.PlaySound("Click");
        }

		wasHolding = holding;
    }

	public void OnButtonDown()
	{
		holding = true;
	}

	public void OnButtonUp()
	{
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

	void OnEnable()
	{
		fill = 0;
		activated = false;
		holding = false;
		wasHolding = false;
	}
}
