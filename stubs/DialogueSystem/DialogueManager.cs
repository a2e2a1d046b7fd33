// Stand-in for the Dialogue System's DialogueManager: alerts, which the dialogue UI would show on screen, are logged;
// a sequence is played by a Sequencer on an object of its own, which goes away when the sequence has ended.
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public static class DialogueManager
    {
        public static void ShowAlert(string message)
        {
            Debug.Log("Alert: " + message);
        }

        public static Sequencer PlaySequence(string sequence)
        {
            Sequencer sequencer = new GameObject("Sequencer").AddComponent<Sequencer>();
            sequencer.PlaySequence(sequence);
            return sequencer;
        }
    }
}
