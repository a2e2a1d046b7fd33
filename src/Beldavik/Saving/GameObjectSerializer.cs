/*
 * Saves and loads the state of a chosen set of components on one game object, and keeps the object
 * registered with a scene or runtime data collector. An inspector list pairs each component with a
 * flag. Save asks every flagged component for a ComponentStorage, using the component's own
 * ISavableComponent implementation when it has one and otherwise a serializer found through
 * CustomSerializerAttribute. Load hands each stored record back by the same route. Registration
 * follows the object's lifetime and every change of DataCollector.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Serialization;

namespace Beldavik.Saving
{
    /// <summary>
    /// Used to serialize a gameobject.
    /// </summary>
    [ExecuteInEditMode]
    public sealed class GameObjectSerializer : UniqueID, ISerializationCallbackReceiver
    {
        /// <summary>
        /// One entry of the inspector list: a component and whether it takes part in Save and Load.
        /// </summary>
        [Serializable]
        public class SerializableComponent
        {
            [SerializeField] private Component m_component;
            [SerializeField] private bool m_canSerialize;

            public SerializableComponent()
            {
                m_component = null;
                m_canSerialize = false;
            }

            public SerializableComponent(Component component, bool canSerialize)
            {
                m_component = component;
                m_canSerialize = canSerialize;
            }

            public Component Component
            {
                get { return m_component; }
                set { m_component = value; }
            }

            public bool CanSerialize
            {
                get { return m_canSerialize; }
                set { m_canSerialize = value; }
            }
        }

        #region Variables

        /// <summary>
        /// RemoveInvalidComponents prunes entries whose component has been destroyed or cleared, on
        /// validate and before Unity serializes the object.
        /// </summary>
        [SerializeField] private List<SerializableComponent> m_serializableComponents;

        /// <summary>
        /// FormerlySerializedAs lets data stored under the older field name load into this field.
        /// </summary>
        [FormerlySerializedAs("m_dataCollector")]
        [SerializeField] private SceneDataCollector m_sceneDataCollector;
        [SerializeField] private RuntimeDataCollector m_runtimeDataCollector;

        #endregion

        #region Private Properties

        /// <summary>
        /// Unity does not serialize interface-typed fields, so the collector is kept in one of two
        /// concrete fields. The getter prefers the scene collector when both are set.
        /// </summary>
        private ISceneDataCollector m_dataCollector
        {
            get
            {
                if(m_sceneDataCollector != null)
                {
                    return m_sceneDataCollector;
                }
                
                if(m_runtimeDataCollector != null)
                {
                    return m_runtimeDataCollector;
                }

                return null;
            }
            set
            {
                // Setting either concrete type clears the other field. Any other implementation,
                // or null, clears both, so such a collector is never stored.
                if(value != null)
                {
                    if(value is SceneDataCollector)
                    {
                        m_sceneDataCollector = value as SceneDataCollector;
                        m_runtimeDataCollector = null;
                    }
                    else if(value is RuntimeDataCollector)
                    {
                        m_sceneDataCollector = null;
                        m_runtimeDataCollector = value as RuntimeDataCollector;
                    }
                    else
                    {
                        m_sceneDataCollector = null;
                        m_runtimeDataCollector = null;
                    }
                }
                else
                {
                    m_sceneDataCollector = null;
                    m_runtimeDataCollector = null;
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The data collector the object is registered at.
        /// </summary>
        public ISceneDataCollector DataCollector
        {
            get { return m_dataCollector; }
            set
            {
                // Unregisters from the old collector before storing and registering with the new
                // one. Assigning the current collector does nothing.
                if (value != m_dataCollector)
                {
                    RemoveFromDataCollector();
                    m_dataCollector = value;
                    AddToDataCollector();
                }
            }
        }

        #endregion

        #region MonoBehaviour Lifecycle Methods

        /// <summary>
        /// ExecuteInEditMode makes this run in the editor as well, so registration also happens
        /// outside play mode. The serializer cache is built at most once, because CacheSerializers
        /// also returns early when IsCached is set.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            AddToDataCollector();
            
            //cache all serializers if not yet initialized
            if(!CustomSerializerAttribute.IsCached)
            {
                CustomSerializerAttribute.CacheSerializers();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            RemoveFromDataCollector();
        }

        void AddToDataCollector()
        {
            if (m_dataCollector != null)
            {
                m_dataCollector.Register(this);
            }
        }

        void RemoveFromDataCollector()
        {
            if(m_dataCollector != null)
            {
                m_dataCollector.Unregister(this);
            }
        }

        #endregion

        #region Save & Load

        /// <summary>
        /// Returns a storage even when nothing was saved. A component that returns null storage is
        /// left out of it.
        /// </summary>
        public GameObjectStorage Save(SavePass savePass)
        {
            GameObjectStorage savedData = new GameObjectStorage();

            foreach (SerializableComponent serializableComponent in m_serializableComponents)
            {
                if (!serializableComponent.CanSerialize)
                {
                    continue;
                }

                // An ISavableComponent takes precedence over any custom serializer registered for
                // the same type. Components with neither are skipped without notice.
                if (serializableComponent.Component is ISavableComponent)
                {
                    ISavableComponent savableComponent = serializableComponent.Component as ISavableComponent;
                    ComponentStorage storage = savableComponent.Save(savePass);

                    if (storage != null)
                    {
                        savedData.Set(serializableComponent.Component, storage);
                    }
                }
                else if (CustomSerializerAttribute.HasSerializer(serializableComponent.Component))
                {
                    IComponentSerializer customSerializer = CustomSerializerAttribute.GetSerializer(serializableComponent.Component);
                    ComponentStorage storage = customSerializer.Save(serializableComponent.Component, savePass);

                    if (storage != null)
                    {
                        savedData.Set(serializableComponent.Component, storage);
                    }
                }
            }
            return savedData;
        }

        public void Load(GameObjectStorage saveData)
        {
            foreach (SerializableComponent serializableComponent in m_serializableComponents)
            {
                if(!serializableComponent.CanSerialize)
                {
                    continue;
                }

                // A component without a stored record, such as one added after the save, keeps its
                // current state.
                ComponentStorage componentSaveData = saveData.Get(serializableComponent.Component);

                if(componentSaveData != null)
                {
                    if (serializableComponent.Component is ISavableComponent)
                    {
                        ISavableComponent savableComponent = serializableComponent.Component as ISavableComponent;
                        savableComponent.Load(componentSaveData);
                    }
                    else if (CustomSerializerAttribute.HasSerializer(serializableComponent.Component))
                    {
                        IComponentSerializer customSerializer = CustomSerializerAttribute.GetSerializer(serializableComponent.Component);
                        customSerializer.Load(serializableComponent.Component, componentSaveData);
                    }
                }
            }
        }

        #endregion

        #region Unity Editor Methods

        private void OnValidate()
        {
            RemoveInvalidComponents();
        }

        #endregion

        #region ISerializationCallbackReceiver Implementation

        public void OnBeforeSerialize()
        {
            RemoveInvalidComponents();
        }

        public void OnAfterDeserialize()
        {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Component == null uses Unity's equality, so references to destroyed components count as
        /// null too.
        /// </summary>
        private void RemoveInvalidComponents()
        {
            if(m_serializableComponents == null)
            {
                m_serializableComponents = new List<SerializableComponent>();
            }

            for (int i = 0; i < m_serializableComponents.Count; i++)
            {
                if (m_serializableComponents[i].Component == null)
                {
                    // Stepping i back means the element that shifts into this index is checked
                    // next. Example: removing index 2 of 5 re-checks the old index 3, now at index
                    // 2.
                    m_serializableComponents.RemoveAt(i--);
                    continue;
                }
            }
        }

        #endregion
    }
}
