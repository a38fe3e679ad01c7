/*
 * Window that checks typed text against a fixed table. On a match it stores the paired id in
 * StreamerWindowActivator.StreamerCopId, plays a sound and closes. Pressing Return acts like a
 * click on the Enter button, including its pressed animation. The field is focused on open and
 * cleared on close.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StreamerPasswordWindow : BaseWindowSingleton<StreamerPasswordWindow>
{
	/// <summary>
	/// Each row pairs an accepted input in column 0 with the id returned for it in column 1.
	/// </summary>
	private string[,] passwords = new string[,]
	{
		{
			"STREAMER_PASSWORD_01",
			"COP0078"
		},
		{
			"STREAMER_PASSWORD_02",
			"COP0079"
		},
		{
			"STREAMER_PASSWORD_03",
			"COP0080"
		},
		{
			"STREAMER_PASSWORD_04",
			"COP0081"
		},
		{
			"STREAMER_PASSWORD_05",
			"COP0082"
		},
		{
			"STREAMER_PASSWORD_06",
			"COP0083"
		},
		{
			"STREAMER_PASSWORD_07",
			"COP0084"
		},
		{
			"STREAMER_PASSWORD_08",
			"COP0085"
		},
		{
			"STREAMER_PASSWORD_09",
			"COP0086"
		},
		{
			"STREAMER_PASSWORD_10",
			"COP0087"
		},
		{
			"STREAMER_PASSWORD_11",
			"COP0088"
		},
		{
			"STREAMER_PASSWORD_12",
			"COP0089"
		},
		{
			"STREAMER_PASSWORD_13",
			"COP0090"
		},
		{
			"STREAMER_PASSWORD_14",
			"COP0091"
		},
		{
			"STREAMER_PASSWORD_15",
			"COP0092"
		}
	};

	[SerializeField]
	private TMP_InputField InputField;

	[SerializeField]
	private Button EnterButton;

	public void Enter()
	{
		StreamerWindowActivator.StreamerCopId = CheckPassword();
		// A failed match also overwrites any earlier id with null and leaves the window open.
		if (StreamerWindowActivator.StreamerCopId != null)
		{
			SoundEffectManager.PlaySound("InfluencerUnlock", true, true);
			Close();
		}
	}

	protected override void OnOpen()
	{
		InputField.Select();
	}

	protected override void OnClose()
	{
		InputField.text = string.Empty;
	}

	protected override void Update()
	{
		base.Update();
		if (Input.GetKeyUp(KeyCode.Return))
		{
			PointerEventData eventData = new PointerEventData(EventSystem.current);
			EnterButton.OnPointerClick(eventData);
			EnterButton.animator.SetTrigger(EnterButton.animationTriggers.pressedTrigger);
			// After 0.1 seconds of real time the button returns to its normal animation state,
			// unless the window has been deactivated by then.
			this.InvokeActionRealtime(delegate
			{
				if (base.gameObject.activeInHierarchy)
				{
					EnterButton.animator.SetTrigger(EnterButton.animationTriggers.normalTrigger);
				}
			}, 0.1f);
		}
	}

	private string CheckPassword()
	{
		for (int i = 0; i < passwords.GetLength(0); i++)
		{
			// The comparison is exact and case-sensitive, and the first matching row wins.
			if (passwords[i, 0] == InputField.text)
			{
				return passwords[i, 1];
			}
		}
		return null;
	}
}
