/// <summary>
/// A weapon or hit volume that deals hits on behalf of an attacking character.
/// </summary>
public interface IAttackStatus
{
    /// <summary>
    /// Sets the character the hits are dealt for.
    /// </summary>
    void SetAttacker(Character attacker);
}
