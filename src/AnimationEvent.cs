using System;

// Waits untill an animation transition calls Invoke()
class AnimationEvent
{
    readonly string name;
    readonly float timeOut;
    Action callback;
    int numActions;
    float time;

	/// <summary>
	/// timeOut is in seconds of frame time counted by CheckForTimeOut.
	/// </summary>
	public AnimationEvent( string name, float timeOut )
    {
        this.name = name;
        this.timeOut = timeOut;
    }

    public void Set(Action callback, int numActions = 1)
    {
        // We will get here if animation was cancelled by player. E.g. it didn't got to waiting state.
        // Should call invoke in this case otherwise cop will be stuck on this animation forever.
        if (this.callback != null)
            this.callback();

        this.callback = callback;
        time = 0;
        this.numActions = numActions;
    }

    public void Invoke()
    {
        // With numActions above 1 the same callback runs on every Invoke until the count reaches
        // zero.
        numActions--;

        var action = callback;
        // Cleared before the callback runs, so a callback may call Set again without being lost.
        if (numActions == 0)
            callback = null;

        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Call each frame; after the timeout the callback is forced once so the cop is not stuck.
    /// </summary>
    public void CheckForTimeOut()
    {
        if (callback == null)
            return;

        time += UnityEngine.Time.deltaTime;
        if (time > timeOut)
        {
            UnityEngine.Debug.LogError("The callback timed out: " + name);
            Invoke();
        }
    }
}
