using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// The saved state of the components of one GameObjectSerializer. A component is keyed by the
    /// path of its object below the hierarchy root, its type and its index among the components of
    /// that type on the object, so the key is the same for the same component after a reload.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class GameObjectStorage
    {
        [ProtoMember(1)] private Dictionary<string, ComponentStorage> m_components = new Dictionary<string, ComponentStorage>();

        /// <summary>
        /// Stores the state of a component, replacing what was stored for it.
        /// </summary>
        public void Set(Component component, ComponentStorage storage)
        {
            m_components[GetKey(component)] = storage;
        }

        /// <summary>
        /// Returns the stored state of a component, or null if there is none.
        /// </summary>
        public ComponentStorage Get(Component component)
        {
            ComponentStorage storage = null;
            m_components.TryGetValue(GetKey(component), out storage);
            return storage;
        }

        private static string GetKey(Component component)
        {
            string path = string.Empty;
            for (Transform t = component.transform; t.parent != null; t = t.parent)
            {
                path = path.Length == 0 ? t.name : t.name + "/" + path;
            }

            Type type = component.GetType();
            Component[] sameType = component.GetComponents(type);
            int index = Array.IndexOf(sameType, component);

            return path + ":" + type.FullName + "#" + index;
        }
    }
}
