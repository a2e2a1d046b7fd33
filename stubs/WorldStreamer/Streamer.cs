// Stand-in for the World Streamer asset's Streamer (global namespace): the component that loads the tiles of a
// streamed world around the player. Nothing is streamed here: the loading progress is what the host's part sets.
// In the game's copy of the asset the loading-screen link is typed with the game's IUILoadingStreamer; this
// stand-in is compiled apart from the game, so it keeps the link as the component.
using UnityEngine;

public class Streamer : MonoBehaviour
{
    /// <summary>The loading screen that this streamer reports to.</summary>
    public MonoBehaviour loadingStreamer;

    /// <summary>Whether the loading screen is shown while the streamer loads.</summary>
    public bool showLoadingScreen;

    /// <summary>How much of the world around the player has loaded, from 0 to 1 (set by the host's part).</summary>
    public float LoadingProgress { get; set; }
}
