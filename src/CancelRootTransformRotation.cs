/*
 * Each LateUpdate, shifts local position by a fixed Offset, then cancels the root motion the
 * animator applies in states tagged turning or climbing. During a turn it sums the frame yaw from
 * deltaRotation and rotates the transform back by that total, recording the resulting pose. In a
 * transition out of a turn it blends from that recorded pose to the pose stored before the turn
 * began. While climbing it subtracts the summed deltaPosition, expressed in the parent's space,
 * from local position; leaving either state resets its totals.
 */
using UnityEngine;

public class CancelRootTransformRotation : MonoBehaviour
{
    static int TurningHash = Animator.StringToHash("turning");
    static int ClimbingHash = Animator.StringToHash("climbing");

    [SerializeField]
    Animator Animator;
    [SerializeField]
    Vector3 Offset;

    float angle;
    bool wasTurning;
    Quaternion normalRotation;
    Vector3 normalPosition;
    Quaternion turningRotation;
    Vector3 turningPosition;
    Vector3 climbingDeltaPosition;

    void LateUpdate()
    {
        transform.localPosition += Offset;

        UpdateTurning();
        UpdateClimbing();
    }

    void UpdateTurning()
    {
        var transitioning = Animator.IsInTransition(0);
        var isTurning = Animator.GetCurrentAnimatorStateInfo(0).tagHash == TurningHash;
        // Stays in this branch through the transition that follows a turn, so the blend back to
        // the pre-turn pose can run.
        if (wasTurning && transitioning || isTurning)
        {
            wasTurning = true;

            // Wraps the yaw into -180..180, so a small turn reported as 350 degrees counts as -10.
            var y = Animator.deltaRotation.eulerAngles.y;
            while (y > 180) y -= 360;
            while (y < -180) y += 360;

            angle += y;

            if (transitioning)
            {
                var t = Mathf.Clamp01(Animator.GetAnimatorTransitionInfo(0).normalizedTime);
                transform.localRotation = Quaternion.Lerp(turningRotation, normalRotation, t);
                transform.localPosition = Vector3.Lerp(turningPosition, normalPosition, t);
            }
            else
            {
                var rot = Quaternion.Euler(0.0f, -angle, 0.0f);
                transform.localPosition = rot * transform.localPosition;
                transform.rotation = rot * transform.rotation;
                turningRotation = transform.localRotation;
                turningPosition = transform.localPosition;
            }
        }
        else
        {
            wasTurning = false;
            angle = 0f;
            normalRotation = transform.localRotation;
            normalPosition = transform.localPosition;
        }
    }

    void UpdateClimbing()
    {
        var isClimbing = Animator.GetCurrentAnimatorStateInfo(0).tagHash == ClimbingHash;
        if (isClimbing)
        {
            // Rotates the world-space delta into the parent's frame so it can be subtracted from
            // localPosition.
            climbingDeltaPosition += Quaternion.Inverse(transform.parent.rotation)*Animator.deltaPosition;
            var position = transform.localPosition;
            position -= climbingDeltaPosition;
            transform.localPosition = position;
        }
        else
        {
            climbingDeltaPosition = Vector3.zero;
        }
    }
}
