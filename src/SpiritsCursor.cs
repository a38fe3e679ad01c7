/*
 * Moves a cursor with inertia inside the visible part of the canvas camera while its focus group
 * has focus, and plays or pauses a sound depending on whether HittingSpirits was set for this
 * frame. Each frame, input becomes an acceleration, which is added to a velocity. That velocity is
 * slowed by a power-law drag and then turns into a clamped position.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpiritsCursor : MonoBehaviour
{
	[SerializeField] private Canvas Canvas;
	[SerializeField] private UIFocusGroup FocusGroup;
	[SerializeField] private AudioSource Sound;
	
	private const float GamepadSensitivity = 0.5f;
	public bool HittingSpirits { get; set; }

	[SerializeField] private float AccelerationScale = 1.5f;
	[SerializeField] private float DragScale = 6;
	[SerializeField] private float DragPower = 2;

	private Vector2 mouseVelocity = Vector2.zero;

	private const float referenceAspect = 1920 / 1080f;
	private const float cursorHalfSize = 0.4f; // The cursor is 0.8f in unity units

	private void Update()
	{
		if (!FocusGroup.HasFocus)
		{
			return;
		}
		
		Vector2 acceleration;

		if (InputManager.UsingGamepad)
		{
			acceleration = InputManager.GetAxis2D() * GamepadSensitivity;
		}
		else
		{
			// Mouse input is normalized, so only its direction counts: any nonzero movement gives
			// unit acceleration whatever its speed.
			acceleration = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")).normalized;
		}
		
		UpdateCursor(acceleration);

		if (HittingSpirits)
		{
			if (Sound.isPlaying)
			{
				Sound.UnPause();
			}
			else
			{
				Sound.Play();
			}
		}
		else
		{
			Sound.Pause();
		}
	}

	private void UpdateCursor(Vector2 inputAxis)
	{
		var acceleration = inputAxis * AccelerationScale;
		
		mouseVelocity += acceleration * Time.deltaTime;
		
		// Decceleration
		var dragAccel = -mouseVelocity.normalized * Mathf.Pow(mouseVelocity.magnitude * DragScale, DragPower);
		// Drag magnitude is (speed * DragScale) ^ DragPower; with the defaults a speed of 1 gives
		// (1 * 6)^2 = 36. A zero velocity normalizes to zero, so there is no drag at rest.
		mouseVelocity += dragAccel * Time.deltaTime;
		
		var pos = new Vector2(transform.position.x, transform.position.y);
		pos += mouseVelocity * Time.deltaTime;

		pos = ClampInCanvas(pos);
		
		transform.position = pos;
	}
	
	private Vector2 ClampInCanvas(Vector2 pos)
	{
		Camera cam = Canvas.worldCamera;
		Vector2 camPos = cam.transform.position;
		// Wider screens than 16:9 clamp to the 16:9 width with full height; narrower ones keep
		// full width, shrinking height by aspect/referenceAspect, e.g. 4:3 gives 0.75 of
		// orthographicSize.
		float clampedAspect = Mathf.Clamp01(cam.aspect / referenceAspect);
		float maxX = cam.orthographicSize * clampedAspect * referenceAspect;
		float maxY = cam.orthographicSize * clampedAspect;
		
        pos.x = Mathf.Clamp(pos.x, camPos.x - maxX + cursorHalfSize, camPos.x + maxX - cursorHalfSize);
        pos.y = Mathf.Clamp(pos.y, camPos.y - maxY + cursorHalfSize, camPos.y + maxY - cursorHalfSize);
		
		return pos;
    }
}
