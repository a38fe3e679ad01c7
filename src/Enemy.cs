/*
 * Runs one enemy unit in a turn-based tactics battle: its vision checks, suspicion and alert
 * states, scripted patrols, combat choices, freezing and arrest. TurnCoroutine drives each turn.
 * It waits for overwatch, then goes to hostage killing, to combat once the alarm is up, to walking
 * toward a suspicious cell and back, or to the next scripted patrol action. Movement goes through
 * MoveToPosition or Patrol, which both fill the shared tempPath and hand it to FollowPath; that
 * scans for suspicious objects at every cell and may raise the alarm. Fields such as seenCop,
 * CheckingSuspicious, suspiciousX/Y, goingBack, actionIndex and ActionPoints carry state between
 * these coroutines and across turns. Initialize must run before any other member, because almost
 * every path reads battle or data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : TacticsUnit
{
    /// <summary>
    /// Colour of the blinking outline, used both on this enemy and on any suspicious object it
    /// highlights.
    /// </summary>
    public static readonly Color OutlineColor = new Color(0.675f, 0.17f, 0.17f, 1f);

    /// <summary>
    /// When false, UpdateIdleAnimation never starts an idle animation for this unit.
    /// </summary>
    [SerializeField]
    private bool CanShowIdleAnimations = true;
    [SerializeField]
    private Transform ShortViewObject;
    [SerializeField]
    private Transform LongViewObject;
    [SerializeField]
    public bool IsUsingRifle;
    public bool IsLeader;

    private bool visionAreaVisible;

    [NonSerialized]
    private Battle battle;

    [NonSerialized]
    private EnemyData data;

    /// <summary>
    /// Full field-of-view widths in degrees. CanSee only accepts targets strictly inside half the
    /// width on either side of forward: under 90 degrees standing, under 45 degrees moving.
    /// </summary>
    private const float StandingFoV = 180f;
    private const float MovingFoV = 90f;

    /// <summary>
    /// Set once this enemy is alerted. While set it ignores further suspicion and alert calls, and
    /// OnTurnStarted raises the alarm. TurnCoroutine clears it when the turn ends.
    /// </summary>
    private bool seenCop;

    /// <summary>
    /// Index into data.Actions. It only advances when GetPatrolPath succeeds, and it wraps back to
    /// 0 after the last action.
    /// </summary>
    private int actionIndex;

    /// <summary>
    /// When set, UpdateVisibility returns this value instead of recomputing it, and ShouldMoveFast
    /// always returns false.
    /// </summary>
    private bool? overrideVisibility;

    /// <summary>
    /// Target cell of CheckSuspicious. It stays at -1 until the first suspicious activity or alert
    /// stores a cell.
    /// </summary>
    private int suspiciousX = -1;
    private int suspiciousY = -1;

    private UnitMarker freezeMarker;

    /// <summary>
    /// Scratch path shared by RegisterSuspiciousActivity, MoveToPosition, Patrol and the overwatch
    /// resume inside FollowPath. Each search overwrites it, so code that reads it later sees the
    /// latest search.
    /// </summary>
    private List<CellData> tempPath = new List<CellData>();

    /// <summary>
    /// Seconds left before the next idle animation may start. It counts down only while
    /// UpdateIdleAnimation's conditions allow it.
    /// </summary>
    private float timeTillNextIdle;
    private const float minTimeBetweenIdles = 5f;
    private const float maxTimeBetweenIdles = 15f;
    /// <summary>
    /// Cell where the current suspicion check began; CheckSuspicious walks back here once goingBack
    /// is set.
    /// </summary>
    private int originalX, originalY;
    private bool goingBack;

    private bool gotVisibleFromShooting = false;
    /// <summary>
    /// Counts cells moved while unseen. It starts at 100, resets to 0 when the unit becomes
    /// visible, and is set to 10 at the start of a turn spent hidden. ShouldMoveFast needs it above
    /// 0.
    /// </summary>
    private int numMovesInvisible = 100;

    /// <summary>
    /// Set in the shot's completion callback, so KillHostageCoroutine kills at most one hostage per
    /// enemy.
    /// </summary>
    private bool killedTheHostage;

    public bool IsArrested { get; private set; }

    public int FreezeTurns { get; private set; }

    public bool IsInterrogated { get; set; }

    /// <summary>
    /// An arrested enemy counts as unconscious, so every coroutine here that checks IsConscious
    /// stops for it.
    /// </summary>
    public override bool IsConscious => base.IsConscious && !IsArrested;

    public bool CheckingSuspicious { get; private set; }

    /// <summary>
    /// Long view range in cells: 1 in a dark room, otherwise 8, or 5 in bad weather. CanSee's
    /// long-range check allows up to 1.4 times this in world distance, for example 8 × 1.4 = 11.2.
    /// </summary>
    public override int ViewDistance
    {
        get
        {
            if (battle.Battleground.IsInDarkRoom(GridX, GridY))
                return 1;

            return battle.BadWeather ? 5 : 8;
        }
    }

    /// <summary>
    /// Close view range in cells: 1 in a dark room, otherwise 4, or 3 in bad weather. Objects seen
    /// within it can raise the alarm straight away.
    /// </summary>
    public int ShortViewDistance
    {
        get
        {
            if (battle.Battleground.IsInDarkRoom(GridX, GridY))
                return 1;

            return battle.BadWeather ? 3 : 4;
        }
    }

    public static bool ForceDebugVisible { get; set; }

    public bool DoingTurn { get; set; }

    /// <summary>
    /// Shows or hides both view-area objects together with the flag.
    /// </summary>
    public bool VisionAreaVisible
    {
        get { return visionAreaVisible; }
        set
        {
            visionAreaVisible = value;
            LongViewObject.gameObject.SetActive(value);
            ShortViewObject.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// An arrested enemy stops blocking its cell; Arrest also makes the cell passable.
    /// </summary>
    public override bool BlocksCell => base.BlocksCell && !IsArrested;

    public AIBehaviours Behaviour { get; set; }

    /// <summary>
    /// A frozen enemy cannot shoot until FreezeTurns counts down to 0.
    /// </summary>
    public override bool CanShootAtAll => base.CanShootAtAll && FreezeTurns == 0;

    /// <summary>
    /// Calls the base Initialize first and stores the battle before the view distances are read,
    /// because those getters query battle. The view-area transforms are scaled to match the
    /// distances only once, here at the starting cell.
    /// </summary>
    public void Initialize(Battle battle, EnemyData data)
    {
        Initialize(battle);
        
        this.battle = battle;
        this.data = data;

        ShortViewObject.localScale = new Vector3(ShortViewDistance, ShortViewDistance, ShortViewDistance);
        LongViewObject.localScale = new Vector3(ViewDistance, ViewDistance, ViewDistance);

        // The first idle animation waits a random 5 to 15 seconds.
        timeTillNextIdle = UnityEngine.Random.Range(minTimeBetweenIdles, maxTimeBetweenIdles);

        AnimationLibrary.IsUsingRifle = IsUsingRifle;
    }

    /// <summary>
    /// A rifle scales the base chance by 1.1 and clamps it to 1. For example, 0.6 becomes 0.66, and
    /// 0.95 becomes 1.045, which is clamped to 1.
    /// </summary>
    public override float GetShotChance(TacticsUnit target, int shooterX, int shooterY, int targetX, int targetY, int targetCoverEdge, InjuryBodyParts bodyPart)
    {
        float chance = base.GetShotChance(target, shooterX, shooterY, targetX, targetY, targetCoverEdge, bodyPart);

        if (IsUsingRifle)
            chance = Mathf.Clamp01(chance * 1.1f);

        return chance;
    }

    /// <summary>
    /// Tests in order: target in a safe zone, distance on the XZ plane, the view cone, a narrower
    /// cone beyond short range, and finally line of sight through Battleground.EnemyCanSee.
    /// </summary>
    public bool CanSee(TacticsObject obj, bool longRange)
    {
        if (obj is TacticsUnit && (obj as TacticsUnit).IsInSafeZone)
            return false;

        Vector3 diff = obj.transform.position - transform.position;
        Vector2 diff2D = new Vector2(diff.x, diff.z);

        float distance = diff2D.magnitude;

        if (longRange)
        {
            if (distance > ViewDistance * 1.4f)
                return false;
        }
        else
        {
            if (distance > ShortViewDistance)
                return false;
        }

        diff2D /= distance;

        Vector2 forward2D;
        Vector3 forward = transform.forward;
        forward2D = new Vector2(forward.x, forward.z);

        float fov = IsMoving ? MovingFoV : StandingFoV;

        float angle = Vector2.Angle(diff2D, forward2D);

        // The 0.01 margin makes the limit exclusive. Standing, anything at 89.99 degrees or more
        // off forward is rejected; moving, anything at 44.99 degrees or more.
        if (angle >= fov * 0.5f - 0.01f)
            return false;

        // Beyond short range even a standing enemy only sees within about 45 degrees of forward.
        // For example, a target 6 units away and 60 degrees off passes the cone test but fails
        // here.
        if (distance > ShortViewDistance && angle >= 44.99f)
            return false;


        return battle.Battleground.EnemyCanSee(this, obj);
    }

    /// <summary>
    /// Ignored once the alarm is raised, once this enemy is alerted, or while it is unconscious.
    /// Cells the path finder cannot reach are ignored as well. Only the first call starts a check
    /// and records the return cell; later calls just move the target cell.
    /// </summary>
    public void RegisterSuspiciousActivity(int x, int y, bool doSoundAndMarker = true)
    {
        if (battle.PhaseController.AlarmIsRaised || seenCop || !IsConscious)
            return;
        
        // An unlimited search that only tests reachability; a result of 0 means no path. It also
        // overwrites tempPath.
        if (battle.Battleground.PathFinder.Search(GridX, GridY, x, y, int.MaxValue, true, tempPath) == 0)
            return;

        // Both differences are whole numbers, so this means the same cell or one of the 8
        // neighbours. For example, standing at (5,5), activity at (6,4) goes straight to the alert
        // state.
        if (Mathf.Abs(GridX - x) <= 1f + Mathf.Epsilon && Mathf.Abs(GridY - y) <= 1f + Mathf.Epsilon)
        {
            PutInAlertState(x, y);
            return;
        }

        suspiciousX = x;
        suspiciousY = y;

        if (!CheckingSuspicious)
        {
            AnimationLibrary.CancelIdleAnimation();
            CheckingSuspicious = true;
            originalX = GridX;
            originalY = GridY;
            if (doSoundAndMarker)
                DoSuspiciousSoundAndMarker();
        }
    }

    /// <summary>
    /// Dead enemies and enemies with a torso injury cannot be alerted. A hand-injured enemy keeps
    /// its behaviour here, although CombatCoroutine still forces it to Passive.
    /// </summary>
    public void PutInAlertState(int suspiciousX, int suspiciousY, bool doSoundAndMarker = true)
    {
        if (seenCop || battle.PhaseController.AlarmIsRaised)
            return;

        if (IsDead || Injury == InjuryBodyParts.Torso)
            return;

        AnimationLibrary.CancelIdleAnimation();
        seenCop = true;
        if (Injury != InjuryBodyParts.Hand)
            Behaviour = AIBehaviours.Offensive;
        CheckingSuspicious = true;
        this.suspiciousX = suspiciousX;
        this.suspiciousY = suspiciousY;

        if (doSoundAndMarker)
            DoAlertSoundAndMarker();
    }

    /// <summary>
    /// Uses the short-range view only, so a cop seen far away does not alert the enemy through this
    /// path.
    /// </summary>
    public void RegisterCop(Cop cop)
    {
        if (battle.PhaseController.AlarmIsRaised || !CanSee(cop, false) || seenCop || !IsConscious)
            return;

        PutInAlertState(cop.GridX, cop.GridY);
    }

    public void OnAlarmRaised()
    {
        if (!IsConscious)
            return;

        AnimationLibrary.CancelIdleAnimation();
    }

    /// <summary>
    /// An enemy with stun turns left loses the whole turn, and the camera lingers for a second if
    /// it is visible. Hostage killers do nothing but KillHostageCoroutine.
    /// </summary>
    public IEnumerator TurnCoroutine()
    {
        AnimationLibrary.CancelIdleAnimation();

        // If the enemy will be stunned for the rest of the turn, just cancel it.
        if (RemainingStunnedTurns > 0)
        {
            if (IsVisible)
            {
                battle.CameraController.SetTarget(transform, Vector2.zero, true);
                yield return new WaitForSeconds(1f);
            }
            yield break;
        }

        // Assume they've moved a lot while offscreen
        if (!IsVisible)
            numMovesInvisible = 10;

        if (data.KillsHostage)
        {
            yield return KillHostageCoroutine();
            yield break;
        }

        // Wait for overwatch
        bool waitingForOverwatch = true;
        bool wasShotAt = false;
        // The returned flag says whether overwatch must be awaited. When it is false, the
        // WaitWhile ends at once and wasShotAt stays false.
        bool shouldWaitForOverwatch = battle.PhaseController.RegisterEnemyForOverwatch(this, null, shotAt =>
        {
            waitingForOverwatch = false;
            wasShotAt = shotAt;
        });
        yield return new WaitWhile(() => shouldWaitForOverwatch && waitingForOverwatch);

        // Overwatch fire may have knocked this enemy out before it could act.
        if (!IsConscious)
            yield break;

        // Raise the alarm if needed
        if (wasShotAt && !battle.PhaseController.AlarmIsRaised)
            yield return StartCoroutine(RaiseAlarmCoroutine());

        // Now let's do the actual turns
        if (battle.PhaseController.AlarmIsRaised)
            yield return StartCoroutine(CombatCoroutine());

        else
        {
            bool alaramShouldBeRaised;
            // A long-range scan before moving. When a cop is close, it also sets seenCop and the
            // Offensive behaviour.
            TacticsObject suspiciousObject = GetSuspiciousObject(true, out alaramShouldBeRaised);

            yield return HighlightSuspiciousObject(suspiciousObject, alaramShouldBeRaised);

            if (alaramShouldBeRaised)
                yield return StartCoroutine(RaiseAlarmCoroutine());

            if (battle.PhaseController.AlarmIsRaised)
            {
                yield return StartCoroutine(CombatCoroutine());
                yield break;
            }

            // Passes false because HighlightSuspiciousObject has already played the sound and
            // marker.
            if (suspiciousObject != null)
                RegisterSuspiciousActivity(suspiciousObject.GridX, suspiciousObject.GridY, false);

            if (CheckingSuspicious)
            {
                // Each CheckSuspicious step spends action points or sets them to 0, which ends
                // this loop.
                while (ActionPoints > 0 && !battle.PhaseController.AlarmIsRaised)
                    yield return StartCoroutine(CheckSuspicious());

                if (battle.PhaseController.AlarmIsRaised)
                    yield return StartCoroutine(CombatCoroutine());
            }
            else
                yield return StartCoroutine(Patrol());
        }

        // Clearing here means OnTurnStarted only reacts to sightings made after this turn, for
        // instance through RegisterCop, Freeze or OnCopActionFailed.
        if (seenCop)
            seenCop = false;
    }

    /// <summary>
    /// Passing null hands visibility back to the automatic check and recomputes it at once.
    /// </summary>
    public void OverrideVisibility(bool? visibility)
    {
        overrideVisibility = visibility;
        if (overrideVisibility.HasValue)
            IsVisible = visibility.Value;
        else
            UpdateVisibility();
    }

    /// <summary>
    /// Returns true only when the enemy has just become visible. It returns false when nothing
    /// changed or when it just became hidden; with an override it returns the override value.
    /// Becoming visible blinks the outline, and during the enemy phase the camera follows the
    /// change.
    /// </summary>
    public bool UpdateVisibility(Cop cop = null)
    {
        if (overrideVisibility.HasValue)
            return overrideVisibility.Value;

        if (IsVisible && gotVisibleFromShooting)
            return false;

        bool visibility = battle.Battleground.IsEnemyVisible(this) || ForceDebugVisible;

        if (IsVisible == visibility)
            return false;

        IsVisible = visibility;

        if (IsVisible)
        {
            numMovesInvisible = 0;
            StartCoroutine(ShowBlinkingOutline(OutlineColor));
        }

        if (battle.PhaseController.EnemyPhase.IsActive)
        {
            if (IsVisible)
                battle.CameraController.SetTarget(transform, Vector2.zero);
            else
                battle.CameraController.ResetTarget();
        }

        return IsVisible;
    }

    /// <summary>
    /// Freezes the enemy for 2 turn starts. The first turn start drops the count to 1, which still
    /// blocks shooting and the alarm. The second drops it to 0 and calls CancelFreeze. An unalerted
    /// enemy also becomes alerted and Offensive.
    /// </summary>
    public void Freeze()
    {
        AnimationLibrary.CancelIdleAnimation();
        FreezeTurns = 2;
        if (!battle.PhaseController.AlarmIsRaised && !seenCop)
        {
            seenCop = true;
            Behaviour = AIBehaviours.Offensive;
            VibrationManager.PlayVibration(VibrationTypes.HardNotice);
            UnitOverlayInfoManager.AddMarker(this, OverlayMarkers.Alarmed);
        }
        Cover.Update();
        freezeMarker = UnitOverlayInfoManager.AddPermanentMarker(this, OverlayMarkers.MisterFreeze);
        AnimationLibrary.SetFreeze(true);
    }

    /// <summary>
    /// Frees the cell and clears the freeze and stun counts. IsArrested is set before
    /// CheckMissionState runs, so that check sees the arrest.
    /// </summary>
    public void Arrest()
    {
        battle.Battleground.MakeCellPassable(GridX, GridY);
        AnimationLibrary.CancelIdleAnimation();
        FreezeTurns = 0;
        RemainingStunnedTurns = 0;
        IsArrested = true;
        battle.CheckMissionState();
        if (freezeMarker != null)
        {
            freezeMarker.Hide();
            freezeMarker = null;
        }
    }

    /// <summary>
    /// Runs the freeze countdown after the base turn start. It then passes the callback to
    /// RaiseAlarm, which calls it at once unless a conscious, unfrozen, alerted enemy radios the
    /// alarm first.
    /// </summary>
    public override void OnTurnStarted(Action callback)
    {
        base.OnTurnStarted(() =>
        {
            if (FreezeTurns > 0)
            {
                FreezeTurns--;
                if (FreezeTurns == 0)
                    CancelFreeze();
            }
            RaiseAlarm(IsConscious && FreezeTurns == 0 && seenCop, callback);
        });
    }

    /// <summary>
    /// Alerts the enemy the same way Freeze does, but without freezing it.
    /// </summary>
    public void OnCopActionFailed()
    {
        if (!battle.PhaseController.AlarmIsRaised && !seenCop)
        {
            seenCop = true;
            Behaviour = AIBehaviours.Offensive;
            VibrationManager.PlayVibration(VibrationTypes.HardNotice);
            UnitOverlayInfoManager.AddMarker(this, OverlayMarkers.Alarmed);
        }
    }

    /// <summary>
    /// Can also run when the unit is not frozen; it then only resets the freeze animation and
    /// refreshes cover.
    /// </summary>
    private void CancelFreeze()
    {
        if (freezeMarker != null)
        {
            freezeMarker.Hide();
            freezeMarker = null;
        }
        FreezeTurns = 0;
        AnimationLibrary.SetFreeze(false);
        Cover.Update();
        if (Cover.IsInHalfCover)
            AnimationLibrary.ChangeCover(true);
    }

    /// <summary>
    /// Any damage breaks the freeze. Unless the wound is to the hand, traps on the enemy's cell are
    /// disarmed.
    /// </summary>
    protected override void OnTakedamage()
    {
        AnimationLibrary.CancelIdleAnimation();
        base.OnTakedamage();
        CancelFreeze();

        if (Injury != InjuryBodyParts.Hand)
            DisableTrapsUnder();
    }

    protected override void OnDeath()
    {
        base.OnDeath();
        CancelFreeze();

        DisableTrapsUnder();
    }

    private void DisableTrapsUnder()
    {
        foreach (TacticsTrap trap in battle.Battleground.Traps)
        {
            if (trap.IsActive)
                if (trap.GridX == GridX && trap.GridY == GridY)
                    trap.Disarm();
        }
    }

    protected override void OnUpdate()
    {
        UpdateIdleAnimation();
    }

    /// <summary>
    /// Idle animations play only for an uninjured, conscious enemy that is not in combat, taking
    /// its turn, checking or alerted. The timer pauses while an idle clip is playing. Range(1, 5)
    /// on integers picks a clip from 1 to 4.
    /// </summary>
    private void UpdateIdleAnimation()
    {
        if (!CanShowIdleAnimations || Injury != InjuryBodyParts.None)
            return;

        if (!IsConscious)
            return;

        if (battle.PhaseController.AlarmIsRaised || DoingTurn || CheckingSuspicious || seenCop)
            return;

        if (AnimationLibrary.IsPlayingAnimationWithTag("idling"))
            return;

        timeTillNextIdle -= Time.deltaTime;

        if (timeTillNextIdle > 0)
            return;
        
        AnimationLibrary.PlayIdleAnimation(UnityEngine.Random.Range(1, 5));
        timeTillNextIdle = UnityEngine.Random.Range(minTimeBetweenIdles, maxTimeBetweenIdles);
    }

    /// <summary>
    /// A two-leg check. Going out, points are forced to 1 and reaching the cell sets goingBack.
    /// Coming back, reaching the original cell ends the check and the turn, unless the alarm went
    /// up on the way.
    /// </summary>
    private IEnumerator CheckSuspicious()
    {
        if (!IsConscious)
        {
            ActionPoints = 0;
            yield break;
        }

        if (IsVisible)
            battle.CameraController.SetTarget(transform, Vector2.zero);

        if (goingBack)
        {
            yield return MoveToPosition(originalX, originalY, true);
            if (!battle.PhaseController.AlarmIsRaised && GridX == originalX && GridY == originalY)
            {
                CheckingSuspicious = false;
                goingBack = false;
                ActionPoints = 0;
            }
        }
        else
        {
            // Limits the outward move to one point's worth of cells; MoveToPosition then spends
            // that point.
            ActionPoints = 1;
            yield return MoveToPosition(suspiciousX, suspiciousY, true);
            if (!battle.PhaseController.AlarmIsRaised && GridX == suspiciousX && GridY == suspiciousY)
                goingBack = true;

            battle.CameraController.ResetTarget();
        }
    }

    /// <summary>
    /// Plans a path within MaxMoveDistance × ActionPoints cells. With no usable path the enemy only
    /// turns to face the target. One point is spent per started MaxMoveDistance cells: with
    /// MaxMoveDistance 5, a 7-cell move with 2 points spends both, and a 5-cell move spends one.
    /// </summary>
    public IEnumerator MoveToPosition(int x, int y, bool stopOnSuspiciousObject)
    {
        if (!IsConscious)
            yield break;

        if (x == GridX && y == GridY)
            yield break;

        int distance = battle.Battleground.PathFinder.SearchLimitedPath(GridX, GridY, x, y, MaxMoveDistance * ActionPoints, tempPath);
        TacticsObject suspiciousObject = null;

        bool reached = false;
        bool alarmShouldBeRaised = false;

        // A path of zero or one cell means the enemy cannot move toward the target, so it just
        // looks and scans close range.
        if (tempPath.Count <= 1)
        {
            distance = 0;
            LookAtPosition(CellData.GetCellWorldPos3D(x, y), !IsVisible, false, () =>
            {
                suspiciousObject = GetSuspiciousObject(false, out alarmShouldBeRaised);
                reached = true;
            });
        }
        else
        {
            // Stops early only when stopOnSuspiciousObject is set; combat moves keep going past
            // what they see.
            FollowPath(tempPath, (previous, current) => 
            {
                suspiciousObject = GetSuspiciousObject(false, out alarmShouldBeRaised);
                return suspiciousObject != null && stopOnSuspiciousObject ? PathActions.Interrupt : PathActions.Continue;
            }, () => reached = true);
        }

        yield return new WaitUntil(() => reached);

        // A short pause after stopping in half cover.
        if (Cover.IsInHalfCover)
            yield return new WaitForSeconds(0.5f);

        while (distance > 0 && ActionPoints > 0)
        {
            distance -= MaxMoveDistance;
            ActionPoints--;
        }

        // Also raises the alarm if the enemy became alerted during the move, for example through a
        // cop in close view.
        alarmShouldBeRaised |= seenCop;

        if (!IsConscious)
            yield break;

        yield return HighlightSuspiciousObject(suspiciousObject, alarmShouldBeRaised);

        if (alarmShouldBeRaised)
            yield return StartCoroutine(RaiseAlarmCoroutine());
        
        if (suspiciousObject != null)
        {
            if (battle.PhaseController.AlarmIsRaised)
            {
                // Ensures at least one point, so CombatCoroutine's loop runs at least once after
                // this surprise.
                if (ActionPoints == 0)
                    ActionPoints = 1;
                yield return StartCoroutine(CombatCoroutine());
            }
            else
                RegisterSuspiciousActivity(suspiciousObject.GridX, suspiciousObject.GridY, false);
        }
    }

    /// <summary>
    /// Runs one scripted patrol action per call. An enemy with no actions just waits, and the
    /// camera lingers on it if it is visible.
    /// </summary>
    private IEnumerator Patrol()
    {
        if (data == null || data.Actions.Count == 0)
        {
            if (IsVisible)
            {
                battle.CameraController.SetTarget(transform, Vector2.zero, true);
                yield return new WaitForSeconds(0.5f);
            }
            yield break;
        }

        EnemyData.Action action = data.Actions[actionIndex];

        // A failed path keeps actionIndex, so the same action is retried next turn. Empty and
        // successful actions advance it.
        if (GetPatrolPath(action.Path))
        {
            actionIndex++;
            if (actionIndex >= data.Actions.Count)
                actionIndex = 0;
        }

        if (tempPath.Count > 0)
        {
            if (IsVisible)
                battle.CameraController.SetTarget(transform, Vector2.zero);

            bool reached = false;
            TacticsObject suspiciousObject = null;
            bool alaramShouldBeRaised = false;

            FollowPath(tempPath, (previousCell, currentCell) => 
            {
                suspiciousObject = GetSuspiciousObject(true, out alaramShouldBeRaised);
                return suspiciousObject != null ? PathActions.Interrupt : PathActions.Continue;
            }, () => reached = true);

            yield return new WaitUntil(() => reached);

            // A patrol step costs one point however long it is.
            ActionPoints--;

            if (!IsConscious)
                yield break;

            yield return HighlightSuspiciousObject(suspiciousObject, alaramShouldBeRaised);

            if (alaramShouldBeRaised)
                yield return StartCoroutine(RaiseAlarmCoroutine());

            if (battle.PhaseController.AlarmIsRaised)
            {
                yield return StartCoroutine(CombatCoroutine());
                yield break;
            }

            if (suspiciousObject != null)
            {
                RegisterSuspiciousActivity(suspiciousObject.GridX, suspiciousObject.GridY, false);
                // Zero points end the turn; TurnCoroutine checks the cell on the next turn.
                ActionPoints = 0;
                yield break;
            }

            battle.CameraController.ResetTarget();
        }
        else if (IsVisible)
        {
            battle.CameraController.SetTarget(transform, Vector2.zero, true);
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Rebuilds tempPath from the scripted cells. It fails when the first cell is not the enemy's
    /// cell, when the last cell can't be stopped on, or when any later cell is impassable. The
    /// first cell is not tested because the enemy stands on it. An empty script returns true with
    /// an empty path.
    /// </summary>
    private bool GetPatrolPath(List<EnemyData.Cell> actionPath)
    {
        tempPath.Clear();

        if (actionPath.Count == 0)
            return true;

        if (actionPath[0].PositionX != GridX || actionPath[0].PositionY != GridY)
        {
            Debug.Log("Start point for patrol path is not the same as current unit position. End of path?", gameObject);
            return false;
        }

        EnemyData.Cell last = actionPath[actionPath.Count - 1];

        if (!battle.Battleground.CanUnitStopOnCell(last.PositionX, last.PositionY))
        {
            Debug.LogWarning("End of the current patrol path is blocked by something. Waiting for next turn.", gameObject);
            return false;
        }

        for (int i = 0; i < actionPath.Count; i++)
        {
            EnemyData.Cell cell = actionPath[i];
            if (i > 0 && !battle.grid.GetCellBy2DCoords(cell.PositionX, cell.PositionY).IsPassable)
            {
                tempPath.Clear();
                Debug.LogWarning("Current patrol path is blocked by something. Waiting for next turn.", gameObject);
                return false;
            }
            tempPath.Add(battle.Battleground.Grid.GetCellBy2DCoords(cell.PositionX, cell.PositionY));
        }

        return true;
    }

    /// <summary>
    /// Injuries override the chosen behaviour on each pass: hand forces Passive, leg forces
    /// Offensive. The loop runs until points reach 0 or the unit drops, so each behaviour must
    /// spend points or zero them.
    /// </summary>
    private IEnumerator CombatCoroutine()
    {
        if (!IsConscious)
        {
            ActionPoints = 0;
            yield break;
        }

        if (IsVisible)
        {
            battle.CameraController.SetTarget(transform, Vector2.zero);
            yield return new WaitForSeconds(0.5f);
        }

        while (ActionPoints > 0 && IsConscious)
        {
            if (Injury == InjuryBodyParts.Hand)
                Behaviour = AIBehaviours.Passive;
            else if (Injury == InjuryBodyParts.Leg)
                Behaviour = AIBehaviours.Offensive;

            switch (Behaviour)
            {
                case AIBehaviours.Passive:
                    yield return PassiveBehaviour();
                    break;
                case AIBehaviours.Careful:
                    yield return CarefulBehaviour();
                    break;
                case AIBehaviours.Offensive:
                    yield return OffsensiveBehaviour();
                    break;
                default:
                    throw new Exception("Invalid behaviour: " + Behaviour);
            }
        }

        battle.CameraController.ResetTarget();
    }

    /// <summary>
    /// Keeps shooting the best target in reach from the current cell until points run out or none
    /// is left. A hand injury stops shooting.
    /// </summary>
    private IEnumerator ShootNearbyOpponents()
    {
        while (ActionPoints > 0)
        {
            if (Injury == InjuryBodyParts.Hand)
                yield break;

            Cop target = battle.Battleground.GetBestTargetWithoutMoving(this, true) as Cop;
            if (target != null)
                yield return ShootCop(target);
            else
                break;
        }
    }

    /// <summary>
    /// Picks the best target together with the cell to shoot from. No target ends the turn. On that
    /// cell the enemy shoots; otherwise it moves there, unless a leg injury stops it, which ends
    /// the turn.
    /// </summary>
    private IEnumerator OffsensiveBehaviour()
    {
        int destX, destY;
        Cop target = battle.Battleground.GetBestTargetToShoot(this, false, out destX, out destY) as Cop;

        if (target == null)
        {
            ActionPoints = 0;
            yield break;
        }

        if (destX == GridX && destY == GridY)
        {
            if (Injury != InjuryBodyParts.Hand)
                yield return ShootCop(target);
        }
        else
        {
            if (Injury == InjuryBodyParts.Leg)
            {
                ActionPoints = 0;
                yield break;
            }
            yield return MoveToPosition(destX, destY, false);
        }
    }

    /// <summary>
    /// When in cover, there is a 50% chance to shoot before repositioning. If the best cover is the
    /// current cell, it shoots and ends the turn; otherwise it moves toward that cover.
    /// </summary>
    private IEnumerator CarefulBehaviour()
    {
        if (ActionPoints == 0 || !IsConscious)
            yield break;

        if (Cover.IsInCover && UnityEngine.Random.value < 0.5f)
            yield return ShootNearbyOpponents();

        if (ActionPoints == 0)
            yield break;

        int x, y;
        battle.Battleground.CoverSystem.GetBestCover(this, true, false, out x, out y);

        if (x == GridX && y == GridY)
        {
            yield return ShootNearbyOpponents();
            ActionPoints = 0;
            yield break;
        }

        yield return MoveToPosition(x, y, false);
    }

    /// <summary>
    /// Like CarefulBehaviour, but it always shoots first when in cover and asks the cover search
    /// with the flags reversed.
    /// </summary>
    private IEnumerator PassiveBehaviour()
    {
        if (ActionPoints == 0 || !IsConscious)
            yield break;

        if (Cover.IsInCover)
            yield return ShootNearbyOpponents();

        if (ActionPoints == 0)
            yield break;
        
        int x, y;
        battle.Battleground.CoverSystem.GetBestCover(this, false, true, out x, out y);

        if (x == GridX && y == GridY)
        {
            yield return ShootNearbyOpponents();
            ActionPoints = 0;
            yield break;
        }

        yield return MoveToPosition(x, y, false);
    }

    /// <summary>
    /// At each cell it updates visibility, counts hidden moves and offers the cell to overwatch. If
    /// overwatch takes over, AbruptStop ends the walk without the end callback. After the shot
    /// resolves, the walk finishes on the last cell, stops and alerts if the enemy was shot at, or
    /// resumes toward the last cell of the current tempPath.
    /// </summary>
    private void FollowPath(List<CellData> cells, Func<CellData, CellData, PathActions> newCellCallback, Action pathEndCallback, bool continuing = false)
    {
        gotVisibleFromShooting = false;
        bool stoppedForOverwatch = false;
        FollowPath(cells, battle.PhaseController.AlarmIsRaised, ShouldMoveFast, (previousCell, currentCell) =>
        {
            UpdateVisibility();
            if (!IsVisible)
                numMovesInvisible++;

            stoppedForOverwatch = battle.PhaseController.RegisterEnemyForOverwatch(this, null, shotAt =>
            {
                RaiseAlarm(shotAt && IsConscious, () =>
                {
                    var last = tempPath[tempPath.Count - 1];

                    if (currentCell == last)
                        FinishFollowPath(ShouldMoveFast(previousCell, currentCell), pathEndCallback);

                    else if (shotAt)
                    {
                        FinishFollowPath(false, pathEndCallback);
                        PutInAlertState(GridX, GridY);
                    }

                    else
                    {
                        newCellCallback(previousCell, currentCell); // This is a major hack to fix a stack overflow crash.
                        // Re-plans at most MaxMoveDistance cells into tempPath before following it
                        // again with continuing set.
                        battle.Battleground.PathFinder.SearchLimitedPath(GridX, GridY, last.PositionX, last.PositionY, MaxMoveDistance, tempPath);
                        FollowPath(tempPath, newCellCallback, pathEndCallback, true);
                    }
                });
            });

            // AbruptStop stops the FollowPath function without calling the stop callback
            if (stoppedForOverwatch)
                return PathActions.AbruptStop;

            return newCellCallback(previousCell, currentCell);
        }, (cell, action) =>
        {
            if (!stoppedForOverwatch)
                pathEndCallback();
        }, continuing);

    }

    /// <summary>
    /// Moves fast only when both cells are hidden by fog of war, the enemy is not visible, and it
    /// has already made at least one hidden move. An overridden visibility always moves at normal
    /// speed.
    /// </summary>
    private bool ShouldMoveFast(CellData cell1, CellData cell2)
    {
        if (overrideVisibility.HasValue)
            return false;

        if (battle.Battleground.FogOfWar.IsCellVisible(cell1.PositionX, cell1.PositionY) ||
            battle.Battleground.FogOfWar.IsCellVisible(cell2.PositionX, cell2.PositionY))
            return false;

        return !IsVisible && numMovesInvisible > 0;
    }

    /// <summary>
    /// Scans every object this enemy can see. Downed, arrested, injured, stunned or frozen enemies,
    /// and any cop, count as suspicious. When several are seen, the last one found is returned. A
    /// hit closer than ShortViewDistance cells sets the alarm flag; for example, with a range of 4,
    /// a cop 3 cells away raises it and one 4 cells away does not.
    /// </summary>
    private TacticsObject GetSuspiciousObject(bool longRange, out bool alaramShouldBeRaised)
    {
        if (battle.PhaseController.AlarmIsRaised)
        {
            alaramShouldBeRaised = false;
            return null;
        }

        TacticsObject suspiciousObject = null;
        alaramShouldBeRaised = false;

        foreach (TacticsObject obj in battle.Battleground.Objects)
        {
            if (!CanSee(obj, longRange))
                continue;

            bool shortDistance = GetCellDistanceTo(obj) < ShortViewDistance;

            if (obj is Enemy)
            {
                Enemy enemy = obj as Enemy;

                if (enemy.Disappeared)
                    continue;

                if (enemy.IsDead || enemy.IsArrested || enemy.Injury != InjuryBodyParts.None || enemy.RemainingStunnedTurns > 0 || enemy.FreezeTurns > 0)
                {
                    Debug.Log("Saw a dead/stunned/arrested/injured enemy");
                    if (shortDistance)
                    {
                        Debug.Log("Alarm will be raised");
                        alaramShouldBeRaised = true;
                    }
                    suspiciousObject = obj;
                }
            }
            else if (obj is Cop)
            {
                Debug.Log("Saw a cop: " + (obj as Cop).EmployeeData.FullName);
                if (shortDistance)
                {
                    Debug.Log("Alarm will be raised");
                    // A cop in close view also alerts this enemy and switches it to Offensive as
                    // the scan runs.
                    seenCop = true;
                    Behaviour = AIBehaviours.Offensive;
                    alaramShouldBeRaised = true;
                }
                suspiciousObject = obj;
            }
        }

        return suspiciousObject;
    }

    /// <summary>
    /// Waits for overwatch, then rolls a body part from 1 to 4, or the torso if the cop carries a
    /// unit. It pans the camera and runs the shot. The result callback spends a point and returns a
    /// delay: 0 after a hit, 1 second after a miss that leaves points.
    /// </summary>
    private IEnumerator ShootCop(Cop cop)
    {
        bool waitingForOverwatch = true;
        bool shouldWaitForOverwatch = battle.PhaseController.RegisterEnemyForOverwatch(this, cop, shotAt => waitingForOverwatch = false);
        yield return new WaitWhile(() => shouldWaitForOverwatch && waitingForOverwatch);

        if (!IsConscious)
            yield break;

        bool shootingDone = false;
        InjuryBodyParts bodyPart = (InjuryBodyParts)UnityEngine.Random.Range(1, 5);

        if (cop.CarryingUnit != null)
            bodyPart = InjuryBodyParts.Torso;

        bool cameraTargeting = true;
        battle.CameraController.SetTarget(transform, cop.transform, 0.5f, -battle.TacticsUI.RadialMenu.CenterOffset, false, () => cameraTargeting = false);
        yield return new WaitWhile(() => cameraTargeting);

        DoAction(bodyPart.GetAction(), cop, success =>
        {
            VerticalAim.StopAiming();
            VibrationManager.PlayVibration(success ? VibrationTypes.ExtremeHit : VibrationTypes.LightHit, false);
            SoundEffectManager.PlaySound3D(IsUsingRifle ? "TacticsRifleShot" : "TacticsGunshot", transform.position, 50f);
            if (!IsVisible)
                StartCoroutine(ShowBlinkingOutline(OutlineColor));

            ActionPoints--;

            if (success)
            {
                // A hit on a carrier kills the carried unit and drops it. A hit on a loot carrier
                // drops the box. Otherwise the cop takes the damage.
                if (cop.CarryingUnit != null)
                {
                    TacticsUnit unit = cop.CarryingUnit;
                    unit.Kill();
                    cop.ThrowDownBody(() => { });
                }
                else if (cop.CarryingLoot != null)
                {
                    cop.ThrowBox(() => { });
                }
                else
                {
                    cop.TakeDamage(bodyPart, true, () => { });
                }
                
                return 0f;
            }

            UnitOverlayInfoManager.AddMarker(cop, OverlayMarkers.Miss);
            float wait = ActionPoints > 0 ? 1f : 0f;
            return wait;
        }, () => shootingDone = true);

        yield return new WaitUntil(() => shootingDone);

        battle.CameraController.ResetTarget();
    }

    /// <summary>
    /// The callback is always called once: at once when no alarm is needed, or after the radio
    /// animation. An enemy with a leg injury stands up to radio and sits back down afterwards.
    /// </summary>
    private void RaiseAlarm(bool raise, Action callback, bool doSoundAndMarker = true)
    {
        if (!raise || battle.PhaseController.AlarmIsRaised)
        {
            callback();
            return;
        }

        if (doSoundAndMarker)
            DoAlertSoundAndMarker();
        
        StandUpIfNeeded(() => AnimationLibrary.DoRadio(() =>
        {
            battle.PhaseController.RaiseAlarm();
            SitDownIfNeeded(callback);
        }));
    }

    private void DoSuspiciousSoundAndMarker()
    {
        SoundEffectManager.PlaySound3D("TacticsEnemySuspicious", transform.position, 10f);
        VibrationManager.PlayVibration(VibrationTypes.LightNotice);
        if (IsVisible)
            UnitOverlayInfoManager.AddMarker(this, OverlayMarkers.Suspicious);
    }

    private void DoAlertSoundAndMarker()
    {
        SoundEffectManager.PlaySound3D("TacticsAlarmed", transform.position, 10f);
        VibrationManager.PlayVibration(VibrationTypes.HardNotice);
        if (IsVisible)
            UnitOverlayInfoManager.AddMarker(this, OverlayMarkers.Alarmed);
    }

    private void StandUpIfNeeded(Action callback)
    {
        if (Injury == InjuryBodyParts.Leg)
            AnimationLibrary.StandUp(callback);
        else
            callback();
    }

    private void SitDownIfNeeded(Action callback)
    {
        if (Injury == InjuryBodyParts.Leg)
            AnimationLibrary.SitDown(callback);
        else
            callback();
    }

    /// <summary>
    /// Raises the alarm without the alert sound or marker, and checks once per frame for the
    /// callback.
    /// </summary>
    private IEnumerator RaiseAlarmCoroutine()
    {
        bool waiting = true;
        RaiseAlarm(true, () => waiting = false, false);
        while (waiting)
            yield return null;
    }

    /// <summary>
    /// Acts only after the alarm and only once. It hides the roof over the enemy's cell, forces
    /// both units visible, turns to the closest living hostage and shoots. If no hostage is found,
    /// it logs an error and ends with no action.
    /// </summary>
    private IEnumerator KillHostageCoroutine()
    {
        if (!battle.PhaseController.AlarmIsRaised || killedTheHostage)
            yield break;

        Hostage hostage = battle.Battleground.GetClosestAliveHostage(this);
        if (hostage == null)
        {
            Debug.LogError("Couldn't find any hostage");
            yield break;
        }

        int roofId = battle.grid.CellRoofAreas[battle.grid.GetCellIndex(GridX, GridY)];
        battle.Battleground.GetRoof(roofId).SetVisibility(false);
        battle.CameraController.SetTarget(transform, Vector2.zero);
        OverrideVisibility(true);
        hostage.OverrideVisibility(true);
        LookAtPosition(hostage.GridWorldPosition3D, false, false, () =>
        {
            AnimationLibrary.GunAttack(CoverDirections.Straight, 0f, false, () =>
            {
                VibrationManager.PlayVibration(VibrationTypes.SmallHit2, false);
                SoundEffectManager.PlaySound3D(IsUsingRifle ? "TacticsRifleShot" : "TacticsGunshot", transform.position, 50f);
                hostage.Kill();
            }, () =>
            {
                battle.CheckMissionState();
                killedTheHostage = true;
            });
        });

        yield return new WaitUntil(() => killedTheHostage);
    }

    /// <summary>
    /// Plays the alert or suspicious cue, pans the camera to the object, blinks its outline, then
    /// pans back if this enemy is visible. It does nothing without an object or once the alarm is
    /// raised.
    /// </summary>
    private IEnumerator HighlightSuspiciousObject(TacticsObject suspiciousObject, bool alarmShouldBeRaised)
    {
        if (suspiciousObject == null || battle.PhaseController.AlarmIsRaised)
            yield break;
        if (alarmShouldBeRaised)
            DoAlertSoundAndMarker();
        else
            DoSuspiciousSoundAndMarker();

        bool targeting = true;
        battle.CameraController.SetTarget(suspiciousObject.transform, transform, 0.1f, Vector2.zero, false, () => targeting = false);
        yield return new WaitWhile(() => targeting);

        yield return suspiciousObject.ShowBlinkingOutline(OutlineColor);

        if (IsVisible)
        {
            targeting = true;
            battle.CameraController.SetTarget(transform, Vector2.zero, false, () => targeting = false);
            yield return new WaitWhile(() => targeting);
        }
    }
}
