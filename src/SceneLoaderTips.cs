using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene loader tip list.
/// </summary>
[CreateAssetMenu(fileName = "Data", menuName = "LoadingScreen/TipsList", order = 1)]
public class SceneLoaderTips : ScriptableObject
{
    /// <summary>
    /// List of tips.
    /// </summary>
    public List<string> Tips;

    /// <summary>
    /// Returns a random tip string.
    /// </summary>
    /// <returns>Tip string.</returns>
    public string GetRandomTip()
    {
        // An empty list yields string.Empty instead of an out-of-range index.
        if (Tips.Count > 0)
        {
            // Integer Random.Range excludes the upper bound, so the index is 0 to Count-1.
            return Tips[Random.Range(0, Tips.Count)];
        }

        return string.Empty;
    }
}
