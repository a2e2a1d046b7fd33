using UnityEngine;

/// <summary>
/// A class skill; the buffs it grants show its icon. A skill is learnt in ranks: rank 0 is not
/// learnt, and each learnt rank has its own energy cost, cooldown and effect. A skill may ask for
/// one of a set of weapon types (none listed: any weapon).
/// </summary>
[System.Serializable]
public class Skill
{
    [SerializeField] private string m_name;
    [SerializeField] private Sprite m_icon;
    [SerializeField] private int m_animationID;
    [SerializeField] private EquipableType[] m_requiredWeaponTypes;
    [SerializeField] private SkillRank[] m_ranks;
    [SerializeField] private int m_rank;

    /// <summary>
    /// Game time (TimeManager.time) when the skill may be used again.
    /// </summary>
    private float m_readyTime;

    public string Name { get { return m_name; } }

    public Sprite Icon { get { return m_icon; } }

    /// <summary>
    /// The animator's SkillID for the casting animation.
    /// </summary>
    public int AnimationID { get { return m_animationID; } }

    public int MaxRank { get { return m_ranks != null ? m_ranks.Length : 0; } }

    /// <summary>
    /// The learnt rank, from 0 (not learnt) to MaxRank.
    /// </summary>
    public int Rank
    {
        get { return m_rank; }
        set { m_rank = Mathf.Clamp(value, 0, MaxRank); }
    }

    /// <summary>
    /// The data of the learnt rank; null while the skill is not learnt.
    /// </summary>
    public SkillRank CurrentRank
    {
        get { return m_rank > 0 && m_rank <= MaxRank ? m_ranks[m_rank - 1] : null; }
    }

    public bool HasEnoughEnergy(PlayerCharacter character)
    {
        SkillRank rank = CurrentRank;
        return rank != null && character.Energy >= rank.energyCost;
    }

    /// <summary>
    /// True when the skill asks for no weapon type, or the class's weapon is of one it asks for.
    /// </summary>
    public bool HasRightWeapon(PlayerClass playerClass)
    {
        if (m_requiredWeaponTypes == null || m_requiredWeaponTypes.Length == 0)
            return true;

        if (playerClass.weapon == null)
            return false;

        return System.Array.IndexOf(m_requiredWeaponTypes, playerClass.weapon.type) >= 0;
    }

    /// <summary>
    /// Learnt, affordable, alive and off cooldown.
    /// </summary>
    public bool CanUse(PlayerCharacter character)
    {
        return HasEnoughEnergy(character) && character.Health > 0 && TimeManager.time >= m_readyTime;
    }

    /// <summary>
    /// Pays the energy, starts the cooldown and returns the running instance whose animation
    /// events carry out the effect; null when the skill can't be used now.
    /// </summary>
    public SkillInstance Use(PlayerCharacter character)
    {
        if (!CanUse(character))
            return null;

        SkillRank rank = CurrentRank;
        character.ConsumeEnergy(rank.energyCost);
        m_readyTime = TimeManager.time + rank.cooldown;
        return new SkillInstance(this, rank, character);
    }
}
