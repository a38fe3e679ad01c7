using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Bridges Mecanim animation events to gameplay code. Each public action arms one or more
/// AnimationEvent slots with callbacks and then sets Animator parameters, so the callbacks fire
/// when the clip reaches its event. Arming a slot replaces whatever callback it held before.
/// </summary>
public class CharacterAnimation : MonoBehaviour
{
    /// <summary>
    /// Gets or sets a value indicating whether character is using the rifle.
    /// If this value is set, then the actions 'look at target' and 'look to initial position' are removed.
    /// </summary>
    /// <value>
    /// <c>true</c> if is using rifle; otherwise, <c>false</c>.
    /// </value>
    /// <remarks>
    /// These actions are removed because when the character is using the rifle, he can be ordered to move, initiating a
    /// different sequence of animations that can conflict with those actions.
    /// Since this actions are animated with 'Animator.SetFloat', the Animator is re-evaluated several times just for
    /// that. The problem is that calling something like 'Animator.SetIntenger' will trigger a re-evaluation of the
    /// Animator and also re-evaluate the actions.
    /// A possible solution is to start those actions using a different Layer instead (which is ideal for 'looking'
    /// action), but that would require larger changes in the Animator.
    /// </remarks>
    public bool IsUsingRifle
    {
        get;
        set;
    }

    [SerializeField]
    public Animator Animator;
    [SerializeField]
    private GameObject[] HandItems;
    [SerializeField]
    private ParticleSystem GunShotParticle;
    [SerializeField]
    private AnimationCurve GrenadeMovement;
    [SerializeField]
    private Transform CenterOfMass;

    [SerializeField]
    private Animator BoxAnimator;
    [SerializeField]
    public BoxCarrySpineFix BoxCarrySpine;

    #region Control variables

    //control variables - they store data necessary to hold a pose for a few frames until the parameters have propagated to the Animator
    private float angleDiff;

    private bool inLowCover;
    private Vector3? finalCoverDirection;
    private string tagToWait;
    private string tagEndToWait;
    private CoverDirections? lookDirection;
    private bool lookAtTarget;
    private float targetingTime;
    private bool lookToInitialDirection;

    private bool updatePosition;

    private const float targetBlendDuration = 0.5f;
    private int numFramesWaitingForCoverChange;

    private readonly int ChangingCoverHash = Animator.StringToHash("changing_cover");

    #endregion

    #region Control Animation Events

    //these variables control when some event calls are made
    //example: this action must only be executed when the number of time this event 'triggered is bigger than x
    //this is used, for example, in 'gun attack' to tell when the gun fired one or three times
    //this is useful because in some situations we need to receive the message event twice - some missions disable an event
    //after triggering once, and we need to receive the event on every iteration, not just the first - this is the case of climbing a wall
    //for example. The character will climb the wall several times until he reaches the top, and we should receiving the event all times
    private AnimationEvent tagCallback = new AnimationEvent("tagCallback", 3f);

    /// <summary>
    /// The second argument to AnimationEvent is passed per slot. Together with CheckForTimeOut in
    /// LateUpdate, it keeps a callback from waiting forever when its event never arrives.
    /// </summary>
    private AnimationEvent rotationBlendCallback = new AnimationEvent("rotationBlendCallback", 4f);
    private AnimationEvent positionBlendCallback = new AnimationEvent("positionBlendCallback", 4f);
    private AnimationEvent actionCallback = new AnimationEvent("actionCallback", 3f);
    private AnimationEvent actionLoopCallback = new AnimationEvent("actionLoopCallback", 3f);
    private AnimationEvent actionEndCallback = new AnimationEvent("actionEndCallback", 6f);

    #endregion Control Animation Events

    #region AnimationCallbacks

    //these methods are called by animation events in the Animation window

    private void OnRotationBlend()
    {
        rotationBlendCallback.Invoke();
    }

    private void OnPositionBlend()
    {
        positionBlendCallback.Invoke();
    }

    private void OnAction()
    {
        actionCallback.Invoke();
    }

    private void OnActionLoop()
    {
        actionLoopCallback.Invoke();
    }

    private void OnActionEnded()
    {
        // Clearing updatePosition here ends root-motion movement that FinishArrest started, so
        // later clips no longer move the transform.
        actionEndCallback.Invoke();
        updatePosition = false;
    }

