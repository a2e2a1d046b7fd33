// Stand-in for Unity's serializer, the two things it does at run time here: the empty values a scene load gives
// to serialized fields left null, and the copy of serialized fields that Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        /// <summary>
        /// Nesting is followed only to depth 7 here, while Unity's serializer stops at a depth of
        /// 10.
        /// </summary>
        const int MaxDepth = 7;

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        /// <summary>Public or [SerializeField] fields; a stand-in's own component keeps all of its state.</summary>
        static bool IsSerialized(FieldInfo f)
        {
            if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (f.DeclaringType.Assembly == typeof(Object).Assembly) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t) && t != typeof(string);
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        internal static void ApplyDefaults(object target) { ApplyDefaults(target, 0); }

        static void ApplyDefaults(object target, int depth)
        {
            if (depth > MaxDepth) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (f.IsStatic || !IsSerialized(f) || f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                object value = f.GetValue(target);
                if (value == null)
                {
                    // Fields holding nested arrays or lists also get empty values here, although
                    // Unity's serializer skips such fields.
                    Type t = f.FieldType;
                    if (t == typeof(string)) value = "";
                    else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (IsList(t) || IsSerializableClass(t)) value = Activator.CreateInstance(t, true);
                    if (value != null) f.SetValue(target, value);
                }
                if (value != null && IsSerializableClass(value.GetType())) ApplyDefaults(value, depth + 1);
            }
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
                if (!f.IsStatic && IsSerialized(f)) f.SetValue(target, Copy(f.GetValue(source), map, 0));
        }

        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            // An event listener on an object of the copied hierarchy is rebound to that object's copy, as Unity
            // remaps the persistent listeners of a prefab instance.
            var call = value as Delegate;
            if (call != null)
            {
                Object mappedTarget;
                return call.Target is Object && call.GetInvocationList().Length == 1 && map.TryGetValue((Object)call.Target, out mappedTarget)
                    ? Delegate.CreateDelegate(call.GetType(), mappedTarget, call.Method) : value;
            }
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            var obj = value as Object;
            if (obj != null) { Object mapped; return map.TryGetValue(obj, out mapped) ? mapped : obj; }
            if (depth > MaxDepth) return value;
            var array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (IsList(value.GetType()))
            {
                var list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value) list.Add(Copy(item, map, depth + 1));
                return list;
            }
            // Every instance field of a nested object is copied here, serialized or not, while
            // Unity's Instantiate carries over only serialized fields.
            if (IsSerializableClass(value.GetType()) || value.GetType().IsValueType && !value.GetType().IsPrimitive)
            {
                object copy = value.GetType().IsValueType ? value : RuntimeHelpers.GetUninitializedObject(value.GetType());
                foreach (FieldInfo f in Fields(value.GetType()))
                    if (!f.IsStatic) f.SetValue(copy, Copy(f.GetValue(value), map, depth + 1));
                return copy;
            }
            // An object of a class Unity cannot serialize is shared by reference with the copy
            // here. Unity leaves such a field out of the copy.
            return value;
        }
    }
}
