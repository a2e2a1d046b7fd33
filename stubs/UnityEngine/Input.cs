// Stand-in for Unity's Input: mouse buttons and mouse position that the host's part sets (the setters are
// stand-in only), read with Unity's per-frame meaning.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<int> s_held = new HashSet<int>();
        static readonly HashSet<int> s_heldLastFrame = new HashSet<int>();

        static Input() { Engine.Resetting += () => { s_held.Clear(); s_heldLastFrame.Clear(); mousePosition = Vector3.zero; }; }

        public static Vector3 mousePosition { get; set; }

        public static void SetMouseButton(int button, bool held) { if (held) s_held.Add(button); else s_held.Remove(button); }

        public static bool GetMouseButton(int button) { return s_held.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return s_held.Contains(button) && !s_heldLastFrame.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return !s_held.Contains(button) && s_heldLastFrame.Contains(button); }

        internal static void EndFrame()
        {
            s_heldLastFrame.Clear();
            s_heldLastFrame.UnionWith(s_held);
        }
    }
}
