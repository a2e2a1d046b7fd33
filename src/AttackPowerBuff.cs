/*
 * Adds no fields or behaviour to PowerBuff; each constructor passes its skill or item, and any
 * duration, unchanged to the base.
 */
using ProtoBuf;

[ProtoContract]
[ProtoInclude(10, typeof(BraveBuff))]
[ProtoInclude(11, typeof(CourageBuff))]
public class AttackPowerBuff : PowerBuff
{
    public AttackPowerBuff(){}

    public AttackPowerBuff(Skill skill) : base(skill){}

    public AttackPowerBuff(Skill skill, float duration) : base(skill, duration){}

    public AttackPowerBuff(UsableItem item) : base(item){}

    public AttackPowerBuff(UsableItem item, float duration) : base(item, duration){}
}
