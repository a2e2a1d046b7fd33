/*
 * Dialogue sequencer command that makes the player uncontrollable and hides the player UI, or logs
 * a warning if no player is found and warnings are enabled. It then stops at once.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;
using PixelCrushers.DialogueSystem.SequencerCommands;


namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	public class SequencerCommandLockPlayer : SequencerCommand
	{
		public void Start()
		{
			var player = PlayerController.GetInstance();
			if (player != null)
			{
				player.SetControllable(false);
				player.UI.SetActive(false); // Hide player UI during dialogue.
			}
			else if (DialogueDebug.LogWarnings)
			{
				Debug.LogWarning(string.Format("{0}: Sequencer: Player wasn't found.", new System.Object[] { DialogueDebug.Prefix }));
			}
			Stop();
		}
	}
}
