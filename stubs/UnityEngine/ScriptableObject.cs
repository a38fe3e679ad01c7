// Stand-in for UnityEngine.ScriptableObject (Unity engine): a data asset; Awake and OnEnable run when it is made.
using System;
using StandIn;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject asset = (ScriptableObject)Activator.CreateInstance(type, true);
            StandIn.Serialization.FillEmpty(asset);
            asset.name = string.Empty;
            asset.Enable();
            return asset;
        }

        internal void Enable()
        {
            Engine.CallMethod(this, "Awake");
            Engine.CallMethod(this, "OnEnable");
        }
    }
}
