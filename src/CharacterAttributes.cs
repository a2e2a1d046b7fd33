using UnityEngine;

/// <summary>
/// A player class's attribute values, raised by spending attribute points. The stats screen takes
/// a copy on entry so that cancelling can put the old values back.
/// </summary>
[System.Serializable]
public class CharacterAttributes
{
    [SerializeField] private int m_strength;
    [SerializeField] private int m_dexterity;
    [SerializeField] private int m_intelligence;
    [SerializeField] private int m_vitality;
    [SerializeField] private int m_wisdom;

    public int GetAttribute(CharacterAttributeID id)
    {
        switch (id)
        {
            case CharacterAttributeID.Strength:     return m_strength;
            case CharacterAttributeID.Dexterity:    return m_dexterity;
            case CharacterAttributeID.Intelligence: return m_intelligence;
            case CharacterAttributeID.Vitality:     return m_vitality;
            case CharacterAttributeID.Wisdom:       return m_wisdom;
            default: throw new System.ArgumentOutOfRangeException("id");
        }
    }

    /// <summary>
    /// Values below zero are raised to zero.
    /// </summary>
    public void SetAttribute(CharacterAttributeID id, int value)
    {
        value = Mathf.Max(value, 0);
        switch (id)
        {
            case CharacterAttributeID.Strength:     m_strength = value; break;
            case CharacterAttributeID.Dexterity:    m_dexterity = value; break;
            case CharacterAttributeID.Intelligence: m_intelligence = value; break;
            case CharacterAttributeID.Vitality:     m_vitality = value; break;
            case CharacterAttributeID.Wisdom:       m_wisdom = value; break;
            default: throw new System.ArgumentOutOfRangeException("id");
        }
    }

    public CharacterAttributes Copy()
    {
        return (CharacterAttributes)MemberwiseClone();
    }
}