    private void OnLookAtTarget()
    {
        // The character needs to look at the target
        if (IsUsingRifle)
        {
            // While the rifle is in use, look blending is skipped, so a move order cannot be
            // fighting an angleDiff blend.
            return;
        }
        lookAtTarget = true;
        lookToInitialDirection = false;
        // Restarting targetingTime makes the blend in LateUpdate begin again from its start,
        // whichever direction it runs.
        targetingTime = 0;
    }

    private void OnLookToInitialDirection()
    {
        // The character needs to stop looking at the target
        if (IsUsingRifle)
        {
            return;
        }
        lookToInitialDirection = true;
        lookAtTarget = false;
        targetingTime = 0;
    }

    private void OnLookEnded()
    {
        // Clearing lookDirection marks that the look has finished. The end callback then fires
        // through the same slot as StartLooking and StopLooking.
        lookDirection = null;
        updatePosition = false;
        actionEndCallback.Invoke();
    }

    private void OnChangeCoverEnded()
    {
    }

    private void OnShowItemCallback(int item)
    {
        // The index comes from the animation event. It must be inside HandItems, or an
        // IndexOutOfRangeException is thrown.
        HandItems[item].SetActive(true);
    }

    private void OnHideItemCallback(int item)
    {
        HandItems[item].SetActive(false);
    }

    #endregion Animation Callbacks

    private void Reset()
    {
        Animator = GetComponent<Animator>();
    }

    private void OnAnimatorMove()
    {
        if (updatePosition)
        {
            // Root motion is applied by hand, and only while updatePosition is set. At all other
            // times the animation's deltaPosition is dropped, so clips stay in place.
            transform.position += Animator.deltaPosition;
        }
    }

    private void Awake()
    {
        // Playback runs at 1.2x. BoxAnimator gets the same speed so the box clip stays in step
        // with the character clip.
        Animator.speed = 1.2f;
        if (BoxAnimator != null)
        {
            BoxAnimator.speed = 1.2f;
        }
    }

    private void Start()
    {
        // start the current animation at a random point so characters are not in sync
        AnimatorStateInfo stateInfo = Animator.GetCurrentAnimatorStateInfo(0);
        // Normalized time is a random value in [0,1]. Units that share a state therefore start at
        // different frames.
        Animator.Play(stateInfo.fullPathHash, 0, UnityEngine.Random.value);
    }

    /// <summary>
    /// Sets the next gun shot animation.
    /// </summary>
    /// <param name="value">The animation index.</param>
    public void SetShootAnimIndex(int value)
    {
        Animator.SetInteger(MecanimParameters.ShootAnimIndex, value);
    }

    /// <summary>
    /// Performs a gun attack.
    /// </summary>
    /// <param name="coverDirection">The character's cover direction.</param>
    /// <param name="angleDiff">The angle to target.</param>
    /// <param name="multipleGunshots">Indicates whether the character will shoot 3 times.</param>
    /// <param name="gunshotCallback">The callback for the moment the gun synced with the animation.</param>
    /// <param name="endCallback">The callback for the end of the attack.</param>
    public void GunAttack(CoverDirections coverDirection, float angleDiff, bool multipleGunshots, Action gunshotCallback, Action endCallback)
    {
        // With multipleGunshots the count is 3, so muzzle flash and gunshotCallback run for each
        // of the three firing events. Otherwise they run once.
        actionCallback.Set(() =>
        {
            GunShotParticle.gameObject.SetActive(true);
            GunShotParticle.Play();
            gunshotCallback();
        }, multipleGunshots ? 3 : 1);

        actionEndCallback.Set(() =>
        {
            endCallback();
        }, 1);

        //input

        this.angleDiff = angleDiff;

        Animator.SetBool(MecanimParameters.IsMultipleShots, multipleGunshots);
        Animator.SetInteger(MecanimParameters.CoverIndex, (int)coverDirection);
        Animator.SetTrigger(MecanimParameters.Shoot);
    }

    /// <summary>
    /// Performs reloading.
    /// </summary>
    /// <param name="callback">The callback for the end of the reloading.</param>
    public void Reload(Action callback)
    {
        actionEndCallback.Set(callback, 1);
        Animator.SetTrigger(MecanimParameters.Reload);
    }

