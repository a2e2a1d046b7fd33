// Stand-in for the Dialogue System's Sequencer: plays a sequence such as "LockPlayer(); UnlockPlayer()@2". Each
// command starts at its time (real seconds after the sequence started, 0 without "@", so that a sequence goes on while
// the game is paused, as the Dialogue System's default time mode does) as the component
// SequencerCommand<Name>, found by its name; the sequence has ended when every command has started and stopped, and
// then the sequencer's object is destroyed. Parameters are not passed: the game's commands take none.
using System;
using System.Collections.Generic;
using System.Globalization;
using PixelCrushers.DialogueSystem.SequencerCommands;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public class Sequencer : MonoBehaviour
    {
        private readonly List<KeyValuePair<float, string>> m_pending = new List<KeyValuePair<float, string>>();

        public bool IsPlaying
        {
            get { return m_pending.Count > 0 || GetComponents<SequencerCommand>().Length > 0; }
        }

        public void PlaySequence(string sequence)
        {
            foreach (string entry in sequence.Split(';'))
            {
                string command = entry.Trim();
                if (command.Length == 0) continue;
                float delay = 0f;
                int at = command.LastIndexOf('@');
                if (at > command.LastIndexOf(')'))
                {
                    delay = float.Parse(command.Substring(at + 1), CultureInfo.InvariantCulture);
                    command = command.Substring(0, at);
                }
                int open = command.IndexOf('(');
                m_pending.Add(new KeyValuePair<float, string>(Time.realtimeSinceStartup + delay, (open >= 0 ? command.Substring(0, open) : command).Trim()));
            }
            StartDueCommands();
        }

        void Update()
        {
            StartDueCommands();
            if (!IsPlaying)
            {
                Destroy(gameObject);
            }
        }

        void StartDueCommands()
        {
            for (int i = 0; i < m_pending.Count; i++)
            {
                if (m_pending[i].Key > Time.realtimeSinceStartup) continue;
                string name = m_pending[i].Value;
                m_pending.RemoveAt(i--);
                Type type = FindCommand(name);
                if (type != null)
                {
                    if (DialogueDebug.LogInfo) Debug.Log(string.Format("{0}: Sequencer.Play( {1}() )", DialogueDebug.Prefix, name));
                    gameObject.AddComponent(type);
                }
                else if (DialogueDebug.LogWarnings)
                {
                    Debug.LogWarning(string.Format("{0}: Sequencer: Can't find a sequencer command named {1}()", DialogueDebug.Prefix, name));
                }
            }
        }

        static Type FindCommand(string name)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType("PixelCrushers.DialogueSystem.SequencerCommands.SequencerCommand" + name) ?? assembly.GetType("SequencerCommand" + name);
                if (type != null && typeof(SequencerCommand).IsAssignableFrom(type)) return type;
            }
            return null;
        }
    }
}
