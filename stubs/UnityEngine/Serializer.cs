// Stand-in for the Unity engine's serializer: fills the null serialized fields of a new component,
// and copies a hierarchy for Instantiate (serialized fields deep, references inside it remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    static class Serializer
    {
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        yield return f;
        }

        static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
            && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>Gives each null serialized string, serializable class, list and array an empty value.</summary>
        internal static void FillNulls(object obj, int depth = 0)
        {
            foreach (var f in Fields(obj.GetType()))
            {
                if (f.GetValue(obj) != null) continue;
                var t = f.FieldType;
                object value = t == typeof(string) ? ""
                    : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0)
                    : IsList(t) || IsSerializableClass(t) ? Activator.CreateInstance(t, true)
                    : null;
                if (value == null) continue;
                // Recursion stops once depth reaches 7, so classes nested deeper keep null fields;
                // Unity's serializer has a depth limit of 10.
                if (depth < 7 && IsSerializableClass(t)) FillNulls(value, depth + 1);
                f.SetValue(obj, value);
            }
        }

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, map);
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
            {
                foreach (var f in Fields(pair.Key.GetType()))
                    f.SetValue(pair.Value, Copy(f.GetValue(pair.Key), map));
                if (pair.Value is MonoBehaviour b) Engine.Register(b);
            }
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent);
            copy.SetActive(source.activeSelf);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.active = false;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform rect) ((RectTransform)copy.transform).rect = rect.rect;
            foreach (var c in source.components.Where(c => c is not Transform))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform);
                childCopy.active = child.gameObject.activeSelf;
            }
            return copy;
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case UnityEventBase e: return e.CloneWith(o => o is Object key && map.TryGetValue(key, out var m) ? m : o);
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(Copy(a.GetValue(i), map), i);
                    return array;
            }
            var t = value.GetType();
            if (IsList(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value) list.Add(Copy(item, map));
                return list;
            }
            // A serialized field holding a class not marked serializable keeps the same object in
            // the copy; Unity does not serialize such a field, so its clone would not share it.
            if (!IsSerializableClass(t)) return value;
            var clone = Activator.CreateInstance(t, true);
            foreach (var f in Fields(t)) f.SetValue(clone, Copy(f.GetValue(value), map));
            return clone;
        }
    }
}
