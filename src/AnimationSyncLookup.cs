using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps an opponent's attack clip to the hit reaction that plays in sync with it, so a hit from
/// that clip plays the matching reaction instead of one picked by direction.
/// </summary>
public class AnimationSyncLookup : ScriptableObject
{
    /// <summary>
    /// One attack clip and the hit reaction ID that answers it.
    /// </summary>
    [Serializable]
    public class Entry
    {
        public string clipID;
        public int hitID;
    }

    [SerializeField]
    private List<Entry> m_entries;

    /// <summary>
    /// The hit ID listed for the clip, or defaultValue when the clip is not listed. The first
    /// entry for a clip wins.
    /// </summary>
    public int Lookup(string clipID, int defaultValue)
    {
        if (m_entries != null)
        {
            foreach (Entry entry in m_entries)
            {
                if (entry != null && entry.clipID == clipID)
                {
                    return entry.hitID;
                }
            }
        }
        return defaultValue;
    }
}