    /// <summary>
    /// Performs a baton attack.
    /// </summary>
    /// <param name="attackCallback">The callback for the attack.</param>
    /// <param name="endCallback">The callback for the end of the attack.</param>
    public void BatonAttack(Action attackCallback, Action endCallback)
    {
        actionCallback.Set(attackCallback, 1);
        actionEndCallback.Set(endCallback, 1);

        Animator.SetTrigger(MecanimParameters.BatonAttack);
    }

    /// <summary>
    /// Performs a taser attack.
    /// </summary>
    /// <param name="coverDirection">The cover direction.</param>
    /// <param name="angleDiff">The angle diff.</param>
    /// <param name="attackCallback">The attack callback.</param>
    /// <param name="endCallback">The end callback.</param>
    public void TaserAttack(CoverDirections coverDirection, float angleDiff, Action attackCallback, Action endCallback)
    {
        actionCallback.Set(attackCallback, 1);
        actionEndCallback.Set(endCallback, 1);

        //input
        this.angleDiff = angleDiff;
        Animator.SetInteger(MecanimParameters.CoverIndex, (int)coverDirection);
        Animator.SetTrigger(MecanimParameters.TaserAttack);
    }

    /// <summary>
    /// Performs a pepper spray attack.
    /// </summary>
    /// <param name="coverDirection">The cover direction.</param>
    /// <param name="angleDiff">The angle diff.</param>
    /// <param name="attackCallback">The attack callback.</param>
    /// <param name="endCallback">The end callback.</param>
    public void PepperSprayAttack(CoverDirections coverDirection, float angleDiff, Action attackCallback, Action endCallback)
    {
        actionCallback.Set(attackCallback, 1);
        actionEndCallback.Set(endCallback, 1);

        //input
        this.angleDiff = angleDiff;
        Animator.SetInteger(MecanimParameters.CoverIndex, (int)coverDirection);
        Animator.SetTrigger(MecanimParameters.PepperSprayAttack);
    }

    /// <summary>
    /// Performs a shocker attack (electrocution).
    /// </summary>
    /// <param name="attackCallback">The attack callback.</param>
    /// <param name="endCallback">The end callback.</param>
    public void ShockerAttack(Action attackCallback, Action endCallback)
    {
        actionCallback.Set(attackCallback, 1);
        actionEndCallback.Set(endCallback, 1);

        Animator.SetTrigger(MecanimParameters.ShockerAttack);
    }

    /// <summary>
    /// Performs a knife attack.
    /// </summary>
    /// <param name="fromBack">Indicates whether the character is attacking from behind the guard.</param>
    /// <param name="attackCallback">The attack callback.</param>
    /// <param name="endCallback">The end callback.</param>
    public void KnifeAttack(bool fromBack, Action attackCallback, Action endCallback)
    {
        actionCallback.Set(attackCallback, 1);
        actionEndCallback.Set(endCallback, 1);

        if (fromBack)
        {
            // Flipping the knife on Y mirrors it to suit the from-behind grip. Scale goes back to
            // one for a front attack.
            HandItems[1].transform.localScale = new Vector3(1, -1, 1);
            Animator.SetTrigger(MecanimParameters.KnifeAttackBack);
        }
        else
        {
            HandItems[1].transform.localScale = Vector3.one;
            Animator.SetTrigger(MecanimParameters.KnifeAttack);
        }
    }

    /// <summary>
    /// Performs a grenade attack.
    /// </summary>
    /// <param name="coverDirection">The cover direction.</param>
    /// <param name="targetPosition">The target position.</param>
    /// <param name="angleDiff">The angle diff.</param>
    /// <param name="explosionCallback">The explosion callback.</param>
    /// <param name="endCallback">The end callback.</param>
    public void GrenadeAttack(CoverDirections coverDirection, Vector3 targetPosition, float angleDiff, Action explosionCallback, Action endCallback)
    {
        actionCallback.Set(() =>
        {
            // The grenade is thrown at the release frame, not when the method is called.
            // explosionCallback runs when the flight ends.
            StartCoroutine(ThrowGrenadeCoroutine(targetPosition, explosionCallback));
        }, 1);

        actionEndCallback.Set(endCallback, 1);

        //input
        this.angleDiff = angleDiff;
        Animator.SetInteger(MecanimParameters.CoverIndex, (int)coverDirection);
        Animator.SetTrigger(MecanimParameters.GrenadeAttack);
    }

