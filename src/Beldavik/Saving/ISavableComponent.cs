namespace Beldavik.Saving
{
    /// <summary>
    /// A component that saves and loads its own state for a GameObjectSerializer.
    /// </summary>
    public interface ISavableComponent
    {
        /// <summary>
        /// Returns the state to keep, or null to keep nothing.
        /// </summary>
        ComponentStorage Save(SavePass savePass);

        /// <summary>
        /// Puts back a state returned by Save.
        /// </summary>
        void Load(ComponentStorage storage);
    }
}
