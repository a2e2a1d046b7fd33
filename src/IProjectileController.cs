/// <summary>
/// Moves a fired projectile on behalf of its attacker.
/// </summary>
public interface IProjectileController
{
    /// <summary>
    /// Sets the character that fired the projectile.
    /// </summary>
    void SetAttacker(Character attacker);
}
