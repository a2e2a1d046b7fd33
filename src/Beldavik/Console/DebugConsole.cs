using System.Collections.Generic;
using UnityEngine;

namespace Beldavik.Console
{
    /// <summary>
    /// The in-game debug console. It keeps the messages the game logs, and while it is open the
    /// game is paused through the registered pause handler.
    /// </summary>
    public class DebugConsole : MonoBehaviour
    {
        /// <summary>
        /// The oldest messages are dropped once there are more than this.
        /// </summary>
        [SerializeField]
        private int m_maxMessages = 200;

        private readonly List<LogMessage> m_messages = new List<LogMessage>();

        /// <summary>
        /// Told when the console pauses and unpauses the game. A handler whose object was
        /// destroyed is skipped.
        /// </summary>
        public static IPauseHandler PauseHandler { get; set; }

        public bool IsOpen { get; private set; }

        public bool IsPaused { get; private set; }

        public IList<LogMessage> Messages
        {
            get { return m_messages.AsReadOnly(); }
        }

        private void OnEnable()
        {
            Application.logMessageReceived += HandleLogMessage;
        }

        private void OnDisable()
        {
            Application.logMessageReceived -= HandleLogMessage;
        }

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

        public void Toggle()
        {
            if (IsOpen)
            {
                Close();
            }
            else
            {
                Open();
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

        private void HandleLogMessage(string condition, string stackTrace, LogType type)
        {
            string time = System.TimeSpan.FromSeconds(Time.realtimeSinceStartup).ToString(@"hh\:mm\:ss");
            m_messages.Add(new LogMessage(ToLogLevel(type), time, condition, stackTrace));
            while (m_messages.Count > m_maxMessages && m_messages.Count > 0)
            {
                m_messages.RemoveAt(0);
            }
        }

        private static LogLevel ToLogLevel(LogType type)
        {
            switch (type)
            {
                case LogType.Warning:
                    return LogLevel.Warning;
                case LogType.Error:
                case LogType.Assert:
                    return LogLevel.Error;
                case LogType.Exception:
                    return LogLevel.Exception;
                default:
                    return LogLevel.Info;
            }
        }
    }
}
