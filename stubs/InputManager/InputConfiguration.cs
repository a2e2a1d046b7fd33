// Stands for TeamUtility.IO.InputConfiguration of the InputManager asset: a named set of buttons and axes
// (for example "KeyboardAndMouse" or "Mobile"). Here a button or axis joins its configuration the first time it is named.
using System.Collections.Generic;

namespace TeamUtility.IO
{
    public class InputConfiguration
    {
        public string name;

        readonly Dictionary<string, AxisConfiguration> m_axes = new Dictionary<string, AxisConfiguration>();

        internal InputConfiguration(string name)
        {
            this.name = name;
        }

        /// <summary>The button or axis of that name, made on first use when create is set, else null.</summary>
        internal AxisConfiguration Find(string axisName, bool create)
        {
            AxisConfiguration axis;
            if (!m_axes.TryGetValue(axisName, out axis) && create)
            {
                axis = new AxisConfiguration();
                m_axes.Add(axisName, axis);
            }
            return axis;
        }

        internal void Sample()
        {
            foreach (AxisConfiguration axis in m_axes.Values) axis.Sample();
        }
    }
}
