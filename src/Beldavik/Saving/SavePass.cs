namespace Beldavik.Saving
{
    /// <summary>
    /// Why the game state is being collected. A component may keep less for a scene transition than
    /// for a save game, and a load can tell the two apart through ComponentStorage.savePass.
    /// </summary>
    public enum SavePass
    {
        /// <summary>The state goes into a save file (quick save, checkpoint, auto save).</summary>
        SaveGame = 0,
        /// <summary>The state is kept in memory while another scene is loaded.</summary>
        SceneTransition = 1
    }
}
