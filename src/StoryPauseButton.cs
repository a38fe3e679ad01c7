/*
 * Shows a pause overlay through an Animator bool when any configured action is pressed, when
 * XboxOneConnector.IsConstrained is true, or when the application pauses or resumes. It hides the
 * overlay on any button once half a second has passed. OnPause and OnResume report each change to
 * other code.
 */
using UnityEngine;
using UnityEngine.Events;

public class StoryPauseButton : MonoBehaviour
{
	private bool isEnabled = true;
	[SerializeField]
	private InputActions[] Actions = new InputActions[]
	{
		InputActions.Menu
	};

	[SerializeField]
	private UnityEvent OnPause;
	
	[SerializeField]
	private UnityEvent OnResume;

	private Animator animator;
	
	private bool isVisible;

	private int IsVisibleHash = Animator.StringToHash("IsVisible");

	private float visibleTime;

	public void Enable()
	{
		isEnabled = true;
		isVisible = false;
		animator.SetBool(IsVisibleHash, false);
	}

	public void Disable()
	{
		isEnabled = false;
		isVisible = false;
		animator.SetBool(IsVisibleHash, false);
	}

	private void Awake()
	{
		animator = GetComponent<Animator>();
		isEnabled = true;
		isVisible = false;
		animator.SetBool(IsVisibleHash, false);
	}

	private void Update()
	{
		if (!isEnabled)
		{
			return;
		}
		
		if (isVisible)
		{
			// Unscaled time keeps counting while Time.timeScale is zero; the 0.5 second guard
			// stops a press right after opening from closing the overlay.
			visibleTime += Time.unscaledDeltaTime;
			if (visibleTime > 0.5f && InputManager.AnyButtonDown)
			{
				Resume();
			}
		}
		else if (IsPressed || XboxOneConnector.IsConstrained)
		{
			Pause();
		}
	}

	private void Pause()
	{
		visibleTime = 0;
		isVisible = true;
		animator.SetBool(IsVisibleHash, true);
		OnPause.Invoke();
	}

	private void Resume()
	{
		visibleTime = 0;
		isVisible = false;
		animator.SetBool(IsVisibleHash, false);
		OnResume.Invoke();
	}

	/// <summary>
	/// Runs for both values of pause, so the overlay opens whenever the application pauses or
	/// resumes while the button is enabled.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (isEnabled)
		{
			Pause();
		}
	}
	
	private bool IsPressed
	{
		get
		{
			for (int i = 0; i < Actions.Length; i++)
			{
				if (InputManager.GetButtonDown(Actions[i]))
				{
					return true;
				}
			}

			return false;
		}
	}
}
