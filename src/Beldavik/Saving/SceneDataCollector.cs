namespace Beldavik.Saving
{
    /// <summary>
    /// Collects the GameObjectSerializers placed in its scene. When the scene starts, the state that the
    /// save system holds for them (from a loaded save game or from an earlier visit) is put back.
    /// </summary>
    public class SceneDataCollector : DataCollectorBase
    {
    }
}
