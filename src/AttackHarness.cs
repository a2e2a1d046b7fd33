using UnityEngine;

/// <summary>
/// The places around a combatant from which melee attackers strike it: m_slotCount slots on a circle of m_radius
/// around it, slot 0 in front and the others spread evenly clockwise. An attacker occupies a free slot and vacates
/// it when it stops fighting, so that attackers spread around their opponent instead of crowding its front.
/// </summary>
public class AttackHarness : MonoBehaviour
{
    /// <summary>
    /// Number of attack slots.
    /// </summary>
    [SerializeField]
    private int m_slotCount = 4;

    /// <summary>
    /// Distance of the slots from the combatant.
    /// </summary>
    [SerializeField]
    private float m_radius = 1.5f;

    /// <summary>
    /// Which slots are occupied.
    /// </summary>
    private bool[] m_occupied;

    private void Awake()
    {
        m_occupied = new bool[Mathf.Max(0, m_slotCount)];
    }

    /// <summary>
    /// Occupies the first free slot.
    /// </summary>
    /// <param name="slot">The slot occupied, or -1 when every slot is taken.</param>
    /// <returns>True if a slot was free.</returns>
    public bool OccupyAttackSlot(out int slot)
    {
        for (slot = 0; slot < m_occupied.Length; slot++)
        {
            if (!m_occupied[slot])
            {
                m_occupied[slot] = true;
                return true;
            }
        }
        slot = -1;
        return false;
    }

    /// <summary>
    /// Frees a slot; -1 (no slot) and unknown slots are ignored.
    /// </summary>
    public void VacateAttackSlot(int slot)
    {
        if (slot >= 0 && slot < m_occupied.Length)
            m_occupied[slot] = false;
    }

    /// <summary>
    /// World position of a slot, following the combatant's position and facing.
    /// </summary>
    public Vector3 GetAttackSlotPosition(int slot)
    {
        float angle = m_occupied.Length > 0 ? 360.0f * slot / m_occupied.Length : 0.0f;
        return transform.position + Quaternion.Euler(0.0f, angle, 0.0f) * transform.forward * m_radius;
    }
}
