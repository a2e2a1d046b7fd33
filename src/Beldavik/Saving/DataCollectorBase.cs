using System.Collections.Generic;
using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// Keeps the GameObjectSerializers registered with a collector and gives each its saved state back
    /// once the collector has started, or at once when it registers later.
    /// </summary>
    public abstract class DataCollectorBase : MonoBehaviour, ISceneDataCollector
    {
        private readonly List<GameObjectSerializer> m_serializers = new List<GameObjectSerializer>();
        private bool m_started;

        /// <summary>
        /// The registered serializers.
        /// </summary>
        public IList<GameObjectSerializer> Serializers
        {
            get { return m_serializers.AsReadOnly(); }
        }

        public void Register(GameObjectSerializer serializer)
        {
            if (!m_serializers.Contains(serializer))
            {
                m_serializers.Add(serializer);

                if (m_started)
                {
                    SaveSystem.LoadObjectState(serializer);
                }
            }
        }

        public void Unregister(GameObjectSerializer serializer)
        {
            m_serializers.Remove(serializer);
        }

        private void Start()
        {
            // Every object of the scene has woken and registered by now.
            m_started = true;

            foreach (GameObjectSerializer serializer in m_serializers.ToArray())
            {
                SaveSystem.LoadObjectState(serializer);
            }
        }
    }
}
