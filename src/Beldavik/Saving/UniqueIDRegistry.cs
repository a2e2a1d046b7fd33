using System.Collections.Generic;
using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// The scene's lookup of UniqueID components by ID.
    /// </summary>
    public class UniqueIDRegistry : MonoBehaviour
    {
        private readonly Dictionary<string, UniqueID> m_lookup = new Dictionary<string, UniqueID>();

        /// <summary>
        /// Returns the registry of the loaded scenes, or null if there is none.
        /// </summary>
        public static UniqueIDRegistry Find()
        {
            return FindObjectOfType<UniqueIDRegistry>();
        }

        /// <summary>
        /// Returns the object with that ID, or null if no such object exists.
        /// </summary>
        public UniqueID GetByID(string id)
        {
            UniqueID uniqueID = null;
            if (id != null && m_lookup.TryGetValue(id, out uniqueID) && uniqueID != null)
            {
                return uniqueID;
            }
            return null;
        }

        public void Register(UniqueID uniqueID)
        {
            UniqueID existing = GetByID(uniqueID.ID);
            if (existing != null && existing != uniqueID)
            {
                Debug.LogWarning("The ID " + uniqueID.ID + " of " + uniqueID.name + " is already used by " + existing.name + ".", uniqueID);
                return;
            }
            m_lookup[uniqueID.ID] = uniqueID;
        }

        public void Unregister(UniqueID uniqueID)
        {
            if (GetByID(uniqueID.ID) == uniqueID)
            {
                m_lookup.Remove(uniqueID.ID);
            }
        }

        private void Awake()
        {
            // IDs that woke up before the registry register now.
            foreach (UniqueID uniqueID in FindObjectsOfType<UniqueID>())
            {
                if (!string.IsNullOrEmpty(uniqueID.ID))
                {
                    Register(uniqueID);
                }
            }
        }
    }
}
