using UnityEngine;

namespace Beldavik.SceneManagement
{
    /// <summary>
    /// The game's scene loading. A load starts on the next frame, so that the caller can hook the
    /// operation's AboutToStart event (e.g. to preserve data) before the current scene goes away.
    /// </summary>
    public static class SceneManager
    {
        /// <summary>
        /// Starts loading a scene in place of the current one. Returns null if the scene is unknown.
        /// </summary>
        public static ILoadingOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
            if (operation == null)
            {
                return null;
            }
            operation.allowSceneActivation = false;

            GameObject loader = new GameObject("SceneLoadingOperation " + sceneName);
            Object.DontDestroyOnLoad(loader);

            SceneLoadingOperation loadingOperation = loader.AddComponent<SceneLoadingOperation>();
            loadingOperation.Begin(operation);
            return loadingOperation;
        }
    }
}
