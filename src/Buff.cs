using ProtoBuf;
using UnityEngine;

/// <summary>
/// A timed change to a character's stats, granted by a skill or a usable item. Subclasses add and
/// remove their change; the base counts the duration down on the game's time. Tags 1 to 3 are the
/// base's members and 10 upwards its subclasses in saved data (12 and 13 are DoubleGoldBuff and
/// DoubleXPBuff, which join with the player); neither may change.
/// </summary>
[ProtoContract]
[ProtoInclude(10, typeof(ArmorBuff))]
[ProtoInclude(11, typeof(DamageMultiplierBuff))]
[ProtoInclude(12, typeof(DoubleGoldBuff))]
[ProtoInclude(13, typeof(DoubleXPBuff))]
[ProtoInclude(14, typeof(LifeAndDeathBuff))]
[ProtoInclude(15, typeof(MagicResistanceBuff))]
[ProtoInclude(16, typeof(PowerBuff))]
[ProtoInclude(17, typeof(SpellPowerBuff))]
public abstract class Buff
{
    /// <summary>
    /// Seconds the buff lasts; zero or less lasts until it is removed.
    /// </summary>
    [ProtoMember(1)] private float m_duration;
    [ProtoMember(2)] private float m_elapsed;
    [ProtoMember(3)] private bool m_hideInUI;

    private Sprite m_icon;

    /// <summary>
    /// protobuf-net uses the parameterless constructor when loading.
    /// </summary>
    protected Buff() { }

    protected Buff(Skill skill) : this(skill, 0.0f) { }

    protected Buff(Skill skill, float duration)
    {
        m_icon      = skill.Icon;
        m_duration  = duration;
    }

    protected Buff(UsableItem item) : this(item, 0.0f) { }

    protected Buff(UsableItem item, float duration)
    {
        m_icon      = item.inventoryIcon;
        m_duration  = duration;
    }

    public Sprite Icon { get { return m_icon; } }

    public bool HideInUI
    {
        get { return m_hideInUI; }
        set { m_hideInUI = value; }
    }

    /// <summary>
    /// Share of the duration already spent, from 0 to 1; a buff without a duration stays at 0.
    /// </summary>
    public float Progress
    {
        get { return m_duration > 0.0f ? Mathf.Clamp01(m_elapsed / m_duration) : 0.0f; }
    }

    /// <summary>
    /// Counts one frame of game time; true once the buff has expired.
    /// </summary>
    public bool Update()
    {
        m_elapsed += TimeManager.deltaTime;
        return m_duration > 0.0f && m_elapsed >= m_duration;
    }

    public abstract void Apply(CharacterStats characterStats);

    public abstract void Remove(CharacterStats characterStats);
}
