using UnityEngine;

/// <summary>
/// The places a party takes around its leader, in the leader's local space: slot 0 is the first
/// companion, slot 1 the second, and so on.
/// </summary>
public class CharacterFormation : ScriptableObject
{
    [SerializeField]
    private Vector3[] m_positions;

    /// <summary>
    /// The offset of a slot. A slot the formation does not have stands on the leader (zero).
    /// </summary>
    public Vector3 GetPosition(int slot)
    {
        if (m_positions != null && slot >= 0 && slot < m_positions.Length)
        {
            return m_positions[slot];
        }
        return Vector3.zero;
    }
}
