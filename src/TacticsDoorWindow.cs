/*
 * Animates a door or window on one grid edge: Initialize places and turns it, snapping open ones
 * straight to their open state, and Open or Break store a callback that the animator returns
 * through OnActionEnded.
 */
using UnityEngine;
using System;

public class TacticsDoorWindow : MonoBehaviour
{
    [SerializeField]
    private Animator Animator;

    private Action callback;

    public void Initialize(BattleGrid grid, int edgeIndex)
    {
        var edge = grid.GetEdgeByIndex(edgeIndex);
        transform.position = edge.GetWorldPosition3D();
        transform.rotation = (edge.Direction == EdgeDirection.S) ? Quaternion.identity : Quaternion.Euler(0, 90, 0);
        var type = grid.Edges[edgeIndex];
        if (type == EdgeTypes.DoorOpen || type == EdgeTypes.WindowOpen)
        {
            Animator.SetTrigger("OpenInstantly");
        }
    }

    public void Open(Action callback)
    {
        this.callback = callback;
        Animator.SetTrigger("Open");
    }

    public void Break(Action callback)
    {
        this.callback = callback;
        Animator.SetTrigger("Break");
    }

    public void OnActionEnded() //called by the door animator
    {
        // Cleared before invoking so a callback that starts a new action keeps its own handler.
        var callback = this.callback;
        this.callback = null;
        callback?.Invoke();
    }
}
