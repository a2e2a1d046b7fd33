using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// Used to specify a custom serializer. The attribute needs to be applied to a type implementing the IComponentSerializer interface.
    /// </summary>
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class)]
    public sealed class CustomSerializerAttribute : Attribute
    {
        #region Variables

        /// <summary>
        /// Maps each component type to a single shared serializer instance, filled once by
        /// CacheSerializers.
        /// </summary>
        private static Dictionary<Type, IComponentSerializer> m_customSerializerLokup = null;

        public readonly Type TypeToSerialize;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor. Creates an instance of CustomSerializerAttribute.
        /// </summary>
        public CustomSerializerAttribute(Type typeToSerialize)
        {
            TypeToSerialize = typeToSerialize;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Are the serializers cached?
        /// </summary>
        public static bool IsCached
        { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Checks whether a component has a serializer.
        /// </summary>
        /// <param name="componentType">The type of the component.</param>
        /// <returns>Returns true if there is a custom serializer for the component type.</returns>
        public static bool HasSerializer(Type componentType)
        {
            // Only exact type matches count: a subclass of a registered component type has no
            // serializer.
            return m_customSerializerLokup != null ? m_customSerializerLokup.ContainsKey(componentType) : false;
        }

        /// <summary>
        /// Checks whether a component has a serializer.
        /// </summary>
        /// <param name="component">The component instance.</param>
        /// <returns>Returns true if there is a custom serializer for the component type.</returns>
        public static bool HasSerializer(Component component)
        {
            return m_customSerializerLokup != null ? m_customSerializerLokup.ContainsKey(component.GetType()) : false;
        }

        /// <summary>
        /// Gets a component serializer.
        /// </summary>
        /// <param name="componentType">The type of the component.</param>
        /// <returns>Returns the component serializer or null if the component has no serializer attached.</returns>
        public static IComponentSerializer GetSerializer(Type componentType)
        {
            if (m_customSerializerLokup != null)
            {
                IComponentSerializer componentSerializer = null;
                if (m_customSerializerLokup.TryGetValue(componentType, out componentSerializer))
                {
                    return componentSerializer;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets a component serializer.
        /// </summary>
        /// <param name="component">The component instance.</param>
        /// <returns>Returns the component serializer or null if the component has no serializer attached.</returns>
        public static IComponentSerializer GetSerializer(Component component)
        {
            if (m_customSerializerLokup != null)
            {
                IComponentSerializer componentSerializer = null;
                if (m_customSerializerLokup.TryGetValue(component.GetType(), out componentSerializer))
                {
                    return componentSerializer;
                }
            }
            return null;
        }

        /// <summary>
        /// Caches all available serializers.
        /// </summary>
        public static void CacheSerializers()
        {
            if (IsCached)
            {
                return;
            }

            if (m_customSerializerLokup == null)
            {
                m_customSerializerLokup = new Dictionary<Type, IComponentSerializer>();
            }

            m_customSerializerLokup.Clear();

            foreach (Type componentSerializerType in GetComponentSerializerTypes())
            {
                CustomSerializerAttribute customSerializer = GetCustomSerializerAttribute(componentSerializerType);

                if (!m_customSerializerLokup.ContainsKey(customSerializer.TypeToSerialize))
                {
                    // Needs a public parameterless constructor. A type that fails to cast is
                    // skipped silently.
                    IComponentSerializer newInstance = Activator.CreateInstance(componentSerializerType) as IComponentSerializer;
                    if (newInstance != null)
                    {
                        m_customSerializerLokup.Add(customSerializer.TypeToSerialize, newInstance);
                    }
                }
            }

            IsCached = true;
        }
        #endregion

        #region Private Methods

        private static IEnumerable<Type> GetComponentSerializerTypes()
        {
            foreach (Type type in GetTypesInExecutingAssembly())
            {
                // Only the assembly holding this attribute is searched. Serializers must carry the
                // attribute and implement IComponentSerializer directly or through inheritance.
                if (type.GetCustomAttributes(typeof(CustomSerializerAttribute), false).Length > 0 && type.GetInterfaces().Contains(typeof(IComponentSerializer)))
                {
                    yield return type;
                }
            }
        }

        private static IEnumerable<Type> GetTypesInExecutingAssembly()
        {
            return Assembly.GetExecutingAssembly().GetTypes();
        }

        private static CustomSerializerAttribute GetCustomSerializerAttribute(Type type)
        {
            object[] customAttributes = type.GetCustomAttributes(typeof(CustomSerializerAttribute), false);
            return customAttributes.First() as CustomSerializerAttribute;
        }
        #endregion
    }
}
