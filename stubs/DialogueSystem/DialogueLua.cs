// Stand-in for the Dialogue System's DialogueLua: the Lua Variable[] table and the Quest[] table (quest name -> field
// -> value), kept in the Lua environment (Lua.Environment) so that Lua code reads and changes the same values. Names
// become table keys as in the Dialogue System: every character that is not a letter, a digit or '_' becomes '_'
// ("Wolves Killed" is Variable["Wolves_Killed"]). The host's part (the dialogue database) and the game set them;
// lookups of a missing variable or field give an empty Lua.Result. Engine.Reset empties them.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MoonSharp.Interpreter;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public static class DialogueLua
    {
        static readonly List<string> s_questOrder = new List<string>();

        static DialogueLua()
        {
            Engine.Resetting += () => s_questOrder.Clear();
        }

        public static Lua.Result GetVariable(string variable)
        {
            return Lua.ToResult(Table("Variable").Get(TableIndex(variable)));
        }

        public static void SetVariable(string variable, object value)
        {
            Table("Variable").Set(TableIndex(variable), DynValue.FromObject(Lua.Environment, value));
        }

        public static Lua.Result GetQuestField(string questName, string fieldName)
        {
            if (questName == null || fieldName == null) return new Lua.Result(null);
            Table fields = Table("Quest").Get(TableIndex(questName)).Table;
            return fields != null ? Lua.ToResult(fields.Get(TableIndex(fieldName))) : new Lua.Result(null);
        }

        public static void SetQuestField(string questName, string fieldName, object value)
        {
            Table quests = Table("Quest");
            Table fields = quests.Get(TableIndex(questName)).Table;
            if (fields == null)
            {
                fields = new Table(Lua.Environment);
                quests.Set(TableIndex(questName), DynValue.NewTable(fields));
                if (!s_questOrder.Contains(questName)) s_questOrder.Add(questName);
            }
            fields.Set(TableIndex(fieldName), DynValue.FromObject(Lua.Environment, value));
        }

        /// <summary>Quest names in the order they were added (stand-in only, for QuestLog).</summary>
        internal static IEnumerable<string> QuestNames { get { return s_questOrder; } }

        static Table Table(string name)
        {
            return Lua.Environment.Globals.Get(name).Table;
        }

        static string TableIndex(string name)
        {
            return Regex.Replace(name, @"[^\w]", "_");
        }
    }
}
