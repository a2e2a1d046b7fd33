// Stand-in for Unity's SceneManager: a scene is built by the builder that the host's part registered under
// its name (Register is stand-in only). A load happens at the start of the next frame, as in Unity: what was
// not DontDestroyOnLoad is destroyed, the builder runs, and sceneLoaded is raised.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> s_builders = new List<KeyValuePair<string, Action>>();
        static readonly List<KeyValuePair<Scene, AsyncOperation>> s_pending = new List<KeyValuePair<Scene, AsyncOperation>>();
        /// <summary>
        /// Until a load is processed, this holds the default Scene, which is not valid. In Unity,
        /// an active scene always exists once the player has started.
        /// </summary>
        static Scene s_active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        static SceneManager()
        {
            Engine.Resetting += () => { s_builders.Clear(); s_pending.Clear(); s_active = default(Scene); sceneLoaded = null; sceneUnloaded = null; };
        }

        public static void Register(string name, Action build)
        {
            s_builders.RemoveAll(p => p.Key == name);
            s_builders.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static Scene GetActiveScene() { return s_active; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(sceneName, mode); }

        static AsyncOperation Queue(string name, LoadSceneMode mode)
        {
            int index = s_builders.FindIndex(p => p.Key == name);
            if (index < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            s_pending.Add(new KeyValuePair<Scene, AsyncOperation>(new Scene(name, index, mode), op));
            return op;
        }

        internal static void ProcessPending()
        {
            foreach (var pending in s_pending.ToList())
            {
                if (!pending.Value.allowSceneActivation) continue;
                s_pending.Remove(pending);
                Scene scene = pending.Key;
                if (scene.Mode == LoadSceneMode.Single)
                {
                    Scene old = s_active;
                    foreach (GameObject go in Engine.SceneObjects.Where(g => g.transform.parent == null && !g.m_dontDestroyOnLoad))
                        go.DestroyNow();
                    if (old.IsValid() && sceneUnloaded != null) sceneUnloaded(old);
                    s_active = scene;
                }
                s_builders[scene.buildIndex].Value();
                pending.Value.Complete();
                if (sceneLoaded != null) sceneLoaded(scene, scene.Mode);
            }
        }
    }

    public struct Scene
    {
        readonly string m_name;
        readonly int m_index;
        internal readonly LoadSceneMode Mode;

        internal Scene(string name, int index, LoadSceneMode mode) { m_name = name; m_index = index; Mode = mode; }

        public string name { get { return m_name; } }
        public int buildIndex { get { return m_name == null ? -1 : m_index; } }
        public bool IsValid() { return m_name != null; }

        /// <summary>
        /// Scenes are equal here when their names match, so two loads of one scene compare equal.
        /// Unity compares scene handles instead.
        /// </summary>
        public static bool operator ==(Scene a, Scene b) { return a.m_name == b.m_name; }
        public static bool operator !=(Scene a, Scene b) { return a.m_name != b.m_name; }
        public override bool Equals(object other) { return other is Scene && (Scene)other == this; }
        public override int GetHashCode() { return m_name == null ? 0 : m_name.GetHashCode(); }
    }

    /// <summary>
    /// Only Single is defined in this stub. Unity's LoadSceneMode also has Additive.
    /// </summary>
    public enum LoadSceneMode { Single = 0 }
}
