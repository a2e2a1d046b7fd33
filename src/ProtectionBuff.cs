/*
 * MagicResistanceBuff subtype with no members; its constructors pass the skill or item, and any
 * duration, unchanged to the base.
 */
using ProtoBuf;

[ProtoContract]
public class ProtectionBuff : MagicResistanceBuff
{
    public ProtectionBuff(){}

    public ProtectionBuff(Skill skill) : base(skill){}

    public ProtectionBuff(Skill skill, float duration) : base(skill, duration){}

    public ProtectionBuff(UsableItem item) : base(item){}

    public ProtectionBuff(UsableItem item, float duration) : base(item, duration){}
}
