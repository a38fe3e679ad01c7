/*
 * Extension methods that run an action, optionally with one argument, after a delay by starting a
 * coroutine on the given MonoBehaviour. The plain variants wait in scaled game time, so they stall
 * while Time.timeScale is zero; the Realtime variants wait in unscaled time and still fire while
 * the game is paused. The returned Coroutine can be passed to StopCoroutine to cancel, and the
 * call is dropped if the host's GameObject is deactivated or destroyed first, since Unity stops
 * its coroutines then.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Provides MonoBehaviour extensions for delayed actions.
/// </summary>
public static class MonoBehaviourExtensions
{
    public static Coroutine InvokeAction(this MonoBehaviour monoBehaviour,
                                         Action action,
                                         float time)
    {
        return monoBehaviour.StartCoroutine(InvokeImpl(action, time));
    }

    public static Coroutine InvokeAction<T>(this MonoBehaviour monoBehaviour,
                                                   Action<T> action,
                                                   T obj,
                                                   float time)
    {
        return monoBehaviour.StartCoroutine(InvokeImpl(action, obj, time));
    }

    public static Coroutine InvokeActionRealtime(this MonoBehaviour monoBehaviour,
                                         Action action,
                                         float time)
    {
        return monoBehaviour.StartCoroutine(InvokeImplRealtime(action, time));
    }

    public static Coroutine InvokeActionRealtime<T>(this MonoBehaviour monoBehaviour,
                                                   Action<T> action,
                                                   T obj,
                                                   float time)
    {
        return monoBehaviour.StartCoroutine(InvokeImplRealtime(action, obj, time));
    }

    static IEnumerator InvokeImpl(Action action, float time)
    {
        yield return new WaitForSeconds(time);
        action();
    }

    static IEnumerator InvokeImpl<T>(Action<T> action, T obj, float time)
    {
        // The argument is captured when InvokeAction is called, not when the delay ends.
        yield return new WaitForSeconds(time);
        action(obj);
    }
    
    static IEnumerator InvokeImplRealtime(Action action, float time)
    {
        yield return new WaitForSecondsRealtime(time);
        action();
    }

    static IEnumerator InvokeImplRealtime<T>(Action<T> action, T obj, float time)
    {
        yield return new WaitForSecondsRealtime(time);
        action(obj);
    }
}
