/*
 * Leaf AttackPowerBuff subtype adding nothing; constructors pass skill or item sources and
 * durations straight to the base.
 */
using ProtoBuf;

[ProtoContract]
public class CourageBuff : AttackPowerBuff
{
    public CourageBuff(){}

    public CourageBuff(Skill skill) : base(skill){}

    public CourageBuff(Skill skill, float duration) : base(skill, duration){}

    public CourageBuff(UsableItem item) : base(item){}

    public CourageBuff(UsableItem item, float duration) : base(item, duration){}
}
