using UnityEngine.Events;

namespace Beldavik
{
    /// <summary>
    /// A task that runs until it is finished and then tells its listeners.
    /// </summary>
    public interface IAsyncTask
    {
        /// <summary>
        /// Raised once, when the task finishes.
        /// </summary>
        event UnityAction<IAsyncTask> Finished;

        /// <summary>
        /// True until the task finishes.
        /// </summary>
        bool IsRunning { get; }
    }
}
