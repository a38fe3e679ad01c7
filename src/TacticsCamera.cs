/*
 * Drives an orthographic tactics camera that pans by gamepad, screen edges and mouse drag, follows
 * or keeps targets in view, and eases between zoom levels. Initialize must run first: it records
 * the ground offset, the grid clamp bounds and the default orthographic size that the other
 * methods build on. Outside the intro and outro, each Update picks one mode (follow target,
 * keep-in-view or free move) and then eases zoom. The intro and outro coroutines instead own
 * position and size until they finish. Zoom changes also move QualitySettings.shadowDistance
 * between MinShadowDistance and MaxShadowDistance.
 */
using System.Collections;

using UnityEngine;

public class TacticsCamera : MonoBehaviour
{
	public bool UseScreenEdgeInput { get; set; }

	public bool InputEnabled { get; set; }

	[SerializeField]
	private float GamepadPanSpeed = 10f;

	[SerializeField]
	private float screenEdgeMovementSpeed = 3f;

	[SerializeField]
	private float followingSpeed = 5f;

	public UnityEngine.Camera GameCamera;

	private Transform cachedTransform;

	private Vector3 lookOffset;

	private Vector2 limitMin;

	private Vector2 limitMax;

	private float screenEdgeBorder = 250f;

	private float defaultCameraSize;

	private Battle battle;

	private KeyCode MousePanningKey = KeyCode.Mouse1;

	[SerializeField]
	private float MaxZoomFactor = 2f;

	[SerializeField]
	private float MinShadowDistance = 35f;

	[SerializeField]
	private float MaxShadowDistance = 50f;

	[SerializeField]
	private int PaddingAroundTheGrid = 5;

	private float ZoomOutSpeed = 5f;

	private float ZoomInSpeed = 5f;

	private float zoom = 1f;

	public bool IsZoomedOut { get; set; }

	/// <summary>
	/// This is true while zoomed out, or while the size differs from the default outside sniper
	/// mode. It therefore stays true during the ease back after IsZoomedOut is cleared.
	/// </summary>
	public bool IsDoingZoom => IsZoomedOut || GameCamera.orthographicSize != defaultCameraSize && SniperZoomLevel == 0f;

	public float SniperZoomLevel { get; set; }

	private const float SniperMaxZoom = 0.75f;

	private Transform additionalTarget;

	private float additionalTargetWeight;

	private Transform targetFollow;

	private Vector3 offset;

	private bool autoResetTarget;

	/// <summary>
	/// The callback runs once, on the frame FollowTarget reaches its target.
	/// </summary>
	private System.Action reachTargetCallback;

	private float smoothTimeOverride;

	private const float SmoothTimeDefault = 0.2f;

	private const float maxEdgeDistance = 0.25f;

	private const float topEdgeDistance = 0.12f;

	public TacticsSnow Snow;

	public ObjectHighlightEffect HighlightEffect;

	public ScreenBlurEffect CameraBlur;

	[SerializeField]
	private TacticsRoomShadowManager RoomShadow;

	public bool DoingIntro { get; private set; }

	public bool DoingOutro { get; private set; }

	private Vector2 prevPos;

	private bool panningWasDisabled;

	private Transform taregtToKeepInView;

	private Vector3 followVelocity;

	/// <summary>
	/// Panning counts only while the drag input is held and no follow or keep-in-view target
	/// overrides free movement.
	/// </summary>
	public bool IsPanning => ForcePanning && targetFollow == null && taregtToKeepInView == null;

	public bool ForcePanning
	{
		get
		{
			// Mouse panning needs the cursor over the map and the input manager allowing player
			// action.
			if (battle.TacticsUI.CursorOnMap && Input.GetKey(MousePanningKey))
			{
				return battle.InputManager.CanPlayerAct;
			}
			return false;
		}
	}

