using ProtoBuf;

/// <summary>
/// Declares no members, so only the base class's serialized fields are stored.
/// </summary>
[ProtoContract]
public class BraveBuff : AttackPowerBuff
{
    /// <summary>
    /// Needed by protobuf-net to create instances on load.
    /// </summary>
    public BraveBuff() { }

    public BraveBuff(Skill skill) : base(skill) { }

    public BraveBuff(Skill skill, float duration) : base(skill, duration) { }
    
    public BraveBuff(UsableItem item) : base(item) { }

    public BraveBuff(UsableItem item, float duration) : base(item, duration) { }

    // No other implementation, as it just extends from AttackPowerBuff
    // for naming readability.
}
