// Stand-in for Unity's coroutine scheduler (Unity engine): nested IEnumerators, the yield instructions and Invoke.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace StandIn
{
    internal static class Coroutines
    {
        private sealed class Running
        {
            public Coroutine Handle;
            public readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
            public int ResumeFrame;
            public float ResumeTime = float.MinValue;
            public bool EndOfFrame;
            public Coroutine WaitFor;
            public AsyncOperation WaitOperation;
            public string InvokeName;
        }

        private static readonly List<Running> running = new List<Running>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Running r = new Running { Handle = new Coroutine { owner = owner, routine = routine } };
            r.Stack.Push(routine);
            running.Add(r);
            Advance(r);
            return r.Handle;
        }

        public static void Stop(Coroutine handle)
        {
            if (handle != null)
            {
                foreach (Running r in running.Where(r => r.Handle == handle).ToArray())
                {
                    Finish(r);
                }
            }
        }

        public static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Running r in running.Where(r => r.Handle.owner == owner && r.Handle.routine == routine).ToArray())
            {
                Finish(r);
            }
        }

        public static void StopAll(MonoBehaviour owner, bool withInvokes = false)
        {
            foreach (Running r in running.Where(r => r.Handle.owner == owner && (withInvokes || r.InvokeName == null)).ToArray())
            {
                Finish(r);
            }
        }

        public static void Invoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            Running r = new Running { Handle = new Coroutine { owner = owner }, InvokeName = methodName };
            r.Handle.routine = InvokeRoutine(owner, methodName, time, repeatRate);
            r.Stack.Push(r.Handle.routine);
            running.Add(r);
            Advance(r);
        }

        private static IEnumerator InvokeRoutine(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            do
            {
                // A method that is not found is skipped without a message here. Unity logs an
                // error that the invoked method couldn't be called.
                Engine.CallMethod(owner, methodName);
                if (repeatRate < 0f)
                {
                    yield break;
                }
                yield return new WaitForSeconds(repeatRate);
            }
            while (true);
        }

        public static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            foreach (Running r in running.Where(r => r.Handle.owner == owner && r.InvokeName != null && (methodName == null || r.InvokeName == methodName)).ToArray())
            {
                Finish(r);
            }
        }

        public static bool IsInvoking(MonoBehaviour owner, string methodName)
        {
            return running.Any(r => r.Handle.owner == owner && r.InvokeName != null && (methodName == null || r.InvokeName == methodName));
        }

        /// <summary>Whether the behaviour has a coroutine running (not an Invoke).</summary>
        public static bool Runs(MonoBehaviour owner)
        {
            return running.Any(r => r.Handle.owner == owner && r.InvokeName == null);
        }

        private static void Finish(Running r)
        {
            r.Handle.finished = true;
            running.Remove(r);
        }

        /// <summary>Resumes the coroutines whose wait is over: the frame's pass, or the end-of-frame pass.</summary>
        public static void Step(bool endOfFrame)
        {
            foreach (Running r in running.ToArray())
            {
                if (r.Handle.finished)
                {
                    continue;
                }
                MonoBehaviour owner = r.Handle.owner;
                if (!owner || !owner.gameObject.activeInHierarchy)
                {
                    Finish(r);
                    continue;
                }
                if (endOfFrame != r.EndOfFrame)
                {
                    continue;
                }
                if (r.WaitFor != null && !r.WaitFor.finished)
                {
                    continue;
                }
                if (r.WaitOperation != null && !r.WaitOperation.isDone)
                {
                    continue;
                }
                if (Time.frameCount < r.ResumeFrame || Time.time < r.ResumeTime)
                {
                    continue;
                }
                Advance(r);
            }
        }

        private static void Advance(Running r)
        {
            r.EndOfFrame = false;
            r.WaitFor = null;
            r.WaitOperation = null;
            r.ResumeTime = float.MinValue;
            r.ResumeFrame = 0;
            while (!r.Handle.finished)
            {
                IEnumerator top = r.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    Finish(r);
                    return;
                }
                if (r.Handle.finished)
                {
                    return;
                }
                if (!moved)
                {
                    r.Stack.Pop();
                    if (r.Stack.Count == 0)
                    {
                        Finish(r);
                        // A coroutine waiting on this one goes on at once, in the same frame.
                        foreach (Running waiter in running.Where(w => w.WaitFor == r.Handle).ToArray())
                        {
                            Advance(waiter);
                        }
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                switch (current)
                {
                    case WaitForSeconds wait:
                        r.ResumeTime = Time.time + wait.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        r.EndOfFrame = true;
                        return;
                    case Coroutine other:
                        if (other.finished)
                        {
                            continue;
                        }
                        r.WaitFor = other;
                        return;
                    case AsyncOperation operation:
                        if (operation.isDone)
                        {
                            continue;
                        }
                        r.WaitOperation = operation;
                        return;
                    case IEnumerator nested:
                        r.Stack.Push(nested);
                        continue;
                    default:
                        r.ResumeFrame = Time.frameCount + 1;
                        return;
                }
            }
        }
    }
}
