/*
 * Runs the torture scene for one gang member. Show stores the member, opens the window and loads
 * the chosen location prefab through ChangeLocation; OnOpen starts TortureCoroutine, pauses music
 * and loops a background sound. TortureCoroutine waits for locationIsReady, fades in, then loops.
 * Each round it ends with DeathCoroutine at zero health or with a confession message once
 * TortureSucessful is set; otherwise it enables the options and waits on waitingForAction. A
 * pressed option reaches OnTortureUsed, whose UseTortureCoroutine applies and animates the stats
 * and then clears waitingForAction. Every ending goes through ShowGangScreenCoroutine, and OnClose
 * restores music and runs closeCallback.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GangTortureScreen : BaseWindowSingleton<GangTortureScreen>
{
	[SerializeField]
	private RectTransform StatsTransform;

	[SerializeField]
	private Animator StatsAnimator;

	[SerializeField]
	private Image Portrait;

	[SerializeField]
	private WillBar WP;

	[SerializeField]
	private HealthBar HP;

	[SerializeField]
	private AudioSource SoundOutput;

	[SerializeField]
	private Button StopTortureButton;

	[SerializeField]
	private Button ChangePlaceButton;

	[SerializeField]
	private Button DossierButton;

	[SerializeField]
	private TextMeshProUGUI FirstName;

	[SerializeField]
	private TextMeshProUGUI LastName;

	[SerializeField]
	private GameObject Root;

	[NonSerialized]
	private GangMember gangMember;

	private float statsYPosition;

	/// <summary>
	/// Kept so the location window can mark the current place and the death message key can name
	/// it.
	/// </summary>
	private GangTortureLocations currentLocation;

	private Action closeCallback;

	private AudioSource backgroundSound;

	/// <summary>
	/// Set before TortureCoroutine waits and cleared when a torture sequence finishes, which lets
	/// the loop run its next round.
	/// </summary>
	private bool waitingForAction;

	/// <summary>
	/// False while a location prefab loads; TortureCoroutine holds until ChangeLocation sets it.
	/// </summary>
	private bool locationIsReady;

	private GameObject locationInstance;

	private Animator backgroundAnimator;

	private TortureButtonManager buttonManager;

	public void Show(GangMember gangMember, GangTortureLocations location, bool disableButtons = false, Action closeCallback = null)
	{
		this.gangMember = gangMember;
		this.closeCallback = closeCallback;
		Open();
		// No fade here, because TortureCoroutine fades the scene in once the location has loaded.
		StartCoroutine(ChangeLocation(location, shouldFade: false));
		DossierButton.gameObject.SetActive(gangMember.DossierBought);
		StopTortureButton.gameObject.SetActive(!disableButtons);
		ChangePlaceButton.gameObject.SetActive(!disableButtons);
		FirstName.text = gangMember.FirstName;
		LastName.text = gangMember.LastName;
		Portrait.sprite = gangMember.Portrait;
		BaseWindowSingleton<GangInterrogationDossier>.Instance.Initialize(gangMember);
	}

	protected override void OnOpen()
	{
		StartCoroutine(TortureCoroutine());
		// The base Y is recorded on opening so ShakeStats always returns the stats panel to the
		// same spot.
		statsYPosition = StatsTransform.localPosition.y;
		MusicManager.Instance.PauseMusic();
		backgroundSound = SoundEffectManager.PlaySound("Tortures_Background", loop: true, deletePrevious: false);
		backgroundSound.loop = true;
	}

	private IEnumerator TortureCoroutine()
	{
		yield return new WaitUntil(() => locationIsReady);
		ScreenFade.FadeIn();
		yield return new WaitForSeconds(0.5f);
		StatsAnimator.SetBool("IsVisible", value: true);
		yield return new WaitForSeconds(0.5f);
		while (true)
		{
			// Death is checked before confession, so a member at 0 health ends in DeathCoroutine
			// even if TortureSucessful is also set.
			if (gangMember.Health <= 0)
			{
				StartCoroutine(DeathCoroutine());
				yield break;
			}
			if (gangMember.TortureSucessful)
			{
				string text;
				if (gangMember.IsFakeGangMember)
				{
					// Fake members get a message whose key is their gang id followed by
					// _TortureConfessionMessage.
					text = TextDatabase.Localize(gangMember.GangId + "_TortureConfessionMessage");
				}
				else
				{
					text = TextDatabase.Localize("TortureConfessionMessage");
				}
				BaseWindowSingleton<TortureMessageWindow>.Instance.Show(string.Empty, gangMember.FirstName, gangMember.LastName, text, gangMember.PortraitTortured, delegate
				{
					StartCoroutine(ShowGangScreenCoroutine(successfull: true));
				});
				yield break;
			}
			buttonManager.EnableOptions();
			waitingForAction = true;
			// Holds until UseTortureCoroutine clears waitingForAction; the loop then rechecks
			// death and confession.
			yield return new WaitWhile(() => waitingForAction);
		}
	}

	private void OnTortureUsed(TortureOption torture)
	{
		// Options are disabled at once so that another press cannot start a second sequence.
		buttonManager.DisableOptions();
		StartCoroutine(UseTortureCoroutine(torture));
	}

	private IEnumerator UseTortureCoroutine(TortureOption torture)
	{
		EnableButtons(enable: false);
		backgroundAnimator.SetTrigger("Shock");
		SoundOutput.PlayOneShot(torture.Sound);
		VibrationManager.PlayVibration(VibrationTypes.HighFrequency);
		// Shock, sound and vibration play first. Screams start after 1 s, and the stats change 1 s
		// after that.
		yield return new WaitForSeconds(1f);
		if (gangMember.Gender == GenderTypes.Male)
		{
			SoundEffectManager.PlaySound("Tortures_MaleScreaming", loop: true, deletePrevious: true);
		}
		else
		{
			SoundEffectManager.PlaySound("Tortures_FemaleScreaming", loop: true, deletePrevious: true);
		}
		yield return new WaitForSeconds(1f);
		// The member's values change first; the 0.4 s wait lets the shake begin before the HP and
		// WP bars update.
		UseTorture(torture);
		StartCoroutine(ShakeStats());
		yield return new WaitForSeconds(0.4f);
		HP.ChangeHealth(gangMember.Health);
		WP.ChangeWill(gangMember.Will);
		yield return new WaitForSeconds(1f);
		yield return new WaitForSeconds(1f);
		// Waits until this window has focus again and the torture sound has ended before showing
		// the reply or starting the next round.
		yield return new WaitUntil(() => BaseWindowSingleton<GangTortureScreen>.Instance.HasFocus && !SoundOutput.isPlaying);
		string reply = torture.Reply;
		// A reply is shown once per TortureOption; ReplyShown is set only when the message window
		// closes.
		if (!string.IsNullOrEmpty(reply) && !torture.ReplyShown)
		{
			BaseWindowSingleton<TortureMessageWindow>.Instance.Show(string.Empty, gangMember.FirstName, gangMember.LastName, reply, gangMember.PortraitWillUp, delegate
			{
				torture.ReplyShown = true;
				EnableButtons(enable: true);
				waitingForAction = false;
			});
		}
		else
		{
			EnableButtons(enable: true);
			waitingForAction = false;
		}
	}

	private void UseTorture(TortureOption torture)
	{
		// Example: Health 2 with torture.HP of -3 gives -1, which is clamped to 0. Will is kept
		// within 0..7 the same way.
		gangMember.Health += torture.HP;
		gangMember.Health = Mathf.Clamp(gangMember.Health, 0, 5);
		gangMember.Will += torture.WP;
		gangMember.Will = Mathf.Clamp(gangMember.Will, 0, 7);
		// A real member who reaches 0 health closes their gang right away, before the death
		// message appears.
		if (gangMember.Health == 0 && !gangMember.IsFakeGangMember)
		{
			gangMember.Gang.Close();
		}
	}

	public void StopTorture()
	{
		BaseWindowSingleton<ConfirmationWindow>.Instance.Show(TextDatabase.Localize("StopTorture"), TextDatabase.Localize("StopTortureConfirmationMessage"), delegate(bool agree)
		{
			if (agree)
			{
				StartCoroutine(ShowGangScreenCoroutine(successfull: false));
			}
		});
	}

	public void ChangeLocation()
	{
		BaseWindowSingleton<TortureSelectLocationWindow>.Instance.Show(gangMember, currentLocation, delegate(GangTortureLocations location)
		{
			StartCoroutine(ChangeLocation(location, shouldFade: true));
		}, delegate
		{
			DossierButton.gameObject.SetActive(value: true);
			DossierButton.interactable = true;
		});
	}

	public void OpenDossier()
	{
		BaseWindowSingleton<GangInterrogationDossier>.Instance.Open();
	}

	private void EnableButtons(bool enable)
	{
		// A dead member keeps both buttons non-interactable whatever enable says.
		ChangePlaceButton.interactable = enable && !gangMember.IsDead;
		StopTortureButton.interactable = enable && !gangMember.IsDead;
	}

	private IEnumerator ChangeLocation(GangTortureLocations location, bool shouldFade)
	{
		EnableButtons(enable: false);
		locationIsReady = false;
		if (shouldFade)
		{
			ScreenFade.FadeOut();
		}
		// The half-second wait lets the fade-out cover the swap of prefabs.
		yield return new WaitForSeconds(0.5f);
		if (locationInstance != null)
		{
			UnityEngine.Object.Destroy(locationInstance);
		}
		// The request is yielded so that request.asset is read only after the coroutine resumes.
		AssetBundleLoadAssetOperation request = GameAssetBundleManager.LoadAsync<GameObject>(AssetCategory.Gangs, location.GetPath());
		yield return request;
		if (shouldFade)
		{
			ScreenFade.FadeIn();
		}
		locationInstance = UnityEngine.Object.Instantiate(request.asset as GameObject);
		// SetParent keeps world scale, so the scale is reset to one. Making it the first sibling
		// draws the location behind Root's other children.
		locationInstance.transform.SetParent(Root.transform);
		locationInstance.transform.SetAsFirstSibling();
		locationInstance.transform.localScale = Vector3.one;
		// The animator and button manager come from the new instance and replace those of the
		// destroyed one.
		backgroundAnimator = locationInstance.GetComponent<GangTortureLocation>().BackgroundAnimator;
		buttonManager = locationInstance.GetComponent<GangTortureLocation>().ButtonManager;
		buttonManager.Initialize(gangMember, OnTortureUsed);
		buttonManager.EnableOptions();
		EnableButtons(enable: true);
		currentLocation = location;
		locationIsReady = true;
	}

	private IEnumerator DeathCoroutine()
	{
		EnableButtons(enable: false);
		yield return new WaitForSeconds(1f);
		string title = TextDatabase.Localize("TortureDeadTitle");
		// The enum name is appended to the key; for example, Morgue gives
		// TortureDeadMessageMorgue.
		string message = TextDatabase.Localize("TortureDeadMessage" + currentLocation);
		BaseWindowSingleton<SimpleMessageWindow>.Instance.Show(title, string.Empty, message, delegate
		{
			StartCoroutine(ShowGangScreenCoroutine(successfull: false));
			EnableButtons(enable: true);
		});
	}

	/// <summary>
	/// Shared ending for confession, stopping and death. It fades out, closes this window, shows
	/// the gang screen for real members and fades back in.
	/// </summary>
	private IEnumerator ShowGangScreenCoroutine(bool successfull)
	{
		ScreenFade.FadeOut();
		yield return new WaitForSeconds(0.5f);
		Close();
		if (!gangMember.IsFakeGangMember)
		{
			BaseWindowSingleton<GangScreen>.Instance.Show(gangMember.Gang, null, successfull);
		}
		yield return new WaitForSeconds(0.5f);
		ScreenFade.FadeIn();
	}

	protected override void OnClose()
	{
		if (backgroundSound != null)
		{
			SoundEffectManager.FadeOut(backgroundSound);
			backgroundSound = null;
		}
		MusicManager.Instance.ResumeMusic();
		base.OnClose();
		// The callback runs only after the background sound has faded, music has resumed and the
		// base close has finished.
		closeCallback?.Invoke();
	}

	private IEnumerator ShakeStats()
	{
		float duration = 0.7f;
		float amplitude = 15f;
		float frequency = 50f;
		float t = 0f;
		// Starts from the recorded Y, so an earlier shake that was cut short cannot shift the base
		// position.
		Vector3 startPos = new Vector3(StatsTransform.localPosition.x, statsYPosition, StatsTransform.localPosition.z);
		while (t < 1f)
		{
			t += Time.deltaTime / duration;
			// sin(tπ) fades the 15-unit amplitude in and out and peaks at t = 0.5. sin(50t) gives
			// about eight oscillations over the 0.7 s.
			float offsetY = Mathf.Sin(t * Mathf.PI) * Mathf.Sin(t * frequency) * amplitude;
			StatsTransform.localPosition = startPos + new Vector3(0f, offsetY, 0f);
			yield return null;
		}
		// t overshoots 1 on the last frame, so Y is set back to the exact base.
		StatsTransform.localPosition = new Vector3(StatsTransform.localPosition.x, statsYPosition, StatsTransform.localPosition.z);
	}
}