    /// <summary>
    /// Gets the injured.
    /// </summary>
    /// <param name="bodyPart">The body part that was hit.</param>
    /// <param name="gunshot">if set to <c>true</c> the character was hit by a gun.</param>
    /// <param name="callback">The callback for the end of the animation.</param>
    public void GetInjured(InjuryBodyParts bodyPart, bool gunshot, Action callback)
    {
        // The hand-injury layer is raised only after the hit clip has finished, so the injured
        // pose does not cut into the reaction.
        actionEndCallback.Set(() =>
        {
            if (bodyPart == InjuryBodyParts.Hand)
            {
                Animator.SetLayerWeight(MecanimParameters.HandInjuryLayer, 1);
            }

            callback();
        }, 1);

        switch (bodyPart)
        {
            case InjuryBodyParts.Hand:
                Animator.SetTrigger(MecanimParameters.InjuryHand);
                break;
            case InjuryBodyParts.Leg:
                // Leg, torso and head hits clear low cover first, so the reaction plays from the
                // standing branch.
                Animator.SetBool(MecanimParameters.IsInLowCover, false);
                Animator.SetTrigger(MecanimParameters.InjuryLeg);
                break;
            case InjuryBodyParts.Torso:
                Animator.SetBool(MecanimParameters.IsInLowCover, false);
                Animator.SetTrigger(MecanimParameters.InjuryTorso);
                break;
            case InjuryBodyParts.Head:
                Animator.SetBool(MecanimParameters.IsInLowCover, false);
                Animator.SetTrigger(MecanimParameters.Headshot);
                break;
        }

        if (gunshot)
        {
            SoundEffectManager.PlaySound3D("TacticsBulletHit", transform.position, 10);
        }
    }

    /// <summary>
    /// Performs the character's death.
    /// </summary>
    /// <param name="gunshot">if set to <c>true</c> the character has been shot.</param>
    /// <param name="callback">The callback for the end of the animation.</param>
    public void Death(bool gunshot, Action callback)
    {
        actionEndCallback.Set(callback, 1);
        Animator.SetTrigger(MecanimParameters.Death);

        if (gunshot)
        {
            SoundEffectManager.PlaySound3D("TacticsBulletHit", transform.position, 10);
        }
    }

    public void BeginStun(bool isTaser)
    {
        Animator.SetTrigger(MecanimParameters.BeginStun);
    }

    public void EndStun()
    {
        Animator.SetTrigger(MecanimParameters.EndStun);
    }

    /// <summary>
    /// Performs the arrest animation.
    /// </summary>
    /// <param name="actionCallback">The action callback.</param>
    /// <param name="endCallback">The end callback.</param>
    public void Arrest(Action actionCallback, Action endCallback)
    {
        this.actionCallback.Set(actionCallback, 1);
        actionEndCallback.Set(endCallback, 1);

        Animator.SetTrigger(MecanimParameters.Arrest);
    }

    /// <summary>
    /// Performs the finish phase of the arrest animation.
    /// Most of the time this method will not do anything, because 'Arrest' will automatically finish the animation, unless the player
    /// tries to get it and the target does not actively try to stop the player - in that case, the target will finish the movement by itself.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void FinishArrest(Action callback)
    {
        actionEndCallback.Set(callback, 1);
        Animator.SetTrigger(MecanimParameters.FinishArrest);
        // Root motion is turned on after the trigger, so the target moves itself into place until
        // OnActionEnded turns it off.
        updatePosition = true;
    }

    /// <summary>
    /// Makes the character surrender.
    /// </summary>
    /// <param name="callback">The callback called when the surrender has been completed.</param>
    public void Surrender(Action callback)
    {
        actionEndCallback.Set(callback, 1);
        Animator.SetTrigger(MecanimParameters.Surrender);
    }

    /// <summary>
    /// Climbs the low wall.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void ClimbLowWall(Action callback)
    {
        actionEndCallback.Set(callback, 1);
        Animator.SetTrigger(MecanimParameters.ClimbLow);
    }

