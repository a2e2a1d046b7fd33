// Stand-in for the Dialogue System's SequencerCommand: the base of a sequencer command, a component that the
// Sequencer adds to its object when the command's time comes. Unity's Start runs it; Stop ends it.
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommand : MonoBehaviour
    {
        protected void Stop()
        {
            Destroy(this);
        }
    }
}
