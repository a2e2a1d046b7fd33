using System.Collections.Generic;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.UI
{
    /// <summary>
    /// HUD list of the active quests, one line per quest with its title and description, cloned
    /// from an inactive template. Quest scripts call UpdateTracker after changing a quest.
    /// </summary>
    public class UIQuestTracker : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_entryTemplate;

        private Dictionary<string, GameObject> m_entries = new Dictionary<string, GameObject>();

        void Start()
        {
            UpdateTracker();
        }

        /// <summary>
        /// Rebuilds every line from the quest log.
        /// </summary>
        public void UpdateTracker()
        {
            foreach (GameObject entry in m_entries.Values)
            {
                Destroy(entry);
            }
            m_entries.Clear();

            foreach (string questTitle in QuestLog.GetAllQuests(QuestState.Active))
            {
                UpdateTracker(questTitle);
            }
        }

        /// <summary>
        /// Refreshes the line of one quest: shown with its current description while the quest is
        /// active, removed otherwise.
        /// </summary>
        public void UpdateTracker(string questTitle)
        {
            GameObject entry;
            m_entries.TryGetValue(questTitle, out entry);

            if (QuestLog.GetQuestState(questTitle) != QuestState.Active)
            {
                if (entry != null)
                {
                    Destroy(entry);
                    m_entries.Remove(questTitle);
                }
                return;
            }

            if (entry == null)
            {
                entry = Instantiate(m_entryTemplate);
                entry.SetActive(true);
                entry.transform.SetParent(m_entryTemplate.transform.parent, false);
                m_entries[questTitle] = entry;
            }

            // Inactive objects included: the HUD is hidden during a dialogue, while quest scripts still update it.
            Text text = entry.GetComponentInChildren<Text>(true);
            text.text = string.Format("{0}\n{1}", questTitle, QuestLog.GetQuestDescription(questTitle));
        }
    }
}
