using PixelCrushers.DialogueSystem;
using UnityEngine;

namespace Beldavik.UI
{
    /// <summary>
    /// Quest log window of the player's UI. GiveReward pays a quest's reward, the experience in its
    /// "Experience" quest field, to the player.
    /// </summary>
    public class QuestLogWindow : MonoBehaviour
    {
        public void GiveReward(string questTitle)
        {
            int experience = DialogueLua.GetQuestField(questTitle, "Experience").AsInt;
            if (experience > 0)
            {
                PlayerController pc = PlayerController.GetInstance();
                pc.GetComponent<PlayerCharacter>().GainXP(experience);
            }
        }
    }
}
