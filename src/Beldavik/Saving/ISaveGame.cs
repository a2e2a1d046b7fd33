using System;

namespace Beldavik.Saving
{
    /// <summary>
    /// A save game, on the device or in the cloud. Copies of one save share its unique ID.
    /// </summary>
    public interface ISaveGame
    {
        string UniqueID { get; }
        string Title { get; }
        DateTime Timestamp { get; }
    }
}
