// Stand-in for Unity's Resources: Load returns what the host's part registered under that path.
// Register is stand-in only; a GameObject registered there becomes a prefab asset, outside the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

        static Resources() { Engine.Resetting += () => s_assets.Clear(); }

        public static void Register(string path, Object asset)
        {
            var go = asset as GameObject;
            if (go != null)
                foreach (GameObject g in go.Hierarchy()) { g.m_isAsset = true; Engine.Unregister(g); }
            s_assets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            Object asset;
            if (path == null || !s_assets.TryGetValue(path, out asset)) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            var go = asset as GameObject;
            return go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }
    }
}
