// Stand-in for the Dialogue System's Lua environment, run by the MoonSharp Lua interpreter: the Variable[] and Quest[]
// tables of the dialogue database live in it (DialogueLua reads and writes them), Lua.Run runs Lua code against them,
// and Lua.Result is the value that a lookup or a run returns, read as a number or a string. Engine.Reset starts an
// empty environment.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using MoonSharp.Interpreter;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public static class Lua
    {
        public struct Result
        {
            readonly object m_value;

            public Result(object value)
            {
                m_value = value;
            }

            /// <summary>A missing value or one that is not a number reads as 0, as in the Dialogue System.</summary>
            public int AsInt
            {
                get
                {
                    if (m_value == null) return 0;
                    if (m_value is IConvertible && !(m_value is string)) return Convert.ToInt32(m_value, CultureInfo.InvariantCulture);
                    double d;
                    return double.TryParse(m_value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
                }
            }

            /// <summary>A missing value reads as the empty string.</summary>
            public string AsString
            {
                get { return m_value != null ? Convert.ToString(m_value, CultureInfo.InvariantCulture) : string.Empty; }
            }
        }

        static Script s_environment;

        static Lua()
        {
            Engine.Resetting += () => s_environment = null;
            // MoonSharp takes the engine stand-in's UnityEngine types for Unity, and its static constructor tries to
            // read Lua files from Unity's Resources, which fails with a message on the console. No Lua file is loaded
            // here (the environment has no loading functions), so that message is kept off the console.
            TextWriter output = Console.Out;
            Console.SetOut(TextWriter.Null);
            try
            {
                RuntimeHelpers.RunClassConstructor(typeof(Script).TypeHandle);
            }
            finally
            {
                Console.SetOut(output);
            }
        }

        /// <summary>The Lua environment, with the global tables Variable and Quest.</summary>
        internal static Script Environment
        {
            get
            {
                if (s_environment == null)
                {
                    s_environment = new Script(CoreModules.Preset_SoftSandbox);
                    s_environment.Globals["Variable"] = new Table(s_environment);
                    s_environment.Globals["Quest"] = new Table(s_environment);
                }
                return s_environment;
            }
        }

        /// <summary>Runs the code and returns what it returns; an error in it is logged and gives an empty result.</summary>
        public static Result Run(string luaCode, bool debug)
        {
            if (debug)
            {
                Debug.Log(string.Format("{0}: Lua({1})", DialogueDebug.Prefix, luaCode));
            }
            try
            {
                return ToResult(Environment.DoString(luaCode));
            }
            catch (InterpreterException e)
            {
                Debug.LogError(string.Format("{0}: Lua code '{1}' threw exception '{2}'", DialogueDebug.Prefix, luaCode, e.DecoratedMessage ?? e.Message));
                return new Result(null);
            }
        }

        internal static Result ToResult(DynValue value)
        {
            return new Result(value == null || value.IsNil() ? null : value.ToObject());
        }
    }
}
