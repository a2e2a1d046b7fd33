// Stand-in for Unity's Object: names, instance ids, Unity's null rules for destroyed objects,
// Instantiate (a deep copy with references inside the copy remapped), Destroy and the Find helpers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public class Object
    {
        static int s_nextId;

        [NonSerialized] internal bool m_destroyed;
        [NonSerialized] int m_instanceId = ++s_nextId;
        [NonSerialized] string m_name = "";

        public virtual string name { get { return m_name; } set { m_name = value; } }

        public int GetInstanceID() { return m_instanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override int GetHashCode() { return m_instanceId; }

        /// <summary>
        /// Unity's Equals treats a destroyed object as equal to null, as its == does. This stub
        /// compares references only, so a destroyed object never equals null here.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        internal static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null, false); }
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object { return (T)Clone(original, parent, null, null, instantiateInWorldSpace); }

        static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldSpace)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            Component asComponent = original as Component;
            GameObject source = original as GameObject ?? (asComponent != null ? asComponent.gameObject : null);
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                SerializedFields.CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            GameObject root = source.CloneHierarchy(map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component && !(pair.Key is Transform))
                    SerializedFields.CopyFields(pair.Key, pair.Value, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Transform)
                    ((Transform)pair.Value).CopyLocal((Transform)pair.Key);
            root.name = source.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, worldSpace);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            root.AttachToScene();
            return asComponent != null ? map[asComponent] : root;
        }

        // ---- Destroy ----

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        /// <summary>
        /// allowDestroyingAssets is ignored here, so an asset is destroyed like any other object.
        /// Unity refuses to destroy an asset and logs an error unless the flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }

        internal virtual void DestroyNow() { m_destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go != null) go.transform.root.gameObject.m_dontDestroyOnLoad = true;
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.SceneObjects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.Components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }
    }
}
