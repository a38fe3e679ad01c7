/*
 * Runs the carousel's next and previous animations one at a time. A request made while an
 * animation is playing is ignored, along with its callback. AnimationFinished must be called when
 * an animation ends, so that the flag is cleared and the stored callback runs once.
 */
using System;
using UnityEngine;

public class VinylCoverList : MonoBehaviour
{
    public bool DoingAnimation { get; private set; }

    [SerializeField]
    private Animator Animator;
    
    private Action callback;

    public void Next(Action callback)
    {
        if (DoingAnimation) return;

        DoingAnimation = true;
        this.callback = callback;
        Animator.SetTrigger("Next");
    }

    public void Previous(Action callback)
    {
        if (DoingAnimation) return;

        DoingAnimation = true;
        this.callback = callback;
        Animator.SetTrigger("Previous");
    }

    public void AnimationFinished()
    {
        // The flag is cleared before the callback runs, so the callback can start the next move.
        DoingAnimation = false;
        if(callback != null)
        {
            var call = callback;
            callback = null;
            call();
        }
    }
}