	public void Initialize(Battle battle)
	{
		this.battle = battle;
		cachedTransform = base.transform;
		// Casts the camera's forward ray onto the y = 0 plane. lookOffset points from that ground
		// hit back to the camera, so any ground point plus lookOffset is a camera position that
		// looks at that point.
		Vector3 forward = cachedTransform.forward;
		Plane plane = new Plane(Vector3.up, 0f);
		float enter;
		plane.Raycast(new Ray(cachedTransform.position, forward), out enter);
		lookOffset = -forward * enter;
		// The bounds span the grid size times 1.4, plus a margin of PaddingAroundTheGrid·1.4 on
		// each side. With padding 5 and a 10×10 grid, the ground point is clamped to [-7, 21] on x
		// and z.
		float num = 1.4f * (float)PaddingAroundTheGrid;
		limitMin = new Vector2(0f - num, 0f - num);
		limitMax = new Vector2((float)battle.grid.gridSizeX * 1.4f, (float)battle.grid.gridSizeY * 1.4f) + new Vector2(num, num);
		// All zoom factors multiply this size, so it must be captured before any zoom change.
		defaultCameraSize = GameCamera.orthographicSize;
		RoomShadow.Initialize(battle);
	}

	public void SetTargetImmediate(Transform target, Vector2 offsetScreenSpace)
	{
		SetOffset(offsetScreenSpace);
		// Jumps without smoothing and leaves targetFollow and followVelocity as they were.
		base.transform.position = GetCameraTargetPosition(target.position, limit: true);
	}

	public void SetTarget(Transform target, Transform additionalTarget, float additionalTargetWeight, Vector2 offsetScreenSpace, bool autoReset, System.Action callback = null, float smoothTimeOverride = 0f)
	{
		this.additionalTarget = additionalTarget;
		this.additionalTargetWeight = additionalTargetWeight;
		targetFollow = target;
		SetOffset(offsetScreenSpace);
		autoResetTarget = autoReset;
		reachTargetCallback = callback;
		this.smoothTimeOverride = smoothTimeOverride;
		// Starting a follow clears keep-in-view, so once the follow auto-resets the camera falls
		// back to free movement.
		ResetKeepInViewTarget();
	}

	public void SetTarget(Transform target, Vector2 offsetScreenSpace, bool autoReset = false, System.Action callback = null, float smoothTimeOverride = 0f)
	{
		additionalTarget = null;
		targetFollow = target;
		SetOffset(offsetScreenSpace);
		autoResetTarget = autoReset;
		reachTargetCallback = callback;
		this.smoothTimeOverride = smoothTimeOverride;
		ResetKeepInViewTarget();
	}

	public void ResetTarget()
	{
		additionalTarget = null;
		targetFollow = null;
		// Zeroing the velocity stops SmoothDamp from carrying momentum into the next follow.
		followVelocity = Vector3.zero;
		smoothTimeOverride = 0f;
	}

	public void KeepInView(Transform target)
	{
		taregtToKeepInView = target;
	}

	public void ResetKeepInViewTarget()
	{
		taregtToKeepInView = null;
	}

	public void InitializeIntro(Vector3 start, float snowRate)
	{
		DoingIntro = true;
		SetOffset(Vector2.zero);
		base.transform.position = GetCameraTargetPosition(start, limit: true);
		// The intro starts at maximum zoom and maximum shadow distance; IntroCoroutine eases both
		// back.
		GameCamera.orthographicSize = MaxZoomFactor * defaultCameraSize;
		QualitySettings.shadowDistance = MaxShadowDistance;
		Snow.Rate = snowRate;
	}

	public IEnumerator IntroCoroutine(Vector3 start, Vector3 end, float snowRate, float introDuration, System.Action callback)
	{
		start = GetCameraTargetPosition(start);
		end = GetCameraTargetPosition(end);
		float time = 0f;
		while (time < introDuration)
		{
			float num = time / introDuration;
			// Zoom holds at MaxZoomFactor for the first half and then smooth-steps to 1. At num
			// 0.75 the clamp gives 0.5, which yields 1.5 when MaxZoomFactor is 2.
			float num2 = Mathf.SmoothStep(MaxZoomFactor, 1f, Mathf.Clamp01((num - 0.5f) * 2f));
			GameCamera.orthographicSize = defaultCameraSize * num2;
			// Slerp treats both positions as vectors from the world origin, so the path arcs
			// instead of running straight.
			base.transform.position = Vector3.Slerp(start, end, num);
			Snow.Rate = Mathf.Lerp(1f, 0.15f, num) * snowRate;
			// The yield comes before time advances, so the first frame renders at t = 0. The exact
			// end state is set after the loop.
			yield return null;
			time += Time.deltaTime;
		}
		base.transform.position = end;
		GameCamera.orthographicSize = defaultCameraSize;
		QualitySettings.shadowDistance = MinShadowDistance;
		DoingIntro = false;
		// The callback runs only after the final position, size and shadow distance are applied
		// and DoingIntro is false.
		callback();
	}

