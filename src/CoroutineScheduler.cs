/*
 * Lets code without its own MonoBehaviour start, stop and delay coroutines through static calls.
 * All of them run on one host component, created on first use by the Instance property and kept
 * alive across scene loads, so scheduled work outlives the scene that started it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineScheduler : MonoBehaviour
{
    private static CoroutineScheduler instance;

    private static CoroutineScheduler Instance
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed host as null, so a new host is
            // built if the old one was destroyed.
            if (instance == null)
            {
                var cachedObj = new GameObject("CoroutineScheduler");
                instance = cachedObj.AddComponent<CoroutineScheduler>();
                DontDestroyOnLoad(cachedObj);
            }
            return instance;
        }
    }

    public static Coroutine RunCoroutine(IEnumerator coroutine)
    {
        return Instance.StartCoroutine(coroutine);
    }

    public static void KillCoroutine(Coroutine coroutine)
    {
        instance.StopCoroutine(coroutine);
    }

    public static Coroutine Invoke(Action action, float delay)
    {
        return Instance.StartCoroutine(InvokeImpl(action, delay));
    }

    public static Coroutine Invoke<T>(Action<T> action, T obj, float delay)
    {
        return Instance.InvokeAction(action, obj, delay);
    }

    private static IEnumerator InvokeImpl(Action action, float time)
    {
        // WaitForSeconds counts scaled game time, so lowering Time.timeScale also delays the
        // action.
        yield return new WaitForSeconds(time);
        action();
    }

    private static IEnumerator InvokeImpl<T>(Action<T> action, T obj, float time)
    {
        yield return new WaitForSeconds(time);
        action(obj);
    }
}
