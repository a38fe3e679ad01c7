// Stand-in for UnityEngine.Events.UnityEvent (Unity engine): invokes the calls a scene or prefab wires to it (a method without
// parameters on a component of the target object), then the listeners added at run time.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>A call wired in the scene or prefab: that method of the target object's component of that class.</summary>
    [Serializable]
    public class PersistentCall
    {
        public GameObject m_Target;
        public string m_TargetAssemblyTypeName;
        public string m_MethodName;
    }

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] protected PersistentCall[] m_PersistentCalls = new PersistentCall[0];
        [NonSerialized] private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (PersistentCall wired in m_PersistentCalls)
            {
                Component target = wired.m_Target.GetComponent(StandIn.AssetReader.FindType(wired.m_TargetAssemblyTypeName));
                target.GetType().GetMethod(wired.m_MethodName, Type.EmptyTypes).Invoke(target, null);
            }
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0>
    {
        [NonSerialized] private List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}
