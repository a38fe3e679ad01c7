/*
 * Carries out a baton strike on a close-range enemy as a chain of callbacks. The cop stands up
 * toward the target, turns to face it and plays the attack animation. The animation's hit event
 * stuns the enemy, and its end event registers noise and sits the cop back down. Action points are
 * charged and the caller's callback runs only at the very end of that chain.
 */
using System;
using UnityEngine;

public class BatonAttackTacticsAction : CloseRangeTacticsAction
{
    public BatonAttackTacticsAction(Cop cop, Battle battle) : 
        base(cop, battle)
    {
    }

    public override TacticsActions ActionType 
    { 
        get { return TacticsActions.Baton; } 
    }

    public override bool IsAvailable
    {
        get { return TargetIsCloseRange && TargetCanBeStunned; }
    }

    public override bool IsActive
    {
        get { return !Cop.IsCarrying && Cop.Injury != InjuryBodyParts.Hand && Cop.Items.Contains(TacticsItems.Baton); }
    }

    protected override void OnExecute(Action callback)
    {
        Cop.BeginExecutingAction(ActionType);
        StandUpIfNeeded(target.transform.position, () =>
        {
            Cop.LookAtPosition(target.transform.position, false, false, () =>
            {
                Cop.AnimationLibrary.BatonAttack(() =>
                {
                    VibrationManager.PlayVibration(VibrationTypes.SmallHit);
                    // The stun lasts 2 rounds by default, and the HeavyHitter skill raises it to
                    // 3.
                    int numStunRounds = 2;
                    if (Cop.Skills.Contains(TacticsSkills.HeavyHitter))
                    {
                        numStunRounds++;
                    }
                    UnitOverlayInfoManager.AddMarker(target, OverlayMarkers.Baton);
                    (target as Enemy).GetStunned(numStunRounds);
                }, () =>
                {
                    // The noise comes from the cop's own cell, not the target's, and its range
                    // comes from the action type.
                    battle.Battleground.RegisterNoise(Cop.GridX, Cop.GridY, NoiseTypes.Quiet, ActionType.GetNoiseRange());
                    SitDownIfNeeded(() =>
                    {
                        Cop.EndExecutingAction(ActionPointCost);
                        callback();
                    });
                });
            });
        });
    }
}
