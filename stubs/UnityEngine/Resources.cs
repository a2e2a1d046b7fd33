// Stand-in for Unity's Resources: Load returns what the host's part registered under that path.
// Register is stand-in only; a GameObject registered there becomes a prefab asset, outside the scene.
using System;
using System.Collections.Generic;
using System.Linq;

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

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            Object asset;
            if (path == null || !s_assets.TryGetValue(path, out asset)) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            var go = asset as GameObject;
            return go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string prefix = path.TrimEnd('/') + "/";
            return s_assets.Where(p => p.Key == path || p.Key.StartsWith(prefix) || path == "").Select(p => p.Value).OfType<T>().ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest { asset = Load<T>(path) };
            request.Complete();
            return request;
        }

        public static void UnloadAsset(Object asset) { }

        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
