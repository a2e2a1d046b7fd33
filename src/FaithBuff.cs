/*
 * SpellPowerBuff subtype adding no members; its constructors pass skill or item sources and
 * durations to the base.
 */
using ProtoBuf;

[ProtoContract]
public class FaithBuff : SpellPowerBuff
{
    public FaithBuff(){}

    public FaithBuff(Skill skill) : base(skill){}

    public FaithBuff(Skill skill, float duration) : base(skill, duration){}

    public FaithBuff(UsableItem item) : base(item){}

    public FaithBuff(UsableItem item, float duration) : base(item, duration){}
}
