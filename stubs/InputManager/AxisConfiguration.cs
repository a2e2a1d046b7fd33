// Stands for TeamUtility.IO.AxisConfiguration of the InputManager asset: one named button or axis of a configuration.
// Writes (remote values, or the host's keys and sticks) collect until the next frame begins; then they are sampled
// once, so that during a frame every reader sees the same state, as with Unity's Input.
namespace TeamUtility.IO
{
    public class AxisConfiguration
    {
        public string name;

        // Written since the last sample.
        bool m_level;
        bool m_pressed;
        bool m_released;
        float m_nextValue;
        float m_nextRawValue;

        // Sampled at the start of the frame.
        bool m_held;
        bool m_down;
        bool m_up;
        float m_value;
        float m_rawValue;

        internal AxisConfiguration(string name)
        {
            this.name = name;
        }

        internal bool Held { get { return m_held; } }
        internal bool Down { get { return m_down; } }
        internal bool Up { get { return m_up; } }
        internal float Value { get { return m_value; } }
        internal float RawValue { get { return m_rawValue; } }

        /// <summary>As TeamUtility's remote button: down with justChanged is a press, up with justChanged a release, and
        /// without justChanged only the held state is set.</summary>
        internal void SetRemoteButtonValue(bool down, bool justChanged)
        {
            m_level = down;
            if (justChanged)
            {
                if (down) m_pressed = true;
                else m_released = true;
            }
        }

        /// <summary>Sets the smoothed and the raw value.</summary>
        internal void SetRemoteAxisValue(float value, float rawValue)
        {
            m_nextValue = value;
            m_nextRawValue = rawValue;
        }

        /// <summary>A key: a press when it goes down, a release when it comes up.</summary>
        internal void SetKey(bool held)
        {
            SetRemoteButtonValue(held, held != m_level);
        }

        /// <summary>Takes what was written since the last frame: a press reads as held and down for this frame even
        /// when the button was let go again before it (a tap).</summary>
        internal void Sample()
        {
            m_down = m_pressed;
            m_up = m_released;
            m_held = m_level || m_pressed;
            m_pressed = m_released = false;
            m_value = m_nextValue;
            m_rawValue = m_nextRawValue;
        }
    }
}
