// Stand-in for the Dialogue System's DialogueLua: the Lua Quest[] table, kept in memory as quest name -> field ->
// value. The host's part (the dialogue database) and the game set fields; lookups of a missing field give an empty
// Lua.Result. Engine.Reset empties it.
using System.Collections.Generic;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public static class DialogueLua
    {
        static readonly Dictionary<string, Dictionary<string, object>> s_quests = new Dictionary<string, Dictionary<string, object>>();
        static readonly List<string> s_questOrder = new List<string>();

        static DialogueLua()
        {
            Engine.Resetting += () => { s_quests.Clear(); s_questOrder.Clear(); };
        }

        public static Lua.Result GetQuestField(string questName, string fieldName)
        {
            Dictionary<string, object> fields;
            object value;
            if (questName != null && fieldName != null && s_quests.TryGetValue(questName, out fields) && fields.TryGetValue(fieldName, out value))
            {
                return new Lua.Result(value);
            }
            return new Lua.Result(null);
        }

        public static void SetQuestField(string questName, string fieldName, object value)
        {
            Dictionary<string, object> fields;
            if (!s_quests.TryGetValue(questName, out fields))
            {
                fields = new Dictionary<string, object>();
                s_quests.Add(questName, fields);
                s_questOrder.Add(questName);
            }
            fields[fieldName] = value;
        }

        /// <summary>Quest names in the order they were added (stand-in only, for QuestLog).</summary>
        internal static IEnumerable<string> QuestNames { get { return s_questOrder; } }
    }
}
