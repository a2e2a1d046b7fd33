/*
 * Raises a character's Armor by a serialized amount while the buff is applied, and lowers it by
 * the same amount when the buff is removed.
 */
using ProtoBuf;

[ProtoContract]
[ProtoInclude(10, typeof(DefenceBuff))]
public class ArmorBuff : Buff
{
    [ProtoMember(1)]
    private int m_armor;

    public ArmorBuff() { }

    public ArmorBuff(Skill skill) : base(skill) { }

    public ArmorBuff(Skill skill, float duration) : base(skill, duration) { }

    public ArmorBuff(UsableItem item) : base(item) { }

    public ArmorBuff(UsableItem item, float duration) : base(item, duration) { }

    public int Armor
    {
        get { return m_armor; }
        set { m_armor = value; }
    }

    public override void Apply(CharacterStats characterStats)
    {
        characterStats.Armor += m_armor;
    }

    public override void Remove(CharacterStats characterStats)
    {
        // Subtracts the current m_armor, so changing Armor between Apply and Remove leaves the
        // stats off by the difference.
        characterStats.Armor -= m_armor;
    }
}