	public IEnumerator OutroCoroutine(float duration, float snowRate)
	{
		DoingOutro = true;
		float time = 0f;
		float maxZoom = 1.5f;
		while (time < duration)
		{
			float t = time / duration;
			float num = Mathf.SmoothStep(1f, maxZoom, t);
			GameCamera.orthographicSize = defaultCameraSize * num;
			// Snow ramps from 0.15 to full rate over the first quarter of the outro; t = 0.125
			// gives a factor of 0.575.
			Snow.Rate = Mathf.Lerp(0.15f, 1f, Mathf.Clamp01(t * 4f)) * snowRate;
			yield return null;
			time += Time.deltaTime;
		}
		// The size stays at 1.5× default while the zoom field is left untouched, so UpdateZoom
		// rewrites the size only once zoom itself changes.
		GameCamera.orthographicSize = defaultCameraSize * maxZoom;
		QualitySettings.shadowDistance = MinShadowDistance;
		DoingOutro = false;
	}

	private void Update()
	{
		// Skipping both updates during the intro or outro keeps them from fighting the coroutines
		// over position and size.
		if (!DoingIntro && !DoingOutro)
		{
			CameraUpdate();
			UpdateZoom();
		}
	}

	private void UpdateZoom()
	{
		float num = zoom;
		float num2 = zoom;
		// Normal mode eases zoom at a capped rate, while sniper mode sets it directly.
		if (SniperZoomLevel == 0f)
		{
			if (IsZoomedOut)
			{
				num2 = MaxZoomFactor;
			}
			else
			{
				num2 = 1f;
			}
			float num3 = num2 - num;
			float num4 = ((num3 > 0f) ? ZoomOutSpeed : ZoomInSpeed);
			// The step is limited to speed·deltaTime. At 5 per second and 60 fps, zoom moves about
			// 0.083 per frame and goes from 1 to 2 in 0.2 s.
			num3 = Mathf.Clamp(num3, (0f - num4) * Time.deltaTime, num4 * Time.deltaTime);
			zoom = Mathf.Clamp(zoom + num3, 0f, MaxZoomFactor);
		}
		else
		{
			// SniperZoomLevel 1 gives 0.75 and 0.5 gives 0.875, with no easing.
			zoom = Mathf.Lerp(1f, 0.75f, SniperZoomLevel);
		}
		// Size and shadow distance are written only when zoom changed this frame.
		if (zoom != num)
		{
			GameCamera.orthographicSize = defaultCameraSize * zoom;
			// Zoom 1 maps to MinShadowDistance and MaxZoomFactor to MaxShadowDistance; with 35, 50
			// and factor 2, zoom 1.5 gives 42.5. Mathf.Lerp clamps t, so sniper zoom below 1 stays
			// at the minimum.
			QualitySettings.shadowDistance = Mathf.Lerp(MinShadowDistance, MaxShadowDistance, (zoom - 1f) / (MaxZoomFactor - 1f));
		}
	}

	private void CameraUpdate()
	{
		if (targetFollow != null)
		{
			// The flag makes GetMouseDeltaPosition restart from the current cursor, so the camera
			// does not jump when free movement resumes.
			panningWasDisabled = true;
			FollowTarget();
		}
		else if (taregtToKeepInView != null)
		{
			panningWasDisabled = true;
			FollowTargetInView();
		}
		else
		{
			Move();
		}
	}

	public Vector2 GamepadInput => new Vector2(InputManager.GetAxis(InputActions.CameraHorizontal), InputManager.GetAxis(InputActions.CameraVertical));

	private Vector2 MouseInput => Input.mousePosition;

	private Vector2 MouseAxis => new Vector2(Input.GetAxisRaw("Mouse X"), Input.GetAxisRaw("Mouse Y"));

