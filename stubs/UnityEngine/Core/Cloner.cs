// Stand-in for the Unity engine (UnityEngine): the copying behind Object.Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly HashSet<Type> s_EngineBases = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject),
        };

        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        // Every instance field of the type and its bases, up to (excluding) the engine base classes.
        internal static FieldInfo[] GetCopyFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out FieldInfo[] fields))
            {
                return fields;
            }
            var list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != null && !s_EngineBases.Contains(t); t = t.BaseType)
            {
                list.AddRange(t.GetFields(flags));
            }
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if (source is null && original is Component comp)
            {
                source = comp.m_GameObject;
            }
            if (source is null)
            {
                return CloneAsset(original);
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, map);
            root.m_Name = source.m_Name + "(Clone)";

            Transform src = source.m_Transform;
            Transform dst = root.m_Transform;
            if (parent != null && !worldPositionStays)
            {
                dst.m_LocalPosition = src.m_LocalPosition;
                dst.m_LocalRotation = src.m_LocalRotation;
                dst.m_LocalScale = src.m_LocalScale;
                dst.SetParentCore(parent, false);
            }
            else
            {
                dst.m_LocalPosition = src.position;
                dst.m_LocalRotation = src.rotation;
                dst.m_LocalScale = src.m_LocalScale;
                if (parent != null)
                {
                    dst.SetParentCore(parent, true);
                }
            }
            if (setPose)
            {
                dst.position = position;
                dst.rotation = rotation;
            }

            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Value is Component c && !(c is Transform))
                {
                    Remap(c, map);
                }
            }
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                pair.Value.OnCloned();
            }

            if (root.activeInHierarchy)
            {
                EngineLoop.Activate(root);
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.m_Name, source.m_Transform.GetType(), true);
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;

            Transform st = source.m_Transform;
            Transform t = go.m_Transform;
            t.CopyLocalFrom(st);
            map[st] = t;

            foreach (Component original in source.m_Components)
            {
                if (original is Transform || original.m_Destroyed)
                {
                    continue;
                }
                Type type = original.GetType();
                var copy = (Component)RuntimeHelpers.GetUninitializedObject(type);
                copy.m_InstanceID = Object.NewInstanceID();
                copy.m_GameObject = go;
                if (original is Behaviour ob)
                {
                    ((Behaviour)copy).m_Enabled = ob.m_Enabled;
                }
                // Every instance field is copied by reflection, private and non-serialized ones
                // included, and no constructor or field initializer runs; Unity's Instantiate
                // copies only serialized fields and leaves the rest at their initial values.
                foreach (FieldInfo f in GetCopyFields(type))
                {
                    f.SetValue(copy, f.GetValue(original));
                }
                go.m_Components.Add(copy);
                if (copy is MonoBehaviour mb)
                {
                    EngineLoop.s_Behaviours.Add(mb);
                }
                map[original] = copy;
            }

            foreach (Transform child in st.m_Children)
            {
                if (child.m_GameObject.m_Destroyed)
                {
                    continue;
                }
                GameObject cc = CloneTree(child.m_GameObject, map);
                cc.m_Transform.m_Parent = t;
                t.m_Children.Add(cc.m_Transform);
            }
            return go;
        }

        private static void Remap(Component c, Dictionary<Object, Object> map)
        {
            // Only direct Object fields and one-dimensional arrays or List<> of references are
            // remapped to the clone's own objects, and such an array or list holding no mapped
            // item stays shared; any other reference value, such as a plain serializable class, is
            // shared with the original, whereas Unity deep-copies serialized data and remaps the
            // references inside it.
            foreach (FieldInfo f in GetCopyFields(c.GetType()))
            {
                object value = f.GetValue(c);
                if (value == null)
                {
                    continue;
                }
                if (value is Object o)
                {
                    if (map.TryGetValue(o, out Object mapped))
                    {
                        f.SetValue(c, mapped);
                    }
                }
                else if (value is Array array)
                {
                    Type elementType = array.GetType().GetElementType();
                    if (!elementType.IsValueType && array.Rank == 1 && ContainsMapped(array, map))
                    {
                        Array copy = Array.CreateInstance(elementType, array.Length);
                        for (int i = 0; i < array.Length; i++)
                        {
                            copy.SetValue(MapItem(array.GetValue(i), map), i);
                        }
                        f.SetValue(c, copy);
                    }
                }
                else if (value is IList list && value.GetType().IsGenericType
                    && value.GetType().GetGenericTypeDefinition() == typeof(List<>)
                    && !value.GetType().GetGenericArguments()[0].IsValueType
                    && ContainsMapped(list, map))
                {
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        copy.Add(MapItem(item, map));
                    }
                    f.SetValue(c, copy);
                }
            }
        }

        private static bool ContainsMapped(IEnumerable items, Dictionary<Object, Object> map)
        {
            foreach (object item in items)
            {
                if (item is Object o && map.ContainsKey(o))
                {
                    return true;
                }
            }
            return false;
        }

        private static object MapItem(object item, Dictionary<Object, Object> map)
        {
            if (item is Object o && map.TryGetValue(o, out Object mapped))
            {
                return mapped;
            }
            return item;
        }

        private static Object CloneAsset(Object original)
        {
            Type type = original.GetType();
            var copy = (Object)RuntimeHelpers.GetUninitializedObject(type);
            copy.m_InstanceID = Object.NewInstanceID();
            foreach (FieldInfo f in GetCopyFields(type))
            {
                f.SetValue(copy, f.GetValue(original));
            }
            copy.m_Name = original.m_Name + "(Clone)";
            copy.OnCloned();
            if (copy is ScriptableObject)
            {
                Messages.Send(copy, "Awake");
                Messages.Send(copy, "OnEnable");
            }
            return copy;
        }
    }
}
