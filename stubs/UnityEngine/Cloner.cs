// Stand-in for the Unity engine's Instantiate (UnityEngine): clones an object with its children and
// components, copies the serialized fields and points references into the original at the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        static readonly HashSet<string> EngineOwned = new HashSet<string> { "_parent", "_children", "_gameObject", "_destroyed", "_awoken", "_started", "_components", "_scene" };

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            var so = original as ScriptableObject;
            if (so != null)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(original.GetType(), true);
                CopyFields(so, copy, new Dictionary<object, object>());
                // The copy keeps the original's name with no "(Clone)" suffix, unlike Unity's
                // Instantiate, which adds it for ScriptableObjects too.
                return copy;
            }
            // A null original ends in a NullReferenceException here, unlike Unity's Instantiate,
            // which throws an ArgumentException for a null object.
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            var root = Build(source, map);
            var pairs = map.Where(p => p.Key is Component).ToList();
            foreach (var pair in pairs)
                CopyFields(pair.Key, pair.Value, map);
            root.name = source.name + "(Clone)";
            bool active = root._activeSelf;
            root._activeSelf = false;
            if (parent != null)
                root.transform.SetParent(parent, worldPositionStays);
            root.SetActive(active);
            return (Object)map[original];
        }

        static GameObject Build(GameObject source, Dictionary<object, object> map)
        {
            var clone = new GameObject(source.name, false);
            map[source] = clone;
            foreach (var c in source._components.Where(c => !c._destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.AddClonedComponent(copy);
                map[c] = copy;
            }
            clone._activeSelf = source._activeSelf;
            foreach (var child in source.transform._children)
            {
                var childClone = Build(child.gameObject, map);
                childClone.transform._parent = clone.transform;
                clone.transform._children.Add(childClone.transform);
            }
            return clone;
        }

        static bool EngineType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (EngineOwned.Contains(f.Name) || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        continue;
                    if (!EngineType(t) && !Serialized(f))
                        continue;
                    f.SetValue(to, Copy(f.GetValue(from), map, 0));
                }
            }
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsNotSerialized)
                return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                return false;
            var t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                t = t.GetGenericArguments()[0];
            return t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsSerializable || t.GetCustomAttribute<SerializableAttribute>() != null || EngineType(t);
        }

        static object Copy(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsValueType || depth > 8)
                return value;
            object mapped;
            if (map.TryGetValue(value, out mapped))
                return mapped;
            if (value is Object)
                return value;
            var array = value as Array;
            if (array != null)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            var type = value.GetType();
            if (value is IList && type.IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                    list.Add(Copy(item, map, depth + 1));
                return list;
            }
            if (type.GetCustomAttribute<SerializableAttribute>() != null && type.GetConstructor(Type.EmptyTypes) != null && !(type.Namespace ?? "").StartsWith("System"))
            {
                var copy = Activator.CreateInstance(type);
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
