// Stand-in for the Unity engine (no engine on this machine): what Unity's serializer does for Instantiate and new components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Serializer
    {
        /// <summary>
        /// Past eight levels a copy or default gives null in this stub; Unity's serializer stops at
        /// a depth of ten.
        /// </summary>
        const int MaxDepth = 8;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = original is Component component ? component.gameObject : (GameObject)original;
            GameObject clone = CloneTree(root, map);
            clone.name = root.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, pair.Value, map, 0);
            Transform t = clone.transform;
            t.SetParentRaw(parent);
            if (parent is null || worldPositionStays)
                t.position = root.transform.position;
            PlayerLoop.Adopt(clone);
            return (Object)map[original];
        }

        // Each component a new instance (its field initializers run), its serialized fields copied later.
        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform);
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelf = source.activeSelf;
            go.transform.CopyFrom(source.transform);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                    continue;
                var copy = (Component)New(c.GetType());
                if (c is Behaviour b)
                    ((Behaviour)copy).enabledValue = b.enabledValue;
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParentRaw(go.transform);
            return go;
        }

        // A serialized list, array or [Serializable] class field is never null.
        internal static void FillDefaults(object target, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
                if (f.GetValue(target) == null)
                {
                    object empty = Empty(f.FieldType, depth + 1);
                    if (empty != null)
                        f.SetValue(target, empty);
                }
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
                f.SetValue(target, Copy(f.GetValue(source), f.FieldType, map, depth + 1));
        }

        // References into the cloned hierarchy point to the clone; other objects are kept.
        static object Copy(object value, Type type, Dictionary<object, object> map, int depth)
        {
            if (value == null)
                return Empty(type, depth);
            if (value is Object o)
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            // A struct is returned as it is, so a list or class held inside it stays shared with
            // the original, while Unity copies each serialized field of the struct.
            if (type.IsValueType || value is string)
                return value;
            if (depth > MaxDepth)
                return null;
            if (value is Array array)
            {
                Type element = type.GetElementType();
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Copy(array.GetValue(i), element, map, depth), i);
                return copy;
            }
            if (IsList(type))
            {
                Type element = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                    copy.Add(Copy(item, element, map, depth));
                return copy;
            }
            // The copy takes the value's runtime class, so a derived object stays derived; Unity,
            // without [SerializeReference], rebuilds the field as its declared class.
            object clone = New(value.GetType());
            CopyFields(value, clone, map, depth);
            return clone;
        }

        static object Empty(Type type, int depth)
        {
            if (depth > MaxDepth)
                return null;
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (IsList(type))
                return Activator.CreateInstance(type);
            if (!IsSerializableClass(type))
                return null;
            object instance = New(type);
            FillDefaults(instance, depth);
            return instance;
        }

        static object New(Type type)
        {
            return Activator.CreateInstance(type, true);
        }

        // Unity's rule: public or [SerializeField]; not static, readonly or [NonSerialized]; of a type it serializes.
        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached))
                return cached;
            var found = new List<FieldInfo>();
            for (Type t = type; t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Serializable(f.FieldType))
                        found.Add(f);
            return fieldCache[type] = found.ToArray();
        }

        /// <summary>
        /// Arrays of arrays, multidimensional arrays, lists of lists and any non-generic struct
        /// without [Serializable] pass this test, though Unity serializes none of them apart from
        /// its own built-in structs.
        /// </summary>
        static bool Serializable(Type type)
        {
            if (type.IsArray)
                return Serializable(type.GetElementType());
            if (IsList(type))
                return Serializable(type.GetGenericArguments()[0]);
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || type.IsValueType && !type.IsGenericType || IsSerializableClass(type);
        }

        static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.IsGenericTypeDefinition && type.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && !(type.Namespace ?? "").StartsWith("System");
        }

        static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }
    }
}
