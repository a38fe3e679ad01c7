/*
 * Starts the player's play animation and stores a callback. PlaybackStarted runs that callback
 * when called.
 */
using System;
using UnityEngine;

public class VinylPlayer : MonoBehaviour
{
    [SerializeField]
    private Animator Animator;

    private Action callback;

    public void StartPlaying(Action callback)
    {
        this.callback = callback;
        Animator.SetTrigger("Play");
    }
    
    public void PlaybackStarted()
    {
        callback();
    }
}
