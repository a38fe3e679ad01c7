// Stand-in for Unity's Instantiate (Unity engine): copies an object tree with its components' kept field values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Cloner
    {
        public static Transform TransformOf(Object o)
        {
            return (o as GameObject)?.transform ?? (o as Component)?.transform;
        }

        public static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (sourceRoot == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Engine.Suspend();
            GameObject root = CopyTree(sourceRoot, map);
            root.name = sourceRoot.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map);
                    Placeholders.CopyKeptEmpty(c, (Component)pair.Value);
                }
            }
            if (parent != null)
            {
                root.transform.SetParent(parent, worldPositionStays);
            }
            Engine.Resume(root);
            return (Object)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name);
            map[source] = copy;
            copy.layer = source.layer;
            copy.tag = source.tag;
            if (!source.activeSelf)
            {
                copy.SetActive(false);
            }
            if (source.transform is RectTransform)
            {
                copy.AddComponent<RectTransform>();
            }
            CopyFields(source.transform, copy.transform, map);
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    cc.gameObject = copy;
                    copy.components.Add(cc);
                    map[c] = cc;
                    if (c is Behaviour b && !b.enabled)
                    {
                        ((Behaviour)cc).enabled = false;
                    }
                }
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        internal static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Serialization.Fields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map, Serialization.IsEngineType(f.DeclaringType)));
            }
            if (source is Transform st)
            {
                Transform tt = (Transform)target;
                tt.localPosition = st.localPosition;
                tt.localRotation = st.localRotation;
                tt.localScale = st.localScale;
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map, bool engineField)
        {
            // A null field stays null in the copy here. Unity's serializer gives a null field of a
            // serializable plain class a new instance instead.
            if (value == null || value is string || value.GetType().IsValueType || value is Delegate)
            {
                return value;
            }
            object mapped;
            if (map.TryGetValue(value, out mapped))
            {
                return mapped;
            }
            if (value is Object)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, engineField), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map, engineField));
                }
                return copy;
            }
            Type type = value.GetType();
            if ((type.IsSerializable || engineField) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object copy = Activator.CreateInstance(type, true);
                // Mapping the copy makes fields that share one plain object share its copy too.
                // Unity's serializer copies such an object separately for each field.
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
