/*
 * Fires the cop's gun at an enemy as a plain, aimed or triple shot. Executing the action itself
 * does nothing. Instead it exposes four body-part sub-actions, each with a hit chance computed
 * when the target is set, and choosing one calls back into OnABodyPartSelected. That method shoots
 * through DoAction: the per-shot callback spends bullets and applies the first hit, and the end
 * callback reports that shooting is over. Two flags, one for the injury and one for the shooting,
 * decide which side calls FinishGunshot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GunshotTacticsAction : TacticsAction
{
    private GunshotBodyPartAction shootHand;
    private GunshotBodyPartAction shootLeg;
    private GunshotBodyPartAction shootTorso;
    private GunshotBodyPartAction shootHead;
    private bool isAimed;
    /// <summary>
    /// These flags fix the variant for the action's lifetime. ActionType gives aimed precedence
    /// when both are set.
    /// </summary>
    private bool isMultiple;

    public GunshotTacticsAction(Cop cop, Battle battle, bool isAimed, bool isMultiple) :
        base(cop, battle)
    {
        this.isAimed = isAimed;
        this.isMultiple = isMultiple;
        // All four sub-actions share this cop and battle and report back through
        // OnABodyPartSelected.
        SubActions = new List<TacticsAction>();

        shootHand = new GunshotBodyPartAction(cop, battle, TacticsActions.ShootHand, OnABodyPartSelected);
        SubActions.Add(shootHand);

        shootLeg = new GunshotBodyPartAction(cop, battle, TacticsActions.ShootLeg, OnABodyPartSelected);
        SubActions.Add(shootLeg);

        shootTorso = new GunshotBodyPartAction(cop, battle, TacticsActions.ShootTorso, OnABodyPartSelected);
        SubActions.Add(shootTorso);

        shootHead = new GunshotBodyPartAction(cop, battle, TacticsActions.ShootHead, OnABodyPartSelected);
        SubActions.Add(shootHead);
    }

    public override TacticsActions ActionType
    {
        get { return isAimed ? TacticsActions.AimedShot : (isMultiple ? TacticsActions.MultipleGunshots : TacticsActions.Gun); }
    }

    public override int ActionPointCost
    {
        get { return isAimed ? 2 : 1; }
    }

    public override bool IsAvailable
    {
        get 
        {
            // The plain shot needs an uninjured, unarrested enemy, while the aimed and multiple
            // variants only need a living enemy.
            if (ActionType == TacticsActions.Gun)
            {
                return TargetIsAliveEnemy && TargetInjury == InjuryBodyParts.None && !(target as Enemy).IsArrested;
            }
            return TargetIsAliveEnemy;
        }
    }

    public override bool IsActive
    {
        get 
        { 
            // The plain shot needs no skill, while the aimed and multiple variants require
            // CopHasSkill.
            bool copHasException = (ActionType == TacticsActions.Gun) || CopHasSkill;
            return copHasException && Cop.Injury != InjuryBodyParts.Hand && !Cop.IsCarrying && Cop.NumBulletsInGun >= NumNeededBullets && Cop.ActionPoints >= ActionPointCost;
        }
    }

    public int NumNeededBullets
    {
        get { return isMultiple ? 3 : 1; }
    }

    public override void SetTarget(TacticsObject target)
    {
        base.SetTarget(target);
        shootHand.SetChance(GetChance(InjuryBodyParts.Hand));
        shootLeg.SetChance(GetChance(InjuryBodyParts.Leg));
        shootTorso.SetChance(GetChance(InjuryBodyParts.Torso));
        shootHead.SetChance(GetChance(InjuryBodyParts.Head));
        
        // The action's own chance is the best of the four body parts; for example, 0.3, 0.45, 0.6
        // and 0.2 give 0.6.
        Chance = Mathf.Max(shootHand.Chance, shootLeg.Chance, shootTorso.Chance, shootHead.Chance);
    }

    private float GetChance(InjuryBodyParts bodyPart)
    {
        Enemy enemy = target as Enemy;
        if (enemy == null)
        {
            return 0f;
        }
        int distance, blockers, visibilityDefence, movementDefence, coverDistance, numCoverEdges;
        // A target that is not an enemy, or one that cannot be shot, yields 0 for every body part.
        bool canShoot = battle.Battleground.CanShoot(Cop, enemy, out distance, out blockers, out visibilityDefence, out movementDefence, out coverDistance, out numCoverEdges, Cop.CurrentShotRange);
        if (!canShoot)
        {
            return 0f;
        }

        // The cop's variant flags are set only around this call so the chance reflects this
        // variant, then cleared so they do not affect other calculations.
        Cop.IsDoingAimedShot = isAimed;
        Cop.IsDoingMultipleShots = isMultiple;
        float chance = Cop.GetActionChance(bodyPart.GetAction(), enemy, distance, blockers, movementDefence, coverDistance, numCoverEdges);
        Cop.IsDoingMultipleShots = false;
        Cop.IsDoingAimedShot = false;

        return chance;
    }

    protected override void OnExecute(Action callback)
    {
    }

    private void OnABodyPartSelected(TacticsActions action, Action callback)
    {
        bool gunshotDone = false;
        bool injuryDone = false;
        Cop.BeginExecutingAction(ActionType);
        if (isAimed)
        {
            Cop.IsDoingAimedShot = true;
            VibrationManager.PlayVibration(VibrationTypes.PerkUsed);
            SoundEffectManager.PlaySound3D("TacticsPerkUsed", Cop.transform.position, 10f);
            UnitOverlayInfoManager.AddMarker(Cop, OverlayMarkers.AimedShot);
        }
        if (isMultiple)
        {
            Cop.IsDoingMultipleShots = true;
            VibrationManager.PlayVibration(VibrationTypes.PerkUsed);
            SoundEffectManager.PlaySound3D("TacticsPerkUsed", Cop.transform.position, 10f);
            UnitOverlayInfoManager.AddMarker(Cop, OverlayMarkers.MultipleGunshots);
        }

        bool adrenalineRush = false;
        // AdrenalineRush applies only to a plain single shot with at least two bullets loaded, and
        // gives one extra shot after a miss.
        if (!isAimed && !isMultiple && Cop.Skills.Contains(TacticsSkills.AdrenalineRush) && Cop.NumBulletsInGun >= 2)
        {
            adrenalineRush = true;
        }

        // The multiple variant fires three times, but only the first hit deals damage.
        int numShotsLeft = isMultiple ? 3 : 1;
        bool hit = false;
        Cop.AnimationLibrary.SetShootAnimIndex(UnityEngine.Random.Range(0, 2));
        Cop.DoAction(action, target as Enemy, (bool success) =>
        {
            Cop.VerticalAim.StopAiming();
            SoundEffectManager.PlaySound3D(UsingSilencer ? "TacticsSilencedGunshot" : "TacticsGunshot", Cop.transform.position, 50f);
            VibrationManager.PlayVibration(success ? VibrationTypes.Shot : VibrationTypes.Miss);
            Cop.NumBulletsInGun--;
            numShotsLeft--;
            // On the first miss under AdrenalineRush, a miss is marked and the remaining count is
            // set back to one so another shot follows. This branch returns a random value between
            // 0.1 and 0.3 to DoAction instead of 0.
            if (!success && adrenalineRush)
            {
                adrenalineRush = false;
                UnitOverlayInfoManager.AddMarker(target, OverlayMarkers.Miss);
                SoundEffectManager.PlaySound3D("TacticsPerkUsed", Cop.transform.position, 10f);
                UnitOverlayInfoManager.AddMarker(Cop, OverlayMarkers.AdrenalineRush);
                numShotsLeft = 1;
                return UnityEngine.Random.Range(0.1f, 0.3f);
            }
            // Damage is applied once. For example, with shots that miss, hit, hit, the second shot
            // injures and the third only spends a bullet.
            if (success && !hit)
            {
                hit = true;
                (target as TacticsUnit).TakeDamage(action.GetBodyPart(), true, () =>
                {
                    injuryDone = true;
                    if (gunshotDone)
                    {
                        FinishGunshot(callback);
                    }
                });
            }
            else if (numShotsLeft == 0 && !hit)
            {
                // After the last shot with no hit, a miss is shown and the injury side counts as
                // done.
                UnitOverlayInfoManager.AddMarker(target, OverlayMarkers.Miss);
                injuryDone = true;
                if (gunshotDone)
                {
                    FinishGunshot(callback);
                }
            }
            return 0f;
        }, () =>
        {
            // If the injury is already resolved or nothing hit, FinishGunshot runs here. Otherwise
            // the TakeDamage callback runs it.
            gunshotDone = true;
            if (injuryDone || !hit)
            {
                FinishGunshot(callback);
            }
        });
    }

    /// <summary>
    /// A free sub-action for one body part, always available and active. The parent sets its
    /// chance, and executing it passes the body-part action and the completion callback back to the
    /// parent.
    /// </summary>
    private class GunshotBodyPartAction : TacticsAction
    {
        private float chance;
        private TacticsActions bodyPartAction;
        private Action<TacticsActions, Action> callback;

        public GunshotBodyPartAction(Cop cop, Battle battle, TacticsActions bodyPartAction, Action<TacticsActions, Action> callback) :
            base(cop, battle)
        {
            this.bodyPartAction = bodyPartAction;
            this.callback = callback;
        }

        public override TacticsActions ActionType
        {
            get { return bodyPartAction; }
        }

        public override bool IsAvailable
        {
            get { return true; }
        }

        public override bool IsActive
        {
            get { return true; }
        }

        public override int ActionPointCost
        {
            get { return 0; }
        }

        public override float Chance
        {
            get { return chance; }
        }

        public void SetChance(float chance)
        {
            this.chance = chance;
        }

        protected override void OnExecute(Action callback)
        {
            this.callback(bodyPartAction, callback);
        }

        private InjuryBodyParts GetBodyPart(TacticsActions bodyPartAction)
        {
            // Maps the four shoot actions to body parts and throws for any other action.
            switch(bodyPartAction)
            {
                case TacticsActions.ShootHand: return InjuryBodyParts.Hand;
                case TacticsActions.ShootLeg: return InjuryBodyParts.Leg;
                case TacticsActions.ShootTorso: return InjuryBodyParts.Torso;
                case TacticsActions.ShootHead: return InjuryBodyParts.Head;
                default: throw new Exception("Invalid action: " + bodyPartAction);
            }
        }
    }
}