	private void Move()
	{
		if (!InputEnabled)
		{
			return;
		}
		Vector3 vector = new Vector3(GamepadInput.x, 0f, GamepadInput.y);
		vector *= GamepadPanSpeed;
		// The sideways gamepad component is scaled by how steeply the camera looks down; a 60°
		// downward pitch scales it by about 0.87.
		vector.x *= Mathf.Abs(cachedTransform.forward.y);
		vector *= Time.deltaTime;
		// Rotating by yaw only turns input into a world direction along the ground relative to the
		// camera heading. Converting it back to local space lets Translate in Self space move
		// horizontally whatever the pitch.
		vector = Quaternion.Euler(new Vector3(0f, base.transform.eulerAngles.y, 0f)) * vector;
		vector = cachedTransform.InverseTransformDirection(vector);
		cachedTransform.Translate(vector, Space.Self);
		if (UseScreenEdgeInput)
		{
			vector = default(Vector3);
			// The four strips are left, right, top and bottom, each screenEdgeBorder pixels deep.
			// In corners an x strip and a z strip both match, so the camera moves diagonally.
			// Where strips overlap on a small screen, left wins over right and top wins over
			// bottom.
			Rect rect = new Rect(0f, 0f, screenEdgeBorder, Screen.height);
			Rect rect2 = new Rect((float)Screen.width - screenEdgeBorder, 0f, screenEdgeBorder, Screen.height);
			Rect rect3 = new Rect(0f, (float)Screen.height - screenEdgeBorder, Screen.width, screenEdgeBorder);
			Rect rect4 = new Rect(0f, 0f, Screen.width, screenEdgeBorder);
			vector.x = ((rect.Contains(MouseInput) ? (-1) : (rect2.Contains(MouseInput) ? 1 : 0)));
			vector.z = ((rect3.Contains(MouseInput) ? 1 : (rect4.Contains(MouseInput) ? (-1) : 0)));
			vector *= screenEdgeMovementSpeed;
			vector *= Time.deltaTime;
			vector = Quaternion.Euler(new Vector3(0f, base.transform.eulerAngles.y, 0f)) * vector;
			vector = cachedTransform.InverseTransformDirection(vector);
			cachedTransform.Translate(vector, Space.Self);
		}
		// The delta is read every frame, even without the drag key, so prevPos stays current.
		Vector2 mouseDeltaPosition = GetMouseDeltaPosition();
		if (battle.TacticsUI.CursorOnMap && Input.GetKey(MousePanningKey) && mouseDeltaPosition != Vector2.zero)
		{
			Vector3 vector2 = new Vector3(mouseDeltaPosition.x, 0f, mouseDeltaPosition.y);
			// Dividing by the sine of the pitch keeps a ground point under the dragged cursor.
			vector2.z *= 1f / Mathf.Abs(Mathf.Sin(base.transform.eulerAngles.x * Mathf.Deg2Rad));
			vector2 = Quaternion.Euler(new Vector3(0f, base.transform.eulerAngles.y, 0f)) * vector2;
			vector2 = cachedTransform.InverseTransformDirection(vector2);
			cachedTransform.Translate(vector2, Space.Self);
		}
		// Clamping after all three inputs keeps the ground point inside the grid bounds.
		cachedTransform.position = LimitPosition(cachedTransform.position);
	}

	private void FollowTarget()
	{
		Vector3 cameraTargetPosition = GetCameraTargetPosition(targetFollow.position);
		if (additionalTarget != null)
		{
			Vector3 cameraTargetPosition2 = GetCameraTargetPosition(additionalTarget.position);
			// A weight of 0 frames the main target, 1 the additional one, and 0.5 the midpoint
			// between them.
			cameraTargetPosition = Vector3.Lerp(cameraTargetPosition, cameraTargetPosition2, additionalTargetWeight);
		}
		Vector3 position = cachedTransform.position;
		// An override of zero means the default smooth time of 0.2 s.
		float smoothTime = ((smoothTimeOverride == 0f) ? 0.2f : smoothTimeOverride);
		Vector3 vector = Vector3.SmoothDamp(position, cameraTargetPosition, ref followVelocity, smoothTime, followingSpeed, Time.deltaTime);
		// Arrival counts at 0.01 units, or within 2 units while the player drags, so a drag ends
		// an auto-reset follow early.
		if (Vector3.Distance(vector, cameraTargetPosition) < 0.01f || (ForcePanning && Vector3.Distance(vector, cameraTargetPosition) < 2f))
		{
			if (autoResetTarget)
			{
				// While the player drags, the position is not snapped to the exact target.
				if (!ForcePanning)
				{
					vector = cameraTargetPosition;
				}
				targetFollow = null;
				followVelocity = Vector2.zero;
			}
			if (reachTargetCallback != null)
			{
				// The field is cleared before the call, so a callback that calls SetTarget with a
				// new callback keeps the new one.
				System.Action action = reachTargetCallback;
				reachTargetCallback = null;
				action();
			}
		}
		cachedTransform.position = vector;
	}