    /// <summary>
    /// Start changing the cover.
    /// </summary>
    /// <param name="isLow">if set to <c>true</c> the character is changing to a low cover.</param>
    /// <param name="finalDirection">The new direction the character will be facing.</param>
    /// <param name="callback">The callback.</param>
    public void ChangeCover(bool isLow = true, Vector3? finalDirection = null, Action callback = null)
    {
        // The cover target is stored for LateUpdate, which rotates toward it over several frames
        // to avoid a snap. The counter is reset so a new change waits its full count again.
        inLowCover = isLow;
        finalCoverDirection = finalDirection;
        numFramesWaitingForCoverChange = 0;

        Animator.SetBool(MecanimParameters.IsInLowCover, isLow);
        if (callback != null)
        {
            // The callback runs at once and does not wait for the cover animation.
            callback();
        }
    }

    /// <summary>
    /// Sets whether the character is carrying a body.
    /// </summary>
    /// <param name="value">if set to <c>true</c> the character is carrying a body.</param>
    /// <param name="actionCallback">The action callback.</param>
    /// <param name="endCallback">The end callback.</param>
    public void SetCarryingBody(bool value, Action actionCallback = null, Action endCallback = null)
    {
        this.actionCallback.Set(actionCallback, 1);
        actionEndCallback.Set(endCallback, 1);

        Animator.SetBool(MecanimParameters.IsCarryingBody, value);
    }

    /// <summary>
    /// Defines whether the character is being carried.
    /// This method is only meant to set the animator values for the character.
    /// </summary>
    /// <param name="value">if set to <c>true</c> the character is being carried.</param>
    public void SetBeingCarried(bool value)
    {
        Animator.SetBool(MecanimParameters.IsBeingCarried, value);
    }

    /// <summary>
    /// Performs the animation of throwing a body.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void ThrowBody(Action callback = null)
    {
        actionEndCallback.Set(callback, 1);
        Animator.SetTrigger(MecanimParameters.ThrowBody);
    }

    /// <summary>
    /// Performs the animation of throwing a body down on the floor.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void ThrowBodyInPlace(Action callback = null)
    {
        actionEndCallback.Set(callback, 1);
        Animator.SetTrigger(MecanimParameters.ThrowBodyInPlace);
    }

    /// <summary>
    /// Starts an 'interacting with device' animation.
    /// </summary>
    /// <param name="callback">The callback.</param>
    /// <param name="endCallback">The end callback.</param>
    public void Interact(Action callback, Action endCallback = null)
    {
        actionCallback.Set(callback, 1);
        actionEndCallback.Set(endCallback, 1);

        Animator.SetTrigger(MecanimParameters.Interact);
    }

    /// <summary>
    /// Performs the 'breaking the window' animation.
    /// </summary>
    /// <param name="callback">The callback.</param>
    /// <param name="endCallback">The end callback.</param>
    public void BreakWindow(Action callback, Action endCallback)
    {
        actionCallback.Set(callback, 1);
        actionEndCallback.Set(endCallback, 1);

        Animator.SetTrigger(MecanimParameters.BreakWindow);
    }

    /// <summary>
    /// Performs the 'breaking the door' animation.
    /// </summary>
    /// <param name="callback">The callback.</param>
    /// <param name="endCallback">The end callback.</param>
    public void BreakDoor(Action callback, Action endCallback)
    {
        actionCallback.Set(callback, 1);
        actionEndCallback.Set(endCallback, 1);

        Animator.SetTrigger(MecanimParameters.BreakDoor);
    }

    /// <summary>
    /// Performs the 'open door' animation.
    /// </summary>
    /// <param name="callback">The callback.</param>
    /// <param name="endCallback">The end callback.</param>
    public void OpenDoor(Action callback, Action endCallback)
    {
        actionCallback.Set(callback, 1);
        actionEndCallback.Set(endCallback, 1);

        Animator.SetTrigger(MecanimParameters.OpenDoor);
    }

    /// <summary>
    /// Does the radio animation.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void DoRadio(Action callback)
    {
        actionEndCallback.Set(callback, 1);

        Animator.SetTrigger(MecanimParameters.Radio);
    }

