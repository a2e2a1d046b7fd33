using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// Saves and loads the state of a component type that cannot implement ISavableComponent. An
    /// implementation carries [CustomSerializer(typeof(TheComponent))] and a public parameterless
    /// constructor.
    /// </summary>
    public interface IComponentSerializer
    {
        /// <summary>
        /// Returns the state of the component to keep, or null to keep nothing.
        /// </summary>
        ComponentStorage Save(Component component, SavePass savePass);

        /// <summary>
        /// Puts back a state returned by Save.
        /// </summary>
        void Load(Component component, ComponentStorage storage);
    }
}
