/// <summary>
/// One rank of a skill: what it costs, how long until it can be used again, and the timed power
/// buff it gives its user (nothing when every value is zero).
/// </summary>
[System.Serializable]
public class SkillRank
{
    public int energyCost;
    public float cooldown;
    public float buffDuration;
    public int attackPower;
    public int spellPower;
    public int armor;
    public int magicResistance;

    public bool HasBuff
    {
        get { return attackPower != 0 || spellPower != 0 || armor != 0 || magicResistance != 0; }
    }
}
