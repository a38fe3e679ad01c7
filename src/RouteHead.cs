/*
 * Moves and turns the car marker at the head of a route. Show resets the marker at a position
 * facing 180 degrees and applies day-specific visuals. SetPosition sets the headlights by
 * direction and day, then calls UpdateHeading, which either snaps to the position or trails it at
 * FollowDistance while turning at most MaxRotation degrees per second. Hide plays the hide
 * animation and deactivates the object half a second later unless Show cancels it. LastPosition
 * publishes the world position after each move.
 */
using UnityEngine;
using UnityEngine.UI;

public class RouteHead : MonoBehaviour
{
	[SerializeField]
	private Transform Root;

	[SerializeField]
	private GameObject PoliceCar;

	[SerializeField]
	private Image Node;

	[SerializeField]
	private GameObject LightObject;

	[SerializeField]
	private Animator Animator;

	[SerializeField]
	private Animator HeadLightAnimator;

	[SerializeField]
	private float FollowDistance = 0.12f;

	[SerializeField]
	private float MaxRotation = 180f;

	private static int IsVisibleHash = Animator.StringToHash("IsVisible");

	private static int IsOnHash = Animator.StringToHash("IsOn");

	private bool firstTime = true;

	private Vector3? previousTowardsTarget;

	private float previousAngle = 180f;

	private bool isVisible;

	private bool wasGoingBack;

	public static Vector3? LastPosition { get; set; }

	public void SetPosition(Vector3 position, Vector3 target, bool goingBack)
	{
		// Lights go off when heading back, and on day 1 in every case.
		if (goingBack)
		{
			HideLights();
		}
		else if (GameManager.State.Day != 1)
		{
			ShowLights();
		}
		else
		{
			HideLights();
		}
		UpdateHeading(position, target, goingBack);
	}

	public void Show(Vector3 position)
	{
		// Repeated Show calls do nothing while visible; Hide clears the flag.
		if (isVisible)
		{
			return;
		}
		if (PoliceCar != null)
		{
			PoliceCar.SetActive(GameManager.State.Day != 1);
		}
		// Day 0 swaps the image glow for the child light. Day 1 shows the node and blacks out both
		// lights. Other days keep the prefab settings.
		if (GameManager.State.Day == 0)
		{
			LightObject.GetComponent<Image>().enabled = false;
			LightObject.transform.GetChild(0).GetComponent<Light>().enabled = true;
		}
		else if (GameManager.State.Day == 1)
		{
			Node.gameObject.SetActive(value: true);
			LightObject.GetComponent<Image>().color = new Color(0f, 0f, 0f);
			LightObject.transform.GetChild(0).GetComponent<Light>().color = new Color(0f, 0f, 0f);
		}
		base.transform.localPosition = position;
		LastPosition = base.transform.position;
		Root.localRotation = Quaternion.Euler(0f, 0f, 180f);
		previousAngle = 180f;
		// Without this, a DisableMethod still pending from an earlier Hide would switch the object
		// off after it was shown again.
		CancelInvoke("DisableMethod");
		isVisible = true;
		base.gameObject.SetActive(value: true);
		Animator.SetBool(IsVisibleHash, value: true);
		HeadLightAnimator.SetBool(IsOnHash, value: true);
		if (GameManager.State.Day != 1)
		{
			ShowLights();
		}
		else
		{
			HideLights();
		}
		// Makes the next UpdateHeading snap instead of trail.
		firstTime = true;
		wasGoingBack = false;
	}

	public void Hide()
	{
		if (isVisible)
		{
			isVisible = false;
			Animator.SetBool(IsVisibleHash, value: false);
			Invoke("DisableMethod", 0.5f);
			HideLights();
		}
	}

	private void UpdateHeading(Vector2 position, Vector2 target, bool goingBack)
	{
		// Nothing moves while the x scale is below float.Epsilon, which includes zero and negative
		// scales.
		if (!(base.transform.localScale.x < float.Epsilon))
		{
			// The first update after Show, and every update on day 1, snaps to the position and
			// faces the target directly.
			if (firstTime || GameManager.State.Day == 1)
			{
				firstTime = false;
				base.transform.localPosition = position;
				LastPosition = base.transform.position;
				Vector2 vector = target - position;
				previousAngle = GetAngle(vector);
				Root.localRotation = GetRotation(previousAngle);
				return;
			}
			// A change of direction only snaps the heading toward the target, without moving.
			if (wasGoingBack != goingBack)
			{
				wasGoingBack = goingBack;
				Vector2 vector2 = target - position;
				previousAngle = GetAngle(vector2);
				Root.localRotation = GetRotation(previousAngle);
				return;
			}
			Vector2 vector3 = base.transform.localPosition;
			Vector2 vector4 = position - vector3;
			float magnitude = vector4.magnitude;
			// Within FollowDistance the marker stays put. Otherwise it moves until it is
			// FollowDistance behind: with 0.12 and a gap of 0.5, it moves 0.38. At MaxRotation 180
			// and 60 frames per second, it turns at most 3 degrees per frame, the short way round.
			if (!(magnitude < FollowDistance))
			{
				Vector2 vector5 = vector4 / magnitude;
				Vector2 vector6 = vector5 * (magnitude - FollowDistance);
				base.transform.localPosition = vector3 + vector6;
				LastPosition = base.transform.position;
				float num = GetAngle(vector5);
				num = Mathf.MoveTowardsAngle(previousAngle, num, MaxRotation * Time.deltaTime);
				Root.localRotation = GetRotation(num);
				previousAngle = num;
			}
		}
	}

	private float GetAngle(Vector2 direction)
	{
		// Degrees from +x, counterclockwise positive, in the range −180 to 180.
		return Vector2.SignedAngle(Vector2.right, direction);
	}

	private Quaternion GetRotation(float angle)
	{
		return Quaternion.Euler(0f, 0f, angle);
	}

	private void ShowLights()
	{
		// Headlights need FX quality 2 or above, and below that they are deactivated. The on flag
		// is set here only when reactivating the object.
		if (GameSettings.Current.FXQuality >= 2)
		{
			if (!HeadLightAnimator.gameObject.activeSelf)
			{
				HeadLightAnimator.gameObject.SetActive(value: true);
				HeadLightAnimator.SetBool(IsOnHash, true);
			}
		}
		else
		{
			HeadLightAnimator.gameObject.SetActive(value: false);
		}
	}

	private void HideLights()
	{
		// The light object stays active; only the animator flag is cleared.
		if (HeadLightAnimator.gameObject.activeSelf)
		{
			HeadLightAnimator.SetBool(IsOnHash, false);
		}
	}

	/// <summary>
	/// Invoked 0.5 s after Hide, once the hide animation has had time to play.
	/// </summary>
	private void DisableMethod()
	{
		isVisible = false;
		base.gameObject.SetActive(value: false);
	}
}
