// Stand-in for the Dialogue System's SequenceTrigger: a component of the scene that plays its sequence
// (DialogueManager.PlaySequence) when its trigger event happens: a collider entering or leaving its trigger collider,
// as the physics engine reports it. Nothing here sends OnUse, the default event.
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public enum DialogueTriggerEvent { OnUse, OnTriggerEnter, OnTriggerExit }

    public class SequenceTrigger : MonoBehaviour
    {
        public DialogueTriggerEvent trigger = DialogueTriggerEvent.OnUse;

        [Multiline]
        public string sequence = string.Empty;

        void OnTriggerEnter(Collider other)
        {
            if (trigger == DialogueTriggerEvent.OnTriggerEnter) DialogueManager.PlaySequence(sequence);
        }

        void OnTriggerExit(Collider other)
        {
            if (trigger == DialogueTriggerEvent.OnTriggerExit) DialogueManager.PlaySequence(sequence);
        }
    }
}
