namespace Beldavik.Saving
{
    /// <summary>
    /// A store of values by string key.
    /// </summary>
    public interface IDataStorage
    {
        /// <summary>
        /// Adds a value to the storage, replacing the value stored with the same key.
        /// </summary>
        void Set(string key, object value);

        /// <summary>
        /// Gets the value stored with the specified key, or defValue if there is none.
        /// </summary>
        object Get(string key, object defValue);

        /// <summary>
        /// Gets the value stored with the specified key, or defValue if there is none or it is not a T.
        /// </summary>
        T Get<T>(string key, T defValue);

        /// <summary>
        /// Checks if the storage contains data at the specified key.
        /// </summary>
        bool Has(string key);

        /// <summary>
        /// Removes the stored value with the specified key.
        /// </summary>
        void Delete(string key);

        /// <summary>
        /// Removes all stored values.
        /// </summary>
        void DeleteAll();
    }
}
