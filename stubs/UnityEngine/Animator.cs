// Stand-in for UnityEngine.Animator (Unity engine): keeps its parameters; with a controller it runs the controller's states,
// transitions and animation events frame by frame (StandIn.Engine advances it); it draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using StandIn;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal,
        /// <summary>
        /// Unity's enum also has AnimatePhysics, valued 1, which this stub leaves out; UnscaledTime
        /// keeps Unity's value of 2.
        /// </summary>
        UnscaledTime = 2
    }

    public class Animator : Behaviour
    {
        [System.NonSerialized] private readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        [System.NonSerialized] private readonly HashSet<int> triggers = new HashSet<int>();
        [System.NonSerialized] private readonly Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();
        [System.NonSerialized] private LayerPlayback[] layers;

        public float speed { get; set; } = 1f;

        public AnimatorUpdateMode updateMode { get; set; }

        /// <summary>Without one the Animator only keeps its parameters and what Play was told.</summary>
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>Set in a prefab: turning the Animator or its object off keeps its states and parameters.</summary>
        public bool keepAnimatorControllerStateOnDisable { get; set; }

        /// <summary>The root's motion in the last frame: forward at the speed a root-motion state names, otherwise none.</summary>
        public Vector3 deltaPosition { get; private set; }

        public Quaternion deltaRotation
        {
            // This stub always returns identity, unlike Unity, where root motion gives the
            // rotation the root made in the last evaluated frame.
            get { return Quaternion.identity; }
        }

        /// <summary>A name's hash (its CRC-32), the same for the same name.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            return (int)~crc;
        }

        private T Get<T>(int id)
        {
            object value;
            return parameters.TryGetValue(id, out value) && value is T t ? t : default(T);
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public void SetBool(int id, bool value)
        {
            Sync();
            parameters[id] = value;
        }

        public bool GetBool(int id)
        {
            Sync();
            return Get<bool>(id);
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id)
        {
            Sync();
            triggers.Add(id);
        }

        public void ResetTrigger(string name)
        {
            Sync();
            triggers.Remove(StringToHash(name));
        }

        public void SetInteger(string name, int value)
        {
            SetInteger(StringToHash(name), value);
        }

        public void SetInteger(int id, int value)
        {
            Sync();
            parameters[id] = value;
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(StringToHash(name), value);
        }

        public void SetFloat(int id, float value)
        {
            Sync();
            parameters[id] = value;
        }

        public float GetFloat(string name)
        {
            Sync();
            return Get<float>(StringToHash(name));
        }

        /// <summary>
        /// This stub ignores the weight, and each layer still runs its states, transitions and
        /// events in Advance; Unity stores the weight and blends the layer's output by it.
        /// </summary>
        public void SetLayerWeight(int layerIndex, float weight)
        {
        }

        /// <summary>The state becomes the layer's current state at once, normalizedTime into it.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            Sync();
            if (layers == null)
            {
                // Without a playing controller, this stub records the state so that
                // GetCurrentAnimatorStateInfo reports it; Unity has no state to enter then and
                // only warns that the Animator is not playing an AnimatorController.
                states[layer] = new AnimatorStateInfo(stateNameHash, stateNameHash, 0, normalizedTime, 0f);
                return;
            }
            if (layer < 0 || layer >= layers.Length)
            {
                return;
            }
            AnimatorStateData state = layers[layer].Find(stateNameHash);
            if (state == null)
            {
                Debug.LogWarning("Animator.Play: State could not be found");
                return;
            }
            layers[layer].Enter(state, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sync();
            if (layers != null)
            {
                return layerIndex >= 0 && layerIndex < layers.Length ? layers[layerIndex].Info() : default(AnimatorStateInfo);
            }
            AnimatorStateInfo info;
            return states.TryGetValue(layerIndex, out info) ? info : default(AnimatorStateInfo);
        }

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
        {
            // This stub always returns an empty struct; Unity describes the transition the layer
            // is in, such as its normalized time and duration.
            return default(AnimatorTransitionInfo);
        }

        /// <summary>Transitions are instant: never between two states.</summary>
        public bool IsInTransition(int layerIndex)
        {
            // Unity returns true while a transition with a nonzero duration blends two states.
            return false;
        }

        #region Playback

        /// <summary>
        /// As in Unity, a controller plays only while the Animator is active and enabled; when it starts playing again
        /// (first use, or after its object or itself was turned off) every layer is back in its default state and the
        /// parameters at their defaults (unless keepAnimatorControllerStateOnDisable is set).
        /// </summary>
        private void Sync()
        {
            RuntimeAnimatorController controller = runtimeAnimatorController;
            if (controller == null || controller.layers == null || !isActiveAndEnabled)
            {
                if (controller == null || !keepAnimatorControllerStateOnDisable)
                {
                    layers = null;
                }
                return;
            }
            if (layers != null && layers[0].Controller == controller)
            {
                return;
            }
            // Clearing leaves every parameter reading as false or 0 until it is set; Unity instead
            // restores the default value each parameter has in the controller.
            parameters.Clear();
            triggers.Clear();
            layers = controller.layers.Select(l => new LayerPlayback(controller, l)).ToArray();
            if (layers.Length == 0)
            {
                layers = null;
            }
        }

        /// <summary>One frame: each layer's time moves on, animation events fire as their time passes, transitions are taken.</summary>
        internal void Advance()
        {
            Sync();
            if (layers == null || !isActiveAndEnabled)
            {
                return;
            }
            float delta = (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
            AnimatorStateData moving = layers[0].Current;
            // Root motion here is only forward motion, at the speed read from the float parameter
            // the state names, times delta and the state's speed; Unity takes it from the clips'
            // root curves, rotation included.
            deltaPosition = moving != null && !string.IsNullOrEmpty(moving.rootMotionSpeed)
                ? transform.forward * (Get<float>(StringToHash(moving.rootMotionSpeed)) * delta * moving.speed)
                : Vector3.zero;
            // This stub calls OnAnimatorMove only in frames with forward motion; Unity calls it
            // every frame the Animator updates while a script on the object defines it.
            if (deltaPosition != Vector3.zero)
            {
                // A behaviour's OnAnimatorMove takes the root motion over, as in Unity.
                foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
                {
                    MethodInfo method = FindEventMethod(mb.GetType(), "OnAnimatorMove");
                    if (method != null && method.GetParameters().Length == 0)
                    {
                        method.Invoke(mb, null);
                    }
                }
            }
            foreach (LayerPlayback layer in layers)
            {
                if (layer.Current == null)
                {
                    continue;
                }
                AnimatorStateData state = layer.Current;
                float from = layer.Time;
                layer.Time += delta * state.speed;
                FireEvents(layer, state, from);
                if (layers == null || layer.Current != state)
                {
                    // An event turned the Animator off or played another state.
                    break;
                }
                AnimatorTransitionData transition = layer.Layer.anyStateTransitions.FirstOrDefault(t => t.to != state.name && Holds(layer, t))
                    ?? state.transitions.FirstOrDefault(t => Holds(layer, t));
                if (transition != null)
                {
                    foreach (AnimatorConditionData c in transition.conditions.Where(c => c.mode == AnimatorConditionMode.If))
                    {
                        triggers.Remove(StringToHash(c.parameter));
                    }
                    layer.Enter(layer.Find(StringToHash(transition.to)), 0f);
                }
            }
            if (layers == null)
            {
                return;
            }
            foreach (LayerPlayback layer in layers.Where(l => l.Current != null))
            {
                foreach (AnimatedActiveData curve in layer.Current.activeCurves)
                {
                    transform.Find(curve.path)?.gameObject.SetActive(curve.active);
                }
            }
        }

        private bool Holds(LayerPlayback layer, AnimatorTransitionData transition)
        {
            if (transition.hasExitTime && layer.NormalizedTime < transition.exitTime)
            {
                return false;
            }
            foreach (AnimatorConditionData c in transition.conditions)
            {
                int id = StringToHash(c.parameter);
                object value;
                parameters.TryGetValue(id, out value);
                float number = value is int i ? i : value is float f ? f : 0f;
                bool on = triggers.Contains(id) || (value is bool b && b);
                bool holds;
                switch (c.mode)
                {
                    case AnimatorConditionMode.If: holds = on; break;
                    case AnimatorConditionMode.IfNot: holds = !on; break;
                    case AnimatorConditionMode.Greater: holds = number > c.threshold; break;
                    case AnimatorConditionMode.Less: holds = number < c.threshold; break;
                    case AnimatorConditionMode.Equals: holds = number == c.threshold; break;
                    default: holds = number != c.threshold; break;
                }
                if (!holds)
                {
                    return false;
                }
            }
            return transition.hasExitTime || transition.conditions.Length > 0;
        }

        /// <summary>The events whose time lies after from and up to the layer's time, in order; a looping state repeats them each cycle.</summary>
        private void FireEvents(LayerPlayback layer, AnimatorStateData state, float from)
        {
            float to = layer.Time;
            List<KeyValuePair<float, AnimationEventData>> due = new List<KeyValuePair<float, AnimationEventData>>();
            foreach (AnimationEventData e in state.events)
            {
                if (!state.loop || state.length <= 0f)
                {
                    if ((e.time > from || (from == 0f && layer.FreshlyEntered && e.time == 0f)) && e.time <= to)
                    {
                        due.Add(new KeyValuePair<float, AnimationEventData>(e.time, e));
                    }
                    continue;
                }
                for (float t = e.time + Mathf.Floor(from / state.length) * state.length; t <= to; t += state.length)
                {
                    if (t > from || (from == 0f && layer.FreshlyEntered && t == 0f))
                    {
                        due.Add(new KeyValuePair<float, AnimationEventData>(t, e));
                    }
                }
            }
            layer.FreshlyEntered = false;
            foreach (KeyValuePair<float, AnimationEventData> e in due.OrderBy(d => d.Key))
            {
                if (layers == null || layer.Current != state)
                {
                    return;
                }
                SendEvent(e.Value);
            }
        }

        /// <summary>Every behaviour on the Animator's object with a method of that name (any visibility) gets the call.</summary>
        private void SendEvent(AnimationEventData e)
        {
            bool received = false;
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = FindEventMethod(mb.GetType(), e.functionName);
                if (method == null || mb == null)
                {
                    continue;
                }
                received = true;
                ParameterInfo[] ps = method.GetParameters();
                object[] args = ps.Length == 0 ? null : new object[] { EventArgument(e, ps[0].ParameterType) };
                try
                {
                    object result = method.Invoke(mb, args);
                    if (result is System.Collections.IEnumerator routine && mb.isActiveAndEnabled)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
                catch (TargetInvocationException ex)
                {
                    Debug.LogException(ex.InnerException);
                }
            }
            if (!received)
            {
                Debug.LogError("'" + name + "' AnimationEvent '" + e.functionName + "' has no receiver! Are you missing a component?");
            }
        }

        private static MethodInfo FindEventMethod(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && (m.GetParameters().Length == 0 || IsEventParameter(m.GetParameters()[0].ParameterType)))
                    .OrderBy(m => m.GetParameters().Length)
                    .FirstOrDefault();
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        private static bool IsEventParameter(Type type)
        {
            // Unity also lets a receiver take an Object or the AnimationEvent itself, but such
            // methods are not found here.
            return type == typeof(string) || type == typeof(int) || type == typeof(float) || type.IsEnum;
        }

        private static object EventArgument(AnimationEventData e, Type type)
        {
            if (type == typeof(string))
            {
                return e.stringParameter;
            }
            if (type == typeof(float))
            {
                return e.floatParameter;
            }
            return type.IsEnum ? Enum.ToObject(type, e.intParameter) : (object)e.intParameter;
        }

        /// <summary>Where one layer of a controller stands: its current state and the seconds played in it.</summary>
        private sealed class LayerPlayback
        {
            public LayerPlayback(RuntimeAnimatorController controller, AnimatorLayerData layer)
            {
                Controller = controller;
                Layer = layer;
                Enter(Find(StringToHash(layer.defaultState ?? string.Empty)) ?? layer.states.FirstOrDefault(), 0f);
            }

            public RuntimeAnimatorController Controller { get; }
            public AnimatorLayerData Layer { get; }
            public AnimatorStateData Current { get; private set; }
            public float Time { get; set; }
            public bool FreshlyEntered { get; set; }

            public float NormalizedTime
            {
                get { return Current == null || Current.length <= 0f ? 1f : Time / Current.length; }
            }

            /// <summary>By the state's name or "Layer.Name", or their hashes.</summary>
            public AnimatorStateData Find(int hash)
            {
                return Layer.states.FirstOrDefault(s => StringToHash(s.name) == hash || StringToHash(Layer.name + "." + s.name) == hash);
            }

            public void Enter(AnimatorStateData state, float normalizedTime)
            {
                Current = state;
                Time = state == null ? 0f : normalizedTime * state.length;
                FreshlyEntered = true;
            }

            public AnimatorStateInfo Info()
            {
                if (Current == null)
                {
                    return default(AnimatorStateInfo);
                }
                return new AnimatorStateInfo(StringToHash(Layer.name + "." + Current.name), StringToHash(Current.name),
                    string.IsNullOrEmpty(Current.tag) ? 0 : StringToHash(Current.tag), NormalizedTime, Current.length);
            }
        }

        #endregion
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int fullPathHash, int shortNameHash, int tagHash, float normalizedTime, float length)
        {
            this.fullPathHash = fullPathHash;
            this.shortNameHash = shortNameHash;
            this.tagHash = tagHash;
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        public int fullPathHash { get; }

        public int shortNameHash { get; }

        /// <summary>Played time over the state's length: past 1 once a state has played through, rising each cycle of a loop.</summary>
        public float normalizedTime { get; }

        public float length { get; }

        public int tagHash { get; }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return fullPathHash != 0 && (hash == fullPathHash || hash == shortNameHash);
        }

        public bool IsTag(string tag)
        {
            return tagHash != 0 && Animator.StringToHash(tag) == tagHash;
        }
    }

    public struct AnimatorTransitionInfo
    {
        public float normalizedTime
        {
            // This stub always returns 0; Unity reports how far the transition has progressed,
            // from 0 to 1.
            get { return 0f; }
        }
    }
}
