namespace Beldavik.Saving
{
    /// <summary>
    /// Keeps the GameObjectSerializers whose state is collected when the game is saved.
    /// </summary>
    public interface ISceneDataCollector
    {
        void Register(GameObjectSerializer serializer);
        void Unregister(GameObjectSerializer serializer);
    }
}
