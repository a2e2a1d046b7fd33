// Stand-in for the Dialogue System's Lua environment: only Lua.Result, the value that a Lua lookup returns, read
// as a number or a string.
using System;
using System.Globalization;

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
    }
}
