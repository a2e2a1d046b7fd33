/*
 * Holds one console log entry as a read-only record of its level, time text, message and stack
 * trace, all set once in the constructor.
 */
using System;
using UnityEngine;

namespace Beldavik.Console
{
    /// <summary>
    /// Used internally by the console to keep track of all logged messages posted to the console and its chosen logger.
    /// </summary>
    public class LogMessage
    {
        private LogLevel m_logLevel;
		private string m_time;
        private string m_message;
        private string m_stackTrace;

        /// <summary>
        /// For a message alone, the time and the stack trace are set to empty strings rather than
        /// null.
        /// </summary>
        public LogMessage(LogLevel logLevel, string message) : this(logLevel, string.Empty, message, string.Empty)
        {
			
        }
		
		/// <summary>
		/// Chains to the full constructor with an empty stack trace.
		/// </summary>
		public LogMessage(LogLevel logLevel, string time, string message) : this(logLevel, time, message, string.Empty)
		{
		}
		
		/// <summary>
		/// Stores each argument exactly as given, with no null check.
		/// </summary>
		public LogMessage(LogLevel logLevel, string time, string message, string stackTrace)
        {
            m_logLevel = logLevel;
            m_time = time;
			m_message = message;
			m_stackTrace = stackTrace;
        }

        public LogLevel LogLevel
        {
            get { return m_logLevel; }
        }

        public string Time
        {
            get { return m_time; }
        }

        public string Message
        {
            get { return m_message; }
        }

        public string StackTrace
        {
            get { return m_stackTrace; }
        }
    }
}