    /// <summary>
    /// Plays the idle animation of the specified index.
    /// </summary>
    /// <param name="index">The index.</param>
    public void PlayIdleAnimation(int index)
    {
        Animator.SetInteger(MecanimParameters.IdleIndex, index);
        Animator.SetTrigger(MecanimParameters.PlayIdle);
    }

    /// <summary>
    /// Cancels the idle animation.
    /// </summary>
    public void CancelIdleAnimation()
    {
        Animator.SetInteger(MecanimParameters.IdleIndex, 0);
    }

    /// <summary>
    /// Determines whether the character is playing an animation with the specified tag.
    /// </summary>
    /// <param name="tag">The tag.</param>
    /// <returns>
    ///   <c>true</c> if the character is playing an animation with the specified tag; otherwise, <c>false</c>.
    /// </returns>
    public bool IsPlayingAnimationWithTag(string tag)
    {
        return Animator.GetCurrentAnimatorStateInfo(0).IsTag(tag);
    }

    /// <summary>
    /// Waits the end of the for the character to play an animation with the specified tag.
    /// </summary>
    /// <param name="tag">The tag.</param>
    /// <param name="callback">The callback.</param>
    public void WaitForStateWithTag(string tag, Action callback)
    {
        tagToWait = tag;
        // tagToWait and tagEndToWait share one callback slot. Arming either one replaces any
        // pending callback from the other.
        tagCallback.Set(callback, 1);
    }
    /// <summary>
    /// Waits for the end of
    /// the for character to stop playing an animation with the specified tag.
    /// </summary>
    /// <param name="tag">The tag.</param>
    /// <param name="callback">The callback.</param>
    public void WaitForStateWithoutTag(string tag, Action callback)
    {
        tagEndToWait = tag;
        tagCallback.Set(callback, 1);
    }

    /// <summary>
    /// Starts the looking animation.
    /// </summary>
    /// <param name="direction">The direction to look at.</param>
    /// <param name="callback">The callback.</param>
    public void StartLooking(CoverDirections direction, Action callback)
    {
        actionEndCallback.Set(callback, 1);

        Animator.SetInteger(MecanimParameters.CoverIndex, (int)direction);
        Animator.SetTrigger(MecanimParameters.StartLooking);
        lookDirection = direction;
    }

    /// <summary>
    /// Stops the looking animation.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void StopLooking(Action callback)
    {
        actionEndCallback.Set(callback, 1);
        Animator.SetTrigger(MecanimParameters.StopLooking);
    }

    /// <summary>
    /// Performs the 'stand up' animation.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void StandUp(Action callback)
    {
        actionEndCallback.Set(callback, 1);
        Animator.SetTrigger(MecanimParameters.StandUp);
    }

    /// <summary>
    /// Performs the 'sit down' animation.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void SitDown(Action callback)
    {
        actionEndCallback.Set(callback, 1);
        Animator.SetTrigger(MecanimParameters.SitDown);
    }

    /// <summary>
    /// Performs the 'start aiming' animation.
    /// </summary>
    /// <param name="direction">The cover direction.</param>
    /// <param name="angleDiff">The angle difference, to match the target's position.</param>
    /// <param name="callback">The callback.</param>
    public void StartAiming(CoverDirections direction, float angleDiff, Action callback)
    {
        // Aiming reports through the loop event rather than the end event, because the aim state
        // loops until StopAiming.
        actionLoopCallback.Set(callback, 1);
        this.angleDiff = angleDiff;

        Animator.SetInteger(MecanimParameters.CoverIndex, (int)direction);
        Animator.SetTrigger(MecanimParameters.StartAiming);
    }

    /// <summary>
    /// Performs the 'stop aiming' animation.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void StopAiming(Action callback)
    {
        actionEndCallback.Set(callback, 1);
        Animator.SetTrigger(MecanimParameters.StopAiming);
    }

    /// <summary>
    /// Sets whether the character is frozen.
    /// </summary>
    /// <param name="value">if set to <c>true</c> the character is frozen.</param>
    public void SetFreeze(bool value)
    {
        Animator.SetBool(MecanimParameters.IsOnFreeze, value);
    }

