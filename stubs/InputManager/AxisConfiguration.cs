// Stands for TeamUtility.IO.AxisConfiguration of the InputManager asset: one named button or axis of a configuration.
// Writes (remote values, or the host's keys and sticks) collect until the next frame begins; then they are sampled
// once, so that during a frame every reader sees the same state, as with Unity's Input.
namespace TeamUtility.IO
{
    public class AxisConfiguration
    {
        // Written since the last sample.
        bool m_level;
        bool m_pressed;
        float m_nextValue;
        float m_nextRawValue;

        // Sampled at the start of the frame.
        bool m_held;
        bool m_down;
        float m_value;
        float m_rawValue;

        internal AxisConfiguration() { }

        internal bool Held { get { return m_held; } }
        internal bool Down { get { return m_down; } }
        internal float Value { get { return m_value; } }
        internal float RawValue { get { return m_rawValue; } }

        /// <summary>As TeamUtility's remote button: down with justChanged is a press; otherwise only the held state is
        /// set.</summary>
        internal void SetRemoteButtonValue(bool down, bool justChanged)
        {
            m_level = down;
            if (down && justChanged) m_pressed = true;
        }

        /// <summary>Sets the smoothed and the raw value.</summary>
        internal void SetRemoteAxisValue(float value, float rawValue)
        {
            m_nextValue = value;
            m_nextRawValue = rawValue;
        }

        /// <summary>A key: a press when it goes down.</summary>
        internal void SetKey(bool held)
        {
            SetRemoteButtonValue(held, held != m_level);
        }

        /// <summary>Takes what was written since the last frame: a press reads as held and down for this frame even
        /// when the button was let go again before it (a tap).</summary>
        internal void Sample()
        {
            m_down = m_pressed;
            m_held = m_level || m_pressed;
            m_pressed = false;
            m_value = m_nextValue;
            m_rawValue = m_nextRawValue;
        }
    }
}
