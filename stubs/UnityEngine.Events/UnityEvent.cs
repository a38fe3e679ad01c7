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
        public Object m_ObjectArgument;
        public string m_ObjectArgumentAssemblyTypeName;
        public int m_IntArgument;
        public float m_FloatArgument;
        public string m_StringArgument;
        public bool m_BoolArgument;
    }

    /// <summary>A call wired in the editor: the method of that name on the component of that type on the target object.</summary>
    [Serializable]
    public class PersistentCall
    {
        public GameObject m_Target;
        public string m_TargetAssemblyTypeName;
        public string m_MethodName;
        /// <summary>As Unity's PersistentListenerMode: 0 the event's argument, 1 none, 2 Object, 3 int, 4 float, 5 string, 6 bool.</summary>
        public int m_Mode;
        public ArgumentCache m_Arguments = new ArgumentCache();

        /// <summary>Calls the method: with the argument the call keeps (its mode picks the overload), else with the event's argument when it takes one.</summary>
        internal void Invoke(object[] args)
        {
            Component target = m_Target == null ? null : m_Target.GetComponent(m_TargetAssemblyTypeName);
            if (target == null)
            {
                return;
            }
            object kept = KeptArgument();
            foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (method.Name != m_MethodName)
                {
                    continue;
                }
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
                if (m_Mode > 1 && parameters.Length == 1 && Takes(parameters[0].ParameterType))
                {
                    Type type = parameters[0].ParameterType;
                    method.Invoke(target, new[] { type.IsEnum ? Enum.ToObject(type, kept) : kept });
                    return;
                }
            }
        }

        private object KeptArgument()
        {
            switch (m_Mode)
            {
                case 2: return m_Arguments.m_ObjectArgument;
                case 3: return m_Arguments.m_IntArgument;
                case 4: return m_Arguments.m_FloatArgument;
                case 5: return m_Arguments.m_StringArgument;
                case 6: return m_Arguments.m_BoolArgument;
                default: return null;
            }
        }

        private bool Takes(Type type)
        {
            switch (m_Mode)
            {
                case 2: return typeof(Object).IsAssignableFrom(type) && (m_Arguments.m_ObjectArgument == null || type.IsInstanceOfType(m_Arguments.m_ObjectArgument));
                case 3: return type == typeof(int) || type.IsEnum;
                case 4: return type == typeof(float);
                case 5: return type == typeof(string);
                case 6: return type == typeof(bool);
                default: return false;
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
