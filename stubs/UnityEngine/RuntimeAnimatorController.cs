// Stand-in for UnityEngine.RuntimeAnimatorController (Unity engine): an animator controller asset as plain data: layers of
// states (name, tag, length, loop, animation events, curves on objects' active state) and the transitions between them;
// an Animator plays it without drawing.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Read from a bundle entry {"$type": "RuntimeAnimatorController", "layers": [...]}. A layer starts in its defaultState
    /// (or its first state); its anyStateTransitions are tried before the current state's own transitions.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        public StandIn.AnimatorLayerData[] layers = new StandIn.AnimatorLayerData[0];
    }
}

namespace StandIn
{
    [Serializable]
    public class AnimatorLayerData
    {
        public string name = "Base Layer";
        public string defaultState;
        public AnimatorStateData[] states = new AnimatorStateData[0];
        public AnimatorTransitionData[] anyStateTransitions = new AnimatorTransitionData[0];
    }

    [Serializable]
    public class AnimatorStateData
    {
        public string name;
        public string tag;
        /// <summary>Seconds the state's clip lasts; 0 for a state with no clip.</summary>
        public float length;
        public bool loop;
        public float speed = 1f;
        /// <summary>A float parameter naming the speed (units a second) at which the state's clip moves the root forward, as a locomotion blend tree does; empty for none.</summary>
        public string rootMotionSpeed;
        public AnimationEventData[] events = new AnimationEventData[0];
        public AnimatedActiveData[] activeCurves = new AnimatedActiveData[0];
        public AnimatorTransitionData[] transitions = new AnimatorTransitionData[0];
    }

    /// <summary>At time (seconds into the state) the Animator calls functionName on its object's components.</summary>
    [Serializable]
    public class AnimationEventData
    {
        public string functionName;
        public float time;
        public string stringParameter;
        public int intParameter;
        public float floatParameter;
    }

    /// <summary>A clip's curve on an object's active state: while the state plays, the object at path (below the Animator's object) is kept active or inactive.</summary>
    [Serializable]
    public class AnimatedActiveData
    {
        public string path;
        public bool active;
    }

    /// <summary>Taken when every condition holds and, with hasExitTime, once the state has played to exitTime (normalized).</summary>
    [Serializable]
    public class AnimatorTransitionData
    {
        public string to;
        public bool hasExitTime;
        public float exitTime = 1f;
        public AnimatorConditionData[] conditions = new AnimatorConditionData[0];
    }

    public enum AnimatorConditionMode
    {
        If,
        IfNot,
        Greater,
        Less,
        Equals,
        NotEqual
    }

    /// <summary>If/IfNot test a bool or a trigger (a trigger is used up by the transition); the rest compare an int or float with threshold.</summary>
    [Serializable]
    public class AnimatorConditionData
    {
        public AnimatorConditionMode mode;
        public string parameter;
        public float threshold;
    }
}
