// Stand-in for the Dialogue System's QuestLog: quests live in the Lua Quest[] table (DialogueLua), with their state
// in the "State" field ("unassigned", "active", "success") and their text in "Description".
using System;
using System.Collections.Generic;

namespace PixelCrushers.DialogueSystem
{
    public static class QuestLog
    {
        public static void AddQuest(string questName, string description, QuestState state)
        {
            DialogueLua.SetQuestField(questName, "Description", description);
            SetQuestState(questName, state);
        }

        public static void SetQuestState(string questName, QuestState state)
        {
            DialogueLua.SetQuestField(questName, "State", state.ToString().ToLowerInvariant());
        }

        public static QuestState GetQuestState(string questName)
        {
            QuestState state;
            string value = DialogueLua.GetQuestField(questName, "State").AsString;
            return Enum.TryParse(value, true, out state) ? state : QuestState.Unassigned;
        }

        public static string GetQuestDescription(string questName)
        {
            return DialogueLua.GetQuestField(questName, "Description").AsString;
        }

        /// <summary>The names of the quests in this state.</summary>
        public static string[] GetAllQuests(QuestState state)
        {
            List<string> names = new List<string>();
            foreach (string questName in DialogueLua.QuestNames)
            {
                if (GetQuestState(questName) == state)
                {
                    names.Add(questName);
                }
            }
            return names.ToArray();
        }
    }
}
