// Stand-in for UnityEngine.Animator (Unity engine): keeps its parameters and the state it was told to play; plays nothing.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal,
        UnscaledTime = 2
    }

    public class Animator : Behaviour
    {
        [System.NonSerialized] private readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        [System.NonSerialized] private readonly Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();

        public float speed { get; set; } = 1f;

        public AnimatorUpdateMode updateMode { get; set; }

        /// <summary>Nothing moves the root: no motion.</summary>
        public Vector3 deltaPosition
        {
            get { return Vector3.zero; }
        }

        public Quaternion deltaRotation
        {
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
            parameters[id] = value;
        }

        public bool GetBool(int id)
        {
            return Get<bool>(id);
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id)
        {
            parameters[id] = true;
        }

        public void ResetTrigger(string name)
        {
            parameters[StringToHash(name)] = false;
        }

        public void SetInteger(string name, int value)
        {
            SetInteger(StringToHash(name), value);
        }

        public void SetInteger(int id, int value)
        {
            parameters[id] = value;
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(StringToHash(name), value);
        }

        public void SetFloat(int id, float value)
        {
            parameters[id] = value;
        }

        public float GetFloat(string name)
        {
            return Get<float>(StringToHash(name));
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
        }

        /// <summary>The state becomes the layer's current state at once; nothing runs in it.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            states[layer] = new AnimatorStateInfo(StringToHash(stateName), normalizedTime);
        }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            states[layer] = new AnimatorStateInfo(stateNameHash, normalizedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info;
            return states.TryGetValue(layerIndex, out info) ? info : default(AnimatorStateInfo);
        }

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
        {
            return default(AnimatorTransitionInfo);
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int hash, float normalizedTime)
        {
            fullPathHash = hash;
            this.normalizedTime = normalizedTime;
        }

        public int fullPathHash { get; }

        /// <summary>Where Play started the state; nothing advances it.</summary>
        public float normalizedTime { get; }

        /// <summary>The states the stand-in knows carry no tags.</summary>
        public int tagHash
        {
            get { return 0; }
        }

        public bool IsName(string name)
        {
            return fullPathHash != 0 && Animator.StringToHash(name) == fullPathHash;
        }

        public bool IsTag(string tag)
        {
            return false;
        }
    }

    public struct AnimatorTransitionInfo
    {
        public float normalizedTime
        {
            get { return 0f; }
        }
    }
}
