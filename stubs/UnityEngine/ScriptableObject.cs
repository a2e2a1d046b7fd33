// Stand-in for Unity's ScriptableObject: an asset object; CreateInstance gives it serializer defaults and Awake/OnEnable.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedFields.ApplyDefaults(so);
            so.Message("Awake");
            so.Message("OnEnable");
            return so;
        }

        void Message(string name)
        {
            var m = GetType().GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (m != null && m.GetParameters().Length == 0) m.Invoke(this, null);
        }
    }
}
