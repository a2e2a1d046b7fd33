using System;
using System.Collections.Generic;

using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// A string-keyed bag of arbitrary values. Setting a key again replaces its value.
    /// </summary>
    [Serializable]
    public class DataStorage : IDataStorage
    {
        #region Variables

        protected Dictionary<string, object> m_storage;

        #endregion // Variables

        #region Constructors

        public DataStorage()
        {
            m_storage = new Dictionary<string, object>();
        }

        #endregion // Constructors

        #region IDataStorage Implementation

        /// <summary>
        /// Description copied from interface: IDataStorage
        /// <para>Adds a value to the storage.</para>
        /// </summary>
        public void Set(string key, object value)
        {
            if (m_storage.ContainsKey(key))
            {
                m_storage[key] = value;
            }
            else
            {
                m_storage.Add(key, value);
            }
        }

        /// <summary>
        /// Description copied from interface: IDataStorage
        /// <para>Gets the value stored with the specified key.</para>
        /// <para>Returns the specified defValue if there's no value stored with key.</para>
        /// </summary>
        public object Get(string key, object defValue)
        {
            object t = null;

            if (m_storage.TryGetValue(key, out t))
            {
                return t;
            }

            return defValue;
        }

        /// <summary>
        /// Description copied from interface: IDataStorage
        /// <para>Gets the value stored with the specified key.</para>
        /// <para>Returns the specified defValue (or null, eg. the type's default(T value) if there's no value stored with key or the value is NOT of type T).</para>
        /// </summary>
        public T Get<T>(string key, T defValue)
        {
            object t = null;

            if (m_storage.TryGetValue(key, out t))
            {
                if (t is T)
                {
                    return (T)t;
                }
            }

            return defValue;
        }


        /// <summary>
        /// Description copied from interface: IDataStorage
        /// <para>Checks if the storage contains data at the specified key.</para>
        /// </summary>
        /// <param name="key">The tag used to access the value.</param>
        public bool Has(string key)
        {
            return m_storage.ContainsKey(key);
        }


        /// <summary>
        /// Removes the stored value with the specified key.
        /// </summary>
        /// <param name="key">The tag used to remove the value.</param>
        public void Delete(string key)
        {
            m_storage.Remove(key);
        }

        /// <summary>
        /// Removes all stored values.
        /// </summary>
        public void DeleteAll()
        {
            m_storage.Clear();
        }
        #endregion // IDataStorage Implementation
    }
}
