namespace Beldavik.Saving
{
    /// <summary>
    /// Collects the GameObjectSerializers of objects created while the game runs, which are handed to it
    /// through GameObjectSerializer.DataCollector. They are saved and loaded by their ID like scene
    /// objects; one registered after the collector started gets its state back at once.
    /// </summary>
    public class RuntimeDataCollector : DataCollectorBase
    {
    }
}
