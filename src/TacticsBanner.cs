/*
 * Shows full-screen tactics banners for the start of a turn, the enemy turn, defeat and victory,
 * each played by an Animator trigger. Each Show method marks the banner visible, stores a callback
 * and activates the object. The defeat and victory banners also load a sprite from the
 * TacticsShared asset category and play a sound, plus a vibration for the explosion variants.
 * OnAnimationEnded hides the banner and runs the stored callback. Only one callback is kept, so a
 * second Show before the animation ends replaces the first caller's callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TacticsBanner : MonoBehaviour
{
	[SerializeField] Animator Animator;
	[SerializeField] TextMeshProUGUI Turns;
	[SerializeField] TextMeshProUGUI Message;
	[SerializeField] Image DefeatImage;
	[SerializeField] Image VictoryImage;
	Action endCallback;

	public bool IsVisible { get; private set; }

	/// <summary>
	/// Only turn goes into the text, after the localized "TacticsTurn" label; for turn 3 the text
	/// reads that label, a space and "3".
	/// </summary>
	public void ShowTruns(int turn, int remaining, Action callback)
    {
        IsVisible = true;
        endCallback = callback;
		gameObject.SetActive(true);
		Turns.text = TextDatabase.Localize("TacticsTurn") + " " + turn;
        Animator.SetTrigger("ShowTurns");
    }

	public void ShowEnemyTurn(Action callback)
    {
        IsVisible = true;
        endCallback = callback;
		gameObject.SetActive(true);
        Animator.SetTrigger("ShowEnemy");
    }

	public void ShowDefeat(TacticsDefeats defeat, Action callback)
	{
        IsVisible = true;
		// Picks the defeat artwork; an unlisted defeat value throws here, before the callback is
		// stored or the object is activated.
		switch (defeat)
		{
			case TacticsDefeats.Generic:
				DefeatImage.sprite = GameAssetBundleManager.Load<Sprite>(AssetCategory.TacticsShared, "Defeat");
				break;
			case TacticsDefeats.ChurchBomb:
                DefeatImage.sprite = GameAssetBundleManager.Load<Sprite>(AssetCategory.TacticsShared, "ChurchExplosion");
				break;
			case TacticsDefeats.WarehhouseBomb:
                DefeatImage.sprite = GameAssetBundleManager.Load<Sprite>(AssetCategory.TacticsShared, "WarehouseExplosion");
				break;
			default:
				throw new Exception("Invalid defeat type: " + defeat);
		}
		endCallback = callback;
		gameObject.SetActive(true);

		Animator.SetTrigger("ShowDefeat");
		// Generic defeats get the plain defeat sound, while both bomb defeats get a big-hit
		// vibration and the explosion sound.
		if (defeat == TacticsDefeats.Generic)
		{
            SoundEffectManager.PlaySound("TacticsDefeat", false, false);
        }
		else
		{
            VibrationManager.PlayVibration(VibrationTypes.BigHit);
            SoundEffectManager.PlaySound("TacticsExplosion", false, false);
        }
	}

	public void ShowVictory(bool isCircus, Action callback)
    {
        IsVisible = true;
        endCallback = callback;
		gameObject.SetActive(true);
		// The circus case swaps in the explosion artwork and, below, the big-hit vibration and
		// circus explosion sound instead of the plain victory sound.
		VictoryImage.sprite = isCircus ? GameAssetBundleManager.Load<Sprite>(AssetCategory.TacticsShared, "CircusExplosion") : 
										 GameAssetBundleManager.Load<Sprite>(AssetCategory.TacticsShared, "Victory");
		Animator.SetTrigger("ShowVictory");
		if (isCircus)
		{
            VibrationManager.PlayVibration(VibrationTypes.BigHit);
            SoundEffectManager.PlaySound("TacticsCircusExplosion", false, false);
        }
		else
		{
            SoundEffectManager.PlaySound("TacticsVictory", false, false);
        }  
    }

    /// <summary>
    /// Hides the banner and hands control back to whoever called the last Show method.
    /// </summary>
    void OnAnimationEnded()
	{
		IsVisible = false;
		gameObject.SetActive(false);
		// The field is cleared before the invoke, so a callback that shows another banner can
		// store its own callback without it being wiped afterwards.
		var callback = this.endCallback;
		this.endCallback = null;
		callback?.Invoke();
	}
}
