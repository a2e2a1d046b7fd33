/*
 * Steps a Dialogue System Lua variable by a fixed amount within a range, then asks the quest
 * tracker to refresh. Optional alerts and Lua snippets mark reaching the lower or upper bound.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;
using Beldavik.UI;

namespace Beldavik.Tests
{
    public class IncrementQuestVariable : MonoBehaviour
    {
        public string variableName;
        public int increment;
        public int minValue;
        public int maxValue;
        public bool alert;
        public string alertMessageOnMin;
        public string alertMessageOnMax;
        public bool runLua;
        public bool debugLua;
        [Multiline]
        public string luaCodeOnMin;
        [Multiline]
        public string luaCodeOnMax;

        /// <summary>
        /// Adds increment and clamps the result to minValue..maxValue. Alerts and Lua, where alert and
        /// runLua allow them, run only when the value actually changed and lands on a bound.
        /// </summary>
        public void Increment()
        {
            // An empty name makes the call a no-op, with no tracker refresh either.
            if (string.IsNullOrEmpty(variableName))
            {
                return;
            }
            int variableValue = DialogueLua.GetVariable(variableName).AsInt;
            // Example: value 4, increment 3 and range 0..5 give 5 and fire the max branch; a
            // second call yields 5 again, so the max alert fires only once.
            int newVariableValue = Mathf.Clamp(variableValue + increment, minValue, maxValue);
            DialogueLua.SetVariable(variableName, newVariableValue);
            if (variableValue != newVariableValue)
            {
                // If minValue equals maxValue, only the min branch can run.
                if (newVariableValue == minValue)
                {
                    if (alert && !string.IsNullOrEmpty(alertMessageOnMin))
                    {
                        DialogueManager.ShowAlert(alertMessageOnMin);
                    }
                    if (runLua && !string.IsNullOrEmpty(luaCodeOnMin))
                    {
                        Lua.Run(luaCodeOnMin, debugLua);
                    }
                }
                else if (newVariableValue == maxValue)
                {
                    if (alert && !string.IsNullOrEmpty(alertMessageOnMax))
                    {
                        DialogueManager.ShowAlert(alertMessageOnMax);
                    }
                    if (runLua && !string.IsNullOrEmpty(luaCodeOnMax))
                    {
                        Lua.Run(luaCodeOnMax, debugLua);
                    }
                }
            }
            // The refresh runs whenever a name is set, even if the value did not change.
            if (UIInterface.Instance != null)
            {
                UIInterface.Instance.QuestTracker.UpdateTracker();
            }
        }
    }
}
