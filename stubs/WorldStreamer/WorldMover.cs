// Stand-in for the World Streamer asset's WorldMover (global namespace): the floating-origin mover that shifts the
// whole streamed world back toward the origin when the player goes far. Nothing is moved here: currentMove, the
// shift so far, is what the host's part sets. The live mover is found through GetInstance.
using UnityEngine;

public class WorldMover : MonoBehaviour
{
    private static WorldMover s_instance;

    /// <summary>The total shift applied to the world so far.</summary>
    public Vector3 currentMove;

    /// <summary>The mover of the loaded world, or null when there is none.</summary>
    public static WorldMover GetInstance()
    {
        return s_instance;
    }

    void Awake()
    {
        s_instance = this;
    }

    void OnDestroy()
    {
        if (s_instance == this)
            s_instance = null;
    }
}
