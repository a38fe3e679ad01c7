/*
 * Turns left and right step animation events into footstep sounds and, on snow, footprints. A step
 * is skipped if that foot moved less than 0.2 horizontally since its last recorded step, which
 * filters out repeated events while standing still. A raycast against the snow layer decides
 * whether a footprint is added. The sound clip set is chosen from whether the unit's grid cell has
 * a non-zero room id. Initialize must run before any step event, because the sound choice reads
 * the battle grid and the unit's cell.
 */
using UnityEngine;

public class CharacterFootStep : MonoBehaviour
{
    [SerializeField]
    private Transform LeftFoot;

    [SerializeField]
    private Transform RightFoot;

    [SerializeField]
    private LayerMask SnowLayer;

    [SerializeField]
    private AudioClip[] SnowSounds;

    [SerializeField]
    private AudioClip[] InteriorSounds;

    private TacticsUnit tacticsUnit;
    private Battle battle;

    /// <summary>
    /// These positions are stored in XZ only, so height changes never count as movement.
    /// </summary>
    private Vector2 lastLeftStepPos;
    private Vector2 lastRightStepPos;
    private int snowStepIndex, interiorStepIndex;

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    /// <param name="tacticsUnit">The owner of this component.</param>
    /// <param name="battle">The battle.</param>
    public void Initialize(TacticsUnit tacticsUnit, Battle battle)
    {
        this.tacticsUnit = tacticsUnit;
        this.battle = battle;
    }

    /// <summary>
    /// Handles the left step event.
    /// This message is called by an Animation Event during the left step animation.
    /// </summary>
    private void OnLeftStep()
    {
        Vector3 leftFootPos = LeftFoot.position;
        Vector2 leftFootPos2d = new Vector2(leftFootPos.x, leftFootPos.z);

        if (Vector2.Distance(leftFootPos2d, lastLeftStepPos) < 0.2f)
        {
            return;
        }

        lastLeftStepPos = leftFootPos2d;

        // The ray starts 1 unit above the foot and is 3 units long, so it finds snow down to 2
        // units below the foot.
        if (Physics.Raycast(leftFootPos + Vector3.up, Vector2.down, 3f, SnowLayer))
        {
            BattleFieldEffectsManager.AddFootPrint(leftFootPos, transform.rotation, true);
            PlayStepSound(true);
        }
        else
        {
            PlayStepSound(false);
        }
    }

    /// <summary>
    /// Handles the right step event.
    /// This message is called by an Animation Event during the right step animation.
    /// </summary>
    private void OnRightStep()
    {
        Vector3 rightFootPos = RightFoot.position;
        Vector2 rightFootPos2d = new Vector2(rightFootPos.x, rightFootPos.z);

        if (Vector2.Distance(rightFootPos2d, lastRightStepPos) < 0.2f)
        {
            return;
        }

        lastRightStepPos = rightFootPos2d;

        if (Physics.Raycast(rightFootPos + Vector3.up, Vector2.down, 3f, SnowLayer))
        {
            BattleFieldEffectsManager.AddFootPrint(rightFootPos, transform.rotation, false);
            PlayStepSound(true);
        }
        else
        {
            PlayStepSound(false);
        }
    }

    private void PlayStepSound(bool isSnow)
    {
        // A room id other than 0 selects the interior clips; 0 selects the snow clips.
        bool isInterior = battle.grid.CellRoomIds[
                battle.grid.GetCellIndex(tacticsUnit.GridX, tacticsUnit.GridY)] != 0;

        if (isInterior)
        {
            PlayInteriorStepSound();
        }
        else
        {
            PlaySnowStepSound();
        }
    }

    private void PlaySnowStepSound()
    {
        // The index is advanced before the clip plays, so with 3 clips the order is 1, 2, 0, 1 and
        // so on.
        snowStepIndex++;
        if (snowStepIndex >= SnowSounds.Length)
        {
            snowStepIndex = 0;
        }

        SoundEffectManager.PlaySound3D(SnowSounds[snowStepIndex], transform.position, 10f);
    }

    private void PlayInteriorStepSound()
    {
        interiorStepIndex++;
        if (interiorStepIndex >= InteriorSounds.Length)
        {
            interiorStepIndex = 0;
        }

        SoundEffectManager.PlaySound3D(InteriorSounds[interiorStepIndex], transform.position, 10f);
    }
}
