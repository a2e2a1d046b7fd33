// Stands for the TeamUtility InputManager asset (TeamUtility.IO.InputManager): a working replacement. It holds named
// input configurations of buttons and axes; the game reads the current configuration with GetButton, GetButtonDown,
// GetAxis and GetAxisRaw, and writes any configuration with SetRemoteButtonValue and SetRemoteAxisValue.
// Everything written reaches the readers at the start of the next frame and holds for that whole frame, as Unity's
// input does: a press reads as down for exactly one frame. The host's part (stand-in only) presses keys and moves
// sticks of the current configuration with SetButton and SetAxis.
using System.Collections.Generic;
using UnityEngine;

namespace TeamUtility.IO
{
    public static class InputManager
    {
        /// <summary>The configuration that is current until SetConfiguration picks another.</summary>
        public const string DEFAULT_CONFIGURATION = "KeyboardAndMouse";

        static readonly Dictionary<string, InputConfiguration> s_configurations = new Dictionary<string, InputConfiguration>();
        static InputConfiguration s_current;
        static int s_sampledFrame;
        static int s_endedFrame;

        static InputManager()
        {
            Clear();
            Engine.Resetting += Clear;
            Engine.FrameEnded += OnFrameEnded;
        }

        public static InputConfiguration CurrentConfiguration
        {
            get { return s_current; }
        }

        /// <summary>Makes the named configuration current; a configuration comes into being when it is first named.</summary>
        public static void SetConfiguration(string name)
        {
            s_current = GetConfiguration(name);
        }

        static InputConfiguration GetConfiguration(string name)
        {
            InputConfiguration configuration;
            if (!s_configurations.TryGetValue(name, out configuration))
            {
                configuration = new InputConfiguration(name);
                s_configurations.Add(name, configuration);
            }
            return configuration;
        }

        public static bool GetButton(string name)
        {
            AxisConfiguration axis = Read(name);
            return axis != null && axis.Held;
        }

        public static bool GetButtonDown(string name)
        {
            AxisConfiguration axis = Read(name);
            return axis != null && axis.Down;
        }

        public static float GetAxis(string name)
        {
            AxisConfiguration axis = Read(name);
            return axis != null ? axis.Value : 0f;
        }

        public static float GetAxisRaw(string name)
        {
            AxisConfiguration axis = Read(name);
            return axis != null ? axis.RawValue : 0f;
        }

        public static void SetRemoteButtonValue(string inputConfigName, string buttonName, bool down, bool justChanged)
        {
            Write(inputConfigName, buttonName).SetRemoteButtonValue(down, justChanged);
        }

        /// <summary>Sets a remote axis; its raw value becomes the same value.</summary>
        public static void SetRemoteAxisValue(string inputConfigName, string axisName, float value)
        {
            Write(inputConfigName, axisName).SetRemoteAxisValue(value, value);
        }

        public static void SetRemoteAxisValue(string inputConfigName, string axisName, float value, float rawValue)
        {
            Write(inputConfigName, axisName).SetRemoteAxisValue(value, rawValue);
        }

        /// <summary>Stand-in only: the host holds (true) or lets go (false) a key or button of the current configuration.</summary>
        public static void SetButton(string name, bool held)
        {
            Write(s_current.name, name).SetKey(held);
        }

        /// <summary>Stand-in only: the host sets an axis of the current configuration (value and raw value).</summary>
        public static void SetAxis(string name, float value)
        {
            Write(s_current.name, name).SetRemoteAxisValue(value, value);
        }

        static AxisConfiguration Read(string name)
        {
            SampleIfFrameBegan();
            return s_current.Find(name, false);
        }

        static AxisConfiguration Write(string configName, string name)
        {
            SampleIfFrameBegan();
            return GetConfiguration(configName).Find(name, true);
        }

        /// <summary>Inside a frame that has not sampled yet, takes everything written before it.</summary>
        static void SampleIfFrameBegan()
        {
            int frame = Time.frameCount;
            if (frame != s_endedFrame && frame != s_sampledFrame)
            {
                s_sampledFrame = frame;
                foreach (InputConfiguration configuration in s_configurations.Values) configuration.Sample();
            }
        }

        static void OnFrameEnded()
        {
            // A frame in which nothing read or wrote input still uses up what was written before it.
            SampleIfFrameBegan();
            s_endedFrame = Time.frameCount;
        }

        static void Clear()
        {
            s_configurations.Clear();
            s_current = GetConfiguration(DEFAULT_CONFIGURATION);
            s_sampledFrame = s_endedFrame = Time.frameCount;
        }
    }
}
