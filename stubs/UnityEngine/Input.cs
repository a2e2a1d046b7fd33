// Stand-in for Unity's Input: mouse buttons and mouse position that the host's part sets (the setters are
// stand-in only).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<int> s_held = new HashSet<int>();

        static Input() { Engine.Resetting += () => { s_held.Clear(); mousePosition = Vector3.zero; }; }

        public static Vector3 mousePosition { get; set; }

        public static void SetMouseButton(int button, bool held) { if (held) s_held.Add(button); else s_held.Remove(button); }

        public static bool GetMouseButton(int button) { return s_held.Contains(button); }
    }
}
