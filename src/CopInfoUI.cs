/*
 * Fills the battle header for one cop: portrait, bleed-out status, skill and item icons, action
 * points and an animator bullet count. Fill sets the static parts directly and hands action points
 * to a coroutine that remembers the last cop shown. A refill for that same cop blinks between the
 * old and new values, while a different cop is shown at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cop info displayed at the top of the screen in battle.
/// </summary>
public class CopInfoUI : MonoBehaviour
{
    [SerializeField]
    private Image Portrait;

    [SerializeField]
    private UnitStatusIcon[] StatusIcons;

    [SerializeField]
    private Image[] Perks;

    [SerializeField]
    private Image[] Items;

    [SerializeField]
    private Image ActionPoints;

    [SerializeField]
    private Sprite[] ActionPointSprites;

    [SerializeField]
    private Animator BulletCount;

    static int BulletCountHash = Animator.StringToHash("Count");

    /// <summary>
    /// Cop handled by the last action-point coroutine that finished; when the next cop matches it,
    /// the blink animation runs.
    /// </summary>
    Cop tempCop;

    Coroutine actionPointsCoroutine;

    public void Fill(Cop cop)
    {
        Portrait.sprite = cop.EmployeeData.PortraitWide;

        // The first status icon shows turns left before bleeding out while that count is positive;
        // the second is hidden on every fill.
        if(cop.BloodlossTurnsTillDeath > 0)
            StatusIcons[0].Show(null, cop.BloodlossTurnsTillDeath);
        else
            StatusIcons[0].Hide();
        StatusIcons[1].Hide();

        for(int i = 0; i < Perks.Length; i++)
        {
            if(i < cop.Skills.Count)
            {
                Perks[i].enabled = true;
                Perks[i].sprite = TacticsDatabase.GetActionIcon(cop.Skills[i].GetAction());
                // The silent-shooter skill gets a dark tint once the cop has used the silencer.
                Perks[i].color = cop.Skills[i] == TacticsSkills.SilentShooter && cop.UsedSilencer ? new Color(0.25f, 0.21f, 0.21f) : Color.white;
            }
            else
                Perks[i].enabled = false;
        }

        for(int i = 0; i < Items.Length; i++)
        {
            if(i < cop.Items.Count)
            {
                Items[i].enabled = true;
                Items[i].sprite = TacticsDatabase.GetActionIcon(cop.Items[i].GetAction());
            }
            else
                Items[i].enabled = false;
        }

        UpdateActionPoints(cop);

        BulletCount.SetInteger(BulletCountHash, cop.NumBulletsInGun);
    }

    void UpdateActionPoints(Cop cop)
    {
        IEnumerator updateCoroutine = UpdateActionPointsCoroutine(cop);
        // Stopping the previous coroutine keeps a single animation writing the image.
        if(actionPointsCoroutine != null)
            StopCoroutine(actionPointsCoroutine);
        actionPointsCoroutine = StartCoroutine(updateCoroutine);
    }

    /// <summary>
    /// Coroutine for updating action points info.
    /// </summary>
    IEnumerator UpdateActionPointsCoroutine(Cop cop)
    {
        // Clamped to the sprite count: with three sprites, five points display as three.
        int points = Mathf.Clamp(cop.ActionPoints, 0, ActionPointSprites.Length);

        // Action points are zero.
        if(points == 0)
        {
            // Zero for the same cop blinks the image off and on twice over 0.8 s and leaves it
            // hidden.
            if(cop == tempCop)
            {
                // Animate
                ActionPoints.enabled = false;
                yield return new WaitForSeconds(0.2f);
                ActionPoints.enabled = true;
                yield return new WaitForSeconds(0.2f);
                ActionPoints.enabled = false;
                yield return new WaitForSeconds(0.2f);
                ActionPoints.enabled = true;
                yield return new WaitForSeconds(0.2f);
                ActionPoints.enabled = false;
            }
            else
                ActionPoints.enabled = false;
            cop.PrevActionPoints = points;
            tempCop = cop;
            yield break;
        }
        else
            ActionPoints.enabled = true;

        // Alternates the new and previous counts at 0.2 s steps: going from 3 to 2 shows 2, 3, 2,
        // 3, 2.
        if(cop == tempCop)
        {
            // Animate
            SetActionPoints(points);
            yield return new WaitForSeconds(0.2f);
            SetActionPoints(cop.PrevActionPoints);
            yield return new WaitForSeconds(0.2f);
            SetActionPoints(points);
            yield return new WaitForSeconds(0.2f);
            SetActionPoints(cop.PrevActionPoints);
            yield return new WaitForSeconds(0.2f);
            SetActionPoints(points);
        }
        else
            SetActionPoints(points);
        // Stored on the cop, so each cop keeps its own previous value for the next blink.
        cop.PrevActionPoints = points;
        tempCop = cop;
        yield break;
    }

    void SetActionPoints(int actionPoints)
    {
        int clamped = Mathf.Clamp(actionPoints, 0, ActionPointSprites.Length);
        if(clamped == 0)
            ActionPoints.enabled = false;
        else
        {
            ActionPoints.enabled = true;
            // One point uses index 0.
            ActionPoints.sprite = ActionPointSprites[clamped - 1];
        }
    }
}
