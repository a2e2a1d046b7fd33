using UnityEngine.Events;

namespace Beldavik.UI
{
    /// <summary>
    /// A loading screen that world streamers report their progress to. Done is raised once
    /// everything they stream has loaded.
    /// </summary>
    public interface IUILoadingStreamer
    {
        event UnityAction Done;
    }
}
