namespace Beldavik.Console
{
    /// <summary>
    /// Told by the debug console when it pauses and unpauses the game, so the game can stop and
    /// restore what the console should not run under.
    /// </summary>
    public interface IPauseHandler
    {
        void OnDebugConsolePause();

        void OnDebugConsoleUnpause();
    }
}
