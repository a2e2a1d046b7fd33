using UnityEngine;

/// <summary>
/// Keeps the player's one summoned horse. Summoning loads the mount's prefab through Resources and
/// places the horse beside the player; summoning the same mount again only brings it back there.
/// </summary>
public static class HorseManager
{
    /// <summary>
    /// How far to the player's side a summoned horse appears, in metres.
    /// </summary>
    private const float SUMMON_DISTANCE = 2.0f;

    private static HorseController s_loadedHorse;
    private static string s_loadedPrefabPath;

    /// <summary>
    /// The summoned horse, or null when none is loaded (or it was destroyed).
    /// </summary>
    public static HorseController LoadedHorse
    {
        get { return s_loadedHorse != null ? s_loadedHorse : null; }
    }

    public static void SummonHorse(string prefabPath)
    {
        PlayerController player = PlayerController.GetInstance();
        if (player == null)
        {
            Debug.LogError("Can't summon a horse without a player.");
            return;
        }

        // Another mount replaces the loaded horse; the same one is only brought back.
        if (s_loadedHorse != null && s_loadedPrefabPath != prefabPath)
        {
            Object.Destroy(s_loadedHorse.gameObject);
            s_loadedHorse = null;
        }

        if (s_loadedHorse == null)
        {
            GameObject prefab = string.IsNullOrEmpty(prefabPath) ? null : Resources.Load<GameObject>(prefabPath);
            if (prefab == null)
            {
                Debug.LogError("Could not load the horse prefab at '" + prefabPath + "'.");
                return;
            }

            GameObject instance = Object.Instantiate(prefab);
            HorseController horse = instance.GetComponent<HorseController>();
            if (horse == null)
            {
                Debug.LogError("The horse prefab at '" + prefabPath + "' has no HorseController.", prefab);
                Object.Destroy(instance);
                return;
            }

            s_loadedHorse = horse;
            s_loadedPrefabPath = prefabPath;
        }

        Transform playerTransform = player.transform;
        s_loadedHorse.transform.position = playerTransform.position + playerTransform.right * SUMMON_DISTANCE;
        s_loadedHorse.transform.rotation = playerTransform.rotation;
    }
}
