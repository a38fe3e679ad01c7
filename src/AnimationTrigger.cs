/*
 * Fires an Animator trigger by the given name. When the argument is null or empty, it uses the
 * serialized TriggerName, whose hash is computed once and cached in triggerHash.
 */
using UnityEngine;

public class AnimationTrigger : MonoBehaviour
{
    [SerializeField]
    string TriggerName;
    [SerializeField]
    Animator TargetAnimator;

    int? triggerHash = null;
    public void SetTrigger(string triggerName)
    {
        if (string.IsNullOrEmpty(triggerName))
        {
            if (triggerHash == null)
                triggerHash = Animator.StringToHash(TriggerName);

            TargetAnimator.SetTrigger(triggerHash.Value);
        }

        else
            TargetAnimator.SetTrigger(triggerName);
    }
}
