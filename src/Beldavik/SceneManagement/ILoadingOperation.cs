using UnityEngine.Events;

namespace Beldavik.SceneManagement
{
    /// <summary>
    /// A scene load started by the game's SceneManager.
    /// </summary>
    public interface ILoadingOperation
    {
        /// <summary>
        /// Raised just before the old scene is unloaded, while its objects still exist.
        /// </summary>
        event UnityAction<ILoadingOperation> AboutToStart;
    }
}
