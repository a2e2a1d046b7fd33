using UnityEngine;

namespace Beldavik.Console
{
    /// <summary>
    /// The in-game debug console. While it is open the game is paused through the registered pause
    /// handler.
    /// </summary>
    public class DebugConsole : MonoBehaviour
    {
        /// <summary>
        /// Told when the console pauses and unpauses the game. A handler whose object was
        /// destroyed is skipped.
        /// </summary>
        public static IPauseHandler PauseHandler { get; set; }

        public bool IsOpen { get; private set; }

        public bool IsPaused { get; private set; }

        /// <summary>
        /// Opens the console and pauses the game.
        /// </summary>
        public void Open()
        {
            if (!IsOpen)
            {
                IsOpen = true;
                Pause();
            }
        }

        /// <summary>
        /// Closes the console and lets the game run again.
        /// </summary>
        public void Close()
        {
            if (IsOpen)
            {
                IsOpen = false;
                Unpause();
            }
        }

        /// <summary>
        /// Pause and unpause alternate: a second pause in a row does nothing, so the handler never
        /// sees two pauses without an unpause between them.
        /// </summary>
        public void Pause()
        {
            if (!IsPaused)
            {
                IsPaused = true;
                if (HasPauseHandler)
                {
                    PauseHandler.OnDebugConsolePause();
                }
            }
        }

        public void Unpause()
        {
            if (IsPaused)
            {
                IsPaused = false;
                if (HasPauseHandler)
                {
                    PauseHandler.OnDebugConsoleUnpause();
                }
            }
        }

        private static bool HasPauseHandler
        {
            get
            {
                Object handlerObject = PauseHandler as Object;
                return PauseHandler != null && (ReferenceEquals(handlerObject, null) || handlerObject != null);
            }
        }
    }
}
