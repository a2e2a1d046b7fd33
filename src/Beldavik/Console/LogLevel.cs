namespace Beldavik.Console
{
    /// <summary>
    /// How serious a console message is.
    /// </summary>
    public enum LogLevel
    {
        Info,
        Warning,
        Error,
        Exception
    }
}
