/*
 * Item-granted buff with a fixed duration of 3600 that sets the player Inventory's DoubleGold flag
 * on Apply and clears it on Remove.
 */
using ProtoBuf;

[ProtoContract]
public class DoubleGoldBuff : Buff
{
    private const float DURATION = 3600f;

    public DoubleGoldBuff(){}

    public DoubleGoldBuff(UsableItem item) : base(item, DURATION){}

    public override void Apply(CharacterStats characterStats)
    {
        // Ignores characterStats and finds the Inventory on the player object instead.
        var inventory = PlayerController.GetGameObject().GetComponent<Inventory>();
        inventory.DoubleGold = true;
    }

    public override void Remove(CharacterStats characterStats)
    {
        var inventory = PlayerController.GetGameObject().GetComponent<Inventory>();
        inventory.DoubleGold = false;
    }
}