    /// <summary>
    /// Picks up the box.
    /// </summary>
    /// <param name="touchCallback">The touch callback.</param>
    /// <param name="endCallback">The end callback.</param>
    public void PickUpBox(Action touchCallback, Action endCallback)
    {
        actionCallback.Set(() =>
        {
            BoxAnimator.gameObject.SetActive(true);
            BoxAnimator.SetTrigger(MecanimParameters.PickUpBox);
            touchCallback();
        }, 1);

        actionEndCallback.Set(() =>
        {
            BoxAnimator.gameObject.SetActive(false);
            // Index 8 of HandItems must be the held box. The animated box is hidden once the
            // in-hand copy is shown.
            HandItems[8].SetActive(true); //box in the hands
            Animator.SetBool(MecanimParameters.IsHoldingBox, true);
            BoxCarrySpine.IsHoldingBox = true;
            endCallback();
        }, 1);

        Animator.SetTrigger(MecanimParameters.PickUpBox);
    }

    /// <summary>
    /// Puts down the box.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void PutDownBox(Action callback)
    {
        actionEndCallback.Set(() =>
        {
            BoxAnimator.gameObject.SetActive(false);
            if (callback != null)
            {
                callback();
            }
        }, 1);

        // The animated box is shown before both triggers are set, so it plays in sync with the
        // character and takes over from the held pose.
        BoxAnimator.gameObject.SetActive(true);
        Animator.SetBool(MecanimParameters.IsHoldingBox, false);
        BoxCarrySpine.IsHoldingBox = false;
        Animator.SetTrigger(MecanimParameters.PutDownBox);
        BoxAnimator.SetTrigger(MecanimParameters.PutDownBox);
    }

    /// <summary>
    /// Throws the box.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void ThrowBox(Action<Transform> callback)
    {
        actionEndCallback.Set(() =>
        {
            BoxAnimator.gameObject.SetActive(false);
            if (callback != null)
            {
                callback(BoxAnimator.transform);
            }
        }, 1);

        BoxAnimator.gameObject.SetActive(true);
        Animator.SetBool(MecanimParameters.IsHoldingBox, false);
        BoxCarrySpine.IsHoldingBox = false;
        Animator.SetTrigger(MecanimParameters.ThrowBox);
        BoxAnimator.SetTrigger(MecanimParameters.ThrowBox);
    }

    /// <summary>
    /// Starts the climbing over a wall.
    /// </summary>
    /// <param name="mid">if set to <c>true</c> the character is climbing over a medium wall, otherwise it's climbing a small wall.</param>
    /// <param name="rotationBlendCallback">The rotation blend callback.</param>
    /// <param name="positionBlendCallback">The position blend callback.</param>
    public void StartClimbing(bool mid, Action rotationBlendCallback, Action positionBlendCallback)
    {
        this.rotationBlendCallback.Set(rotationBlendCallback, 1);
        this.positionBlendCallback.Set(positionBlendCallback, 1);

        Animator.SetTrigger(mid ? MecanimParameters.ClimbMid : MecanimParameters.ClimbLow);
    }

    #region LateUpdate

