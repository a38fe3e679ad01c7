// Stand-in for Unity's serialization rules (Unity engine): which fields a scene, prefab or asset keeps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Serialization
    {
        private static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The stand-ins' own types keep all their state; the game's types keep Unity's serialized fields.</summary>
        public static bool IsEngineType(Type type)
        {
            return type.Assembly == typeof(Object).Assembly;
        }

        /// <summary>Instance fields Unity keeps: public or [SerializeField], not [NonSerialized], not readonly, of a kept type.</summary>
        public static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (!cache.TryGetValue(type, out fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized)
                        {
                            continue;
                        }
                        // Unlike Unity, fields declared by engine types are kept whatever their
                        // access or readonly state, delegates aside; only fields of the game's
                        // types go through the public-or-SerializeField test.
                        if (IsEngineType(t) ? !IsKeptEngineField(f) : !IsKeptField(f))
                        {
                            continue;
                        }
                        list.Add(f);
                    }
                }
                fields = list.ToArray();
                cache[type] = fields;
            }
            return fields;
        }

        private static bool IsKeptEngineField(FieldInfo f)
        {
            return !typeof(Delegate).IsAssignableFrom(f.FieldType);
        }

        private static bool IsKeptField(FieldInfo f)
        {
            if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
            {
                return false;
            }
            return IsKeptType(f.FieldType);
        }

        public static bool IsKeptType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsKeptElement(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsKeptElement(type.GetGenericArguments()[0]);
            }
            return IsKeptElement(type);
        }

        private static bool IsKeptElement(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                return false;
            }
            if (IsEngineType(type) && type.IsValueType)
            {
                return true;
            }
            return type.IsSerializable && !type.IsAbstract && !type.IsInterface && !typeof(Delegate).IsAssignableFrom(type)
                && !type.IsGenericTypeDefinition && !typeof(IDictionary).IsAssignableFrom(type);
        }

        /// <summary>As Unity leaves deserialized fields: no null strings, arrays, lists or serializable class values.</summary>
        public static void FillEmpty(object target, int depth = 0)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (IsEngineType(f.DeclaringType) || f.GetValue(target) != null)
                {
                    continue;
                }
                object value = EmptyValue(f.FieldType, depth);
                if (value != null)
                {
                    f.SetValue(target, value);
                }
            }
        }

        public static object EmptyValue(Type type, int depth)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            // Class values are made at depths 0 to 6, so seven nested levels, and deeper ones stay
            // null, where Unity goes down ten levels.
            if (!type.IsValueType && !typeof(Object).IsAssignableFrom(type) && depth < 7 && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object value = Activator.CreateInstance(type, true);
                FillEmpty(value, depth + 1);
                return value;
            }
            return null;
        }
    }
}
