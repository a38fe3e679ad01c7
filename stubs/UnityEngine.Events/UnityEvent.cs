// Stand-in for UnityEngine.Events.UnityEvent (Unity engine): invokes the calls a scene or prefab wired to it (its persistent
// calls: a method of a component on a target object, with the event's argument or the one the call keeps), then the
// listeners added at run time.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>The argument a wired call keeps, as Unity's ArgumentCache (an enum parameter is kept as an int).</summary>
    [Serializable]
    public class ArgumentCache
    {
        public int m_IntArgument;
    }

    /// <summary>A call wired in the editor: the method of that name on the component of that type on the target object.</summary>
    [Serializable]
    public class PersistentCall
    {
        public GameObject m_Target;
        public string m_TargetAssemblyTypeName;
        public string m_MethodName;
        /// <summary>As Unity's PersistentListenerMode: 0 the event's argument, 1 none, 3 the int it keeps (the modes the prefabs use).</summary>
        public int m_Mode;
        public ArgumentCache m_Arguments = new ArgumentCache();

        /// <summary>Calls the method: with the int the call keeps (mode 3), else with the event's argument when it takes one.</summary>
        internal void Invoke(object[] args)
        {
            Component target = m_Target == null ? null : m_Target.GetComponent(m_TargetAssemblyTypeName);
            if (target == null)
            {
                return;
            }
            foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (method.Name != m_MethodName)
                {
                    continue;
                }
                ParameterInfo[] parameters = method.GetParameters();
                if (m_Mode <= 0 && parameters.Length <= args.Length)
                {
                    method.Invoke(target, parameters.Length == 0 ? null : args);
                    return;
                }
                if (m_Mode == 1 && parameters.Length == 0)
                {
                    method.Invoke(target, null);
                    return;
                }
                Type type = parameters.Length == 1 ? parameters[0].ParameterType : null;
                if (m_Mode == 3 && (type == typeof(int) || (type != null && type.IsEnum)))
                {
                    method.Invoke(target, new[] { type.IsEnum ? Enum.ToObject(type, m_Arguments.m_IntArgument) : m_Arguments.m_IntArgument });
                    return;
                }
            }
        }

        internal static void InvokeAll(PersistentCall[] calls, params object[] args)
        {
            if (calls != null)
            {
                foreach (PersistentCall call in calls)
                {
                    call.Invoke(args);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] internal PersistentCall[] m_PersistentCalls;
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
            PersistentCall.InvokeAll(m_PersistentCalls);
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0>
    {
        [SerializeField] internal PersistentCall[] m_PersistentCalls;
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
            PersistentCall.InvokeAll(m_PersistentCalls, arg0);
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}
