using System;
using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// Gives a game object an ID that stays the same from one run to the next, so that saved data can
    /// find it again. Scene objects get their ID in the scene; an object without one gets a new ID in
    /// Awake.
    /// </summary>
    public class UniqueID : MonoBehaviour
    {
        [SerializeField] private string m_id;

        /// <summary>
        /// The ID of the object.
        /// </summary>
        public string ID
        {
            get { return m_id; }
        }

        protected virtual void Awake()
        {
            if (string.IsNullOrEmpty(m_id))
            {
                m_id = Guid.NewGuid().ToString("N");
            }

            UniqueIDRegistry registry = UniqueIDRegistry.Find();
            if (registry != null)
            {
                registry.Register(this);
            }
        }

        protected virtual void OnDestroy()
        {
            UniqueIDRegistry registry = UniqueIDRegistry.Find();
            if (registry != null)
            {
                registry.Unregister(this);
            }
        }
    }
}
