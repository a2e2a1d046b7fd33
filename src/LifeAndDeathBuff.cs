/*
 * Buff that raises CharacterStats.LifeOnHit by its own amount on Apply and lowers it by the same
 * amount on Remove.
 */
using ProtoBuf;

[ProtoContract]
public class LifeAndDeathBuff : Buff
{
    /// <summary>
    /// Protobuf field 1. A negative value lowers LifeOnHit instead; for example, -5 applied to a
    /// stat of 10 gives 5.
    /// </summary>
    [ProtoMember(1)] private int m_lifeOnHit;

    public LifeAndDeathBuff(){}

    public LifeAndDeathBuff(Skill skill) :  base(skill){}

    public LifeAndDeathBuff(Skill skill, float duration) : base(skill, duration){}

    public LifeAndDeathBuff(UsableItem item) :  base(item){}

    public LifeAndDeathBuff(UsableItem item, float duration) : base(item, duration){}

    public int LifeOnHit
    {
        get
        {
            return this.m_lifeOnHit;
        }
        set
        {
            this.m_lifeOnHit = value;
        }
    }

    public override void Apply(CharacterStats characterStats)
    {
        characterStats.LifeOnHit += this.m_lifeOnHit;
    }

    public override void Remove(CharacterStats characterStats)
    {
        characterStats.LifeOnHit -= this.m_lifeOnHit;
    }
}