    /// <summary>
    /// LateUpdate runs after the Animator has evaluated. That lets the CenterOfMass and root
    /// rotations override the animated pose for this frame.
    /// </summary>
    private void LateUpdate()
    {
        // in these case we are waiting for an state with a specific tag. if the current animator state is the one we are waiting for,
        // we call the callback and reset the state.

        if (tagToWait != null && Animator.GetCurrentAnimatorStateInfo(0).IsTag(tagToWait))
        {
            tagToWait = null;
            tagCallback.Invoke();
        }
        else if (tagEndToWait != null)
        {
            if (!Animator.GetCurrentAnimatorStateInfo(0).IsTag(tagEndToWait))
            {
                tagEndToWait = null;
                tagCallback.Invoke();
            }
        }

        #region Looking

        // handles the 'look at player' and 'don't look at player' actions. this happens for example when the character is being confronted by the player,
        // and just raised his hands to surrender. when the player is close enough, the character will stop looking at the player and will look back again to the
        // original target.

        if (lookAtTarget || lookToInitialDirection)
        {
            targetingTime += Time.deltaTime;
            float factor = 0;
            if (lookAtTarget)
            {
                // The blend ramps over targetBlendDuration. For example, 0.25 s after it starts
                // the factor is 0.5, so the rotation is half of angleDiff.
                factor = Mathf.Clamp01(targetingTime / targetBlendDuration);
            }
            else
            {
                factor = 1f - Mathf.Clamp01(targetingTime / targetBlendDuration);
            }

            float angle = angleDiff * factor;
            // This is applied every frame after the Animator pose, so it does not build up. Once
            // lookAtTarget has fully blended, the factor stays at 1 and the offset is held.
            CenterOfMass.rotation = Quaternion.Inverse(Quaternion.Euler(0, -angle, 0)) * CenterOfMass.rotation;

            // The look-back stops only when the factor reaches exactly 0. Clamp01 makes sure it
            // gets there.
            if (lookToInitialDirection && factor == 0)
            {
                lookToInitialDirection = false;
            }
        }
        #endregion Looking

        // if we need to change the direction of the character to non-cover directions, we need a few frames for the animation to propagate, else we'll get a snap

        if (finalCoverDirection != null)
        {
            if (Animator.GetCurrentAnimatorStateInfo(0).tagHash == ChangingCoverHash)
            {
                // While the changing_cover state plays, the wait restarts. After it leaves, about
                // 10 more frames pass before the rotation snaps to the exact direction.
                numFramesWaitingForCoverChange = 0;
                // Lerp with deltaTime*3 eases toward the target and never quite reaches it. The
                // final assignment after the wait finishes the turn.
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(finalCoverDirection.Value), Time.deltaTime * 3);
            }
            else
            {
                numFramesWaitingForCoverChange++;
                if (numFramesWaitingForCoverChange > 10)
                {
                    numFramesWaitingForCoverChange = 0;
                    transform.rotation = Quaternion.LookRotation(finalCoverDirection.Value);
                    finalCoverDirection = null;
                }
            }
        }

        // every event needs to check for their time of liveness

        tagCallback.CheckForTimeOut();
        // Every slot is checked each frame, so a stale callback can expire even when its event
        // never fires.
        rotationBlendCallback.CheckForTimeOut();
        positionBlendCallback.CheckForTimeOut();
        actionCallback.CheckForTimeOut();
        actionLoopCallback.CheckForTimeOut();
        actionEndCallback.CheckForTimeOut();
    }

    #endregion LateUpdate

    #region Utilities

    private const float grenadeSpeed = 10;

    private IEnumerator ThrowGrenadeCoroutine(Vector3 targetPos, Action callback)
    {
        // HandItems[6] must be the grenade in the hand. It is cloned so the hand prop can be
        // hidden while the copy flies.
        GameObject grenadeInHand = HandItems[6];
        grenadeInHand.SetActive(false);
        Vector3 startPos = grenadeInHand.transform.position;

        GameObject grenade = (GameObject)Instantiate(grenadeInHand, startPos, grenadeInHand.transform.rotation);
        grenade.SetActive(true);

        Vector2 startPos2D = new Vector2(startPos.x, startPos.z);
        Vector2 targetPos2D = new Vector2(targetPos.x, targetPos.z);
        float distance2D = Vector2.Distance(startPos2D, targetPos2D);
        // Flight time comes from horizontal distance only. For example, 20 units at speed 10 takes
        // 2 s, and GrenadeMovement supplies the height offset along the arc.
        float duration = distance2D / grenadeSpeed;
        float time = 0;
        // If start and target share x and z, the duration is 0. The loop is then skipped and the
        // grenade explodes where it was released.
        while (time < duration)
        {
            yield return null;
            time += Time.deltaTime;
            float t = time / duration;
            Vector3 pos3D = Vector3.Lerp(startPos, targetPos, t);
            // Near the end, t can go a little past 1, which pushes Lerp and the curve slightly
            // beyond the target before the loop exits.
            pos3D.y += GrenadeMovement.Evaluate(t);
            grenade.transform.position = pos3D;
        }

        grenade.transform.rotation = Quaternion.identity;
        grenade.transform.GetChild(0).gameObject.SetActive(true); // this object is the flash/explosion smoke

        SoundEffectManager.PlaySound3D("TacticsGrenade", grenade.transform.position, 20);

        callback();

        // The clone is kept for 2 s so the explosion smoke child can play before it is destroyed.
        yield return new WaitForSeconds(2f);

        Destroy(grenade);
    }

    #endregion Utilities
}