	private void FollowTargetInView()
	{
		Vector3 vector = GameCamera.WorldToViewportPoint(taregtToKeepInView.position);
		// Gives the smallest viewport distance to any edge, with the top edge moved to 0.88. The
		// value is negative when the target is off screen.
		float num = Mathf.Min(vector.x, 1f - vector.x, vector.y, 0.88f - vector.y);
		if (num < 0.25f)
		{
			Vector3 cameraTargetPosition = GetCameraTargetPosition(taregtToKeepInView.position);
			Vector3 position = cachedTransform.position;
			// Speed rises quadratically as the target nears and passes the edge. Distance 0.125
			// gives factor 0.5 and a max speed of 0.25·followingSpeed; at -0.25 or beyond it
			// reaches 4·followingSpeed.
			float num2 = 1f - Mathf.Clamp(num / 0.25f, -1f, 1f);
			float maxSpeed = followingSpeed * num2 * num2;
			float followSmoothTime = GetFollowSmoothTime(num);
			// Unscaled delta time keeps this mode moving when Time.timeScale is slowed or zero.
			Vector3 position2 = Vector3.SmoothDamp(position, cameraTargetPosition, ref followVelocity, followSmoothTime, maxSpeed, Time.unscaledDeltaTime);
			cachedTransform.position = position2;
		}
	}

	private float GetFollowSmoothTime(float edgeDistance)
	{
		edgeDistance = Mathf.Clamp(edgeDistance, -0.25f, 0.25f);
		// Maps edge distance -0.25..0.25 to a smooth time of 0.1..1 s; distance 0 gives 0.55 s, so
		// a target further outside is caught faster.
		float t = (edgeDistance + 0.25f) / 0.5f;
		return Mathf.Lerp(0.1f, 1f, t);
	}

	private Vector3 GetCameraTargetPosition(Vector3 objectPos, bool limit = true)
	{
		Vector3 result = objectPos;
		// The object's height is dropped so the target is framed by its ground point.
		result.y = 0f;
		result += lookOffset + offset;
		if (limit)
		{
			result = LimitPosition(result);
		}
		return result;
	}

	private void SetOffset(Vector2 offsetScreenSpace)
	{
		// orthographicSize·2 is the view height in world units, so an offset of (0.5, 0) moves the
		// camera half the view height along its right axis.
		offsetScreenSpace *= GameCamera.orthographicSize * 2f;
		offset = base.transform.right * offsetScreenSpace.x + base.transform.up * offsetScreenSpace.y;
		// Flattening keeps the camera height fixed; the up-axis part survives only as its
		// ground-plane component.
		offset.y = 0f;
	}

	private Vector3 LimitPosition(Vector3 pos)
	{
		// The clamp applies to the ground point the camera looks at, not to the camera position
		// itself.
		pos -= lookOffset;
		pos = new Vector3(Mathf.Clamp(pos.x, limitMin.x, limitMax.x), pos.y, Mathf.Clamp(pos.z, limitMin.y, limitMax.y));
		return pos + lookOffset;
	}

	private Vector2 GetMouseDeltaPosition()
	{
		// After a follow or keep-in-view, prevPos restarts at the cursor so the first delta is
		// zero.
		if (panningWasDisabled)
		{
			prevPos = GetMouesPositionInUnits();
		}
		panningWasDisabled = false;
		Vector2 mouesPositionInUnits = GetMouesPositionInUnits();
		// Previous minus current means dragging the cursor right yields negative x, so the view
		// moves with the cursor.
		Vector2 result = prevPos - mouesPositionInUnits;
		prevPos = mouesPositionInUnits;
		return result;
	}

	private Vector2 GetMouesPositionInUnits()
	{
		Vector2 mouseInput = MouseInput;
		// Both axes divide by pixelHeight, giving world units at the current zoom. With size 5 and
		// a 1080-pixel height, 108 pixels are 1 unit.
		return new Vector2
		{
			x = GameCamera.orthographicSize * 2f * (mouseInput.x / (float)GameCamera.pixelHeight),
			y = GameCamera.orthographicSize * 2f * (mouseInput.y / (float)GameCamera.pixelHeight)
		};
	}
}
