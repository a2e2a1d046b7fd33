/*
 * Item-granted buff with a fixed duration of 3600 that turns on PlayerCharacter.DoubleXP on Apply
 * and turns it off on Remove.
 */
using ProtoBuf;

[ProtoContract]
public class DoubleXPBuff : Buff
{
    private const float DURATION = 3600f;

    public DoubleXPBuff(){}

    public DoubleXPBuff(UsableItem item) : base(item, DURATION){}

    public override void Apply(CharacterStats characterStats)
    {
        // The characterStats argument is unused; the target is always the PlayerCharacter
        // component on the player object.
        PlayerCharacter playerCharacter = PlayerController.GetGameObject().GetComponent<PlayerCharacter>();
        playerCharacter.DoubleXP = true;
    }

    public override void Remove(CharacterStats characterStats)
    {
        PlayerCharacter playerCharacter = PlayerController.GetGameObject().GetComponent<PlayerCharacter>();
        playerCharacter.DoubleXP = false;
    }
}
