/*
 * ArmorBuff subtype with no members of its own; every constructor forwards its skill or item and
 * duration unchanged.
 */
using ProtoBuf;

[ProtoContract]
public class DefenceBuff : ArmorBuff
{
    public DefenceBuff(){}

    public DefenceBuff(Skill skill) : base(skill){}

    public DefenceBuff(Skill skill, float duration) : base(skill, duration){}

    public DefenceBuff(UsableItem item) : base(item){}

    public DefenceBuff(UsableItem item, float duration) : base(item, duration){}
}
