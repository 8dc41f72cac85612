// Stand-in for the Unity engine: what its serializer guarantees (no null serializable field) and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serialization
    {
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        private static bool IsSerializableClass(Type t) =>
            t.IsClass && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && (t.IsSerializable || typeof(UnityEventBase).IsAssignableFrom(t) || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)));

        /// <summary>A loaded or added component never holds null in a serialized field of a serializable class.</summary>
        internal static void FillNullFields(object target)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                // Only strings and serializable classes with a parameterless constructor are
                // filled; a null array field stays null here, where Unity's serializer gives an
                // empty array.
                if (f.FieldType == typeof(string)) f.SetValue(target, "");
                else if (IsSerializableClass(f.FieldType) && f.FieldType.GetConstructor(Type.EmptyTypes) != null) f.SetValue(target, Activator.CreateInstance(f.FieldType));
            }
        }

        internal static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object clone) ? clone : o;
                case string _: return value;
                case UnityEventBase _: return Activator.CreateInstance(value.GetType());
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) copy.Add(Copy(item, map));
                    return copy;
                case Array array:
                    var arrayCopy = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(Copy(array.GetValue(i), map), i);
                    return arrayCopy;
            }
            Type type = value.GetType();
            // A field of a class that is not serializable is shared with the clone by reference,
            // whereas Unity does not copy such a field at all, so its clone keeps its own initial
            // value.
            if (type.IsPrimitive || type.IsEnum || !(type.IsSerializable || type.IsValueType)) return value;
            object result = type.IsValueType ? value : Activator.CreateInstance(type, true);
            foreach (FieldInfo f in SerializedFields(type)) f.SetValue(result, Copy(f.GetValue(value), map));
            return result;
        }
    }

    internal static class Cloner
    {
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            bool wasLoading = Engine.loading;
            Engine.loading = true;
            GameObject root = CloneTree(original, map);
            root.name = original.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component source && !(source is Transform))
                    foreach (FieldInfo f in Serialization.SerializedFields(source.GetType()))
                        f.SetValue(pair.Value, Serialization.Copy(f.GetValue(source), map));
            root.transform.SetParent(parent, false);
            Engine.loading = wasLoading;
            Engine.WakeTree(root);
            return root;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(original.name) { tag = original.tag };
            if (original.transform is RectTransform) clone.AddComponent<RectTransform>();
            map[original] = clone;
            map[original.transform] = clone.transform;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                Component copy = clone.Attach(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                map[c] = copy;
            }
            Transform t = clone.transform;
            t.CopyValuesFrom(original.transform);
            if (!original.activeSelf) clone.SetActive(false);
            foreach (Transform child in original.transform)
                CloneTree(child.gameObject, map).transform.SetParent(t, false);
            return clone;
        }
    }
}
