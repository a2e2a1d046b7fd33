using UnityEngine;

/// <summary>
/// The game's clock. Pausing stops scaled time, so everything counted on deltaTime waits while a
/// menu is open; unscaledDeltaTime keeps running for the menus themselves.
/// </summary>
public static class TimeManager
{
    private static float s_timeScaleBeforePause = 1.0f;

    public static bool IsPaused { get; private set; }

    public static float time { get { return Time.time; } }

    public static float deltaTime { get { return Time.deltaTime; } }

    public static float unscaledDeltaTime { get { return Time.unscaledDeltaTime; } }

    public static void Pause()
    {
        if (!IsPaused)
        {
            s_timeScaleBeforePause  = Time.timeScale;
            Time.timeScale          = 0.0f;
            IsPaused                = true;
        }
    }

    public static void UnPause()
    {
        if (IsPaused)
        {
            Time.timeScale  = s_timeScaleBeforePause;
            IsPaused        = false;
        }
    }
}
