// Stand-in for the Dialogue System's DialogueDebug: the debug level that decides which of the system's messages are
// logged, and the prefix they carry. Engine.Reset sets the level back to its default, Warning.
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public static class DialogueDebug
    {
        public enum DebugLevel { Error, Warning, Info }

        public const string Prefix = "Dialogue System";

        static DialogueDebug()
        {
            Engine.Resetting += () => level = DebugLevel.Warning;
        }

        public static DebugLevel level = DebugLevel.Warning;

        public static bool LogWarnings { get { return level >= DebugLevel.Warning; } }

        public static bool LogInfo { get { return level >= DebugLevel.Info; } }
    }
}
