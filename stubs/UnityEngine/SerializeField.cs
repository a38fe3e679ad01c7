// Stand-in for UnityEngine.SerializeField (Unity engine): marks a non-public field that scenes and assets keep.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
