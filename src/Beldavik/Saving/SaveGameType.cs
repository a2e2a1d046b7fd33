namespace Beldavik.Saving
{
    /// <summary>
    /// The kind of a save game. A character profile keeps one save game of each kind.
    /// </summary>
    public enum SaveGameType
    {
        QuickSave = 0,
        Checkpoint = 1,
        AutoSave = 2
    }
}
