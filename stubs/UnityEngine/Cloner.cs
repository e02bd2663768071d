// Stand-in for Unity's Object.Instantiate machinery: a deep copy of a GameObject tree with all its components,
// copying fields as Unity serializes them (public or [SerializeField], of serializable types); references into
// the copied tree point to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Vector3? position)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Unity also clones other Objects, such as ScriptableObjects; this stub throws for
            // anything that is neither a GameObject nor a component.
            if (source == null) throw new ArgumentException("Only GameObjects and components can be instantiated here.");
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            if (position.HasValue) copy.transform.localPos = position.Value;
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), map, 0);
            Engine.PlaceRoot(copy, Engine.CreationScene());
            Engine.RefreshTree(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject from, Transform parent, Dictionary<Object, Object> map)
        {
            var to = new GameObject(from.name, from.transform is RectTransform) { layer = from.layer, tag = from.tag };
            to.SetActiveRaw(from.activeSelf);
            map[from] = to;
            Transform ft = from.transform, tt = to.transform;
            map[ft] = tt;
            tt.localPos = ft.localPos;
            tt.localScl = ft.localScl;
            tt.localEuler = ft.localEuler;
            if (parent != null) { tt.parentT = parent; parent.children.Add(tt); }
            foreach (var c in from.components)
            {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                Engine.Attach(to, cc);
                map[c] = cc;
            }
            if (ft is RectTransform rt) CopyFields(rt, tt, typeof(RectTransform), map, 0);
            foreach (var child in ft.children) CopyTree(child.gameObject, tt, map);
            return to;
        }

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(type))
                f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, depth));
        }

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] found)) return found;
            var list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(flags))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && Serializable(f.FieldType))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        /// <summary>Copied as is: primitives, enums, strings and the engine's own structs (Vector3, Color, ...).</summary>
        static bool Plain(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType && t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine";
        }

        static bool Custom(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
                && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);
        }

        static bool Element(Type t) { return Plain(t) || typeof(Object).IsAssignableFrom(t) || Custom(t); }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
            return Element(t);
        }

        static object Copy(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            // A null string stays null in the copy here, where Unity's serializer gives the copy
            // an empty string.
            if (Plain(type)) return value;
            if (typeof(Object).IsAssignableFrom(type))
                return value is Object o && map.TryGetValue(o, out Object mapped) ? mapped : value;
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                var src = (Array)value ?? Array.CreateInstance(et, 0);
                var arr = Array.CreateInstance(et, src.Length);
                for (int i = 0; i < src.Length; i++) arr.SetValue(Copy(src.GetValue(i), et, map, depth), i);
                return arr;
            }
            if (type.IsGenericType)
            {
                Type et = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                if (value != null) foreach (var item in (IList)value) list.Add(Copy(item, et, map, depth));
                return list;
            }
            if (depth >= 10) return type.IsValueType ? Activator.CreateInstance(type) : null;
            object result = Activator.CreateInstance(type, true);
            if (value != null) CopyFields(value, result, type, map, depth + 1);
            return result;
        }
    }
}
