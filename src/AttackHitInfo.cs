using UnityEngine;

/// <summary>
/// Describes one landed hit: who attacked, where, and how the defender may react. Sent with the
/// "OnHitByAttack" message and passed to the hitbox and the damage rules.
/// </summary>
public class AttackHitInfo
{
    /// <summary>
    /// The attacking character.
    /// </summary>
    public Character attacker;

    /// <summary>
    /// World position of the impact (where hit effects play).
    /// </summary>
    public Vector3 position;

    /// <summary>
    /// World rotation of the impact.
    /// </summary>
    public Quaternion rotation;

    /// <summary>
    /// Whether the hit makes the defender stagger.
    /// </summary>
    public bool canStagger;

    /// <summary>
    /// Whether a blocking defender may block the hit.
    /// </summary>
    public bool canBeBlocked;

    /// <summary>
    /// The side of the defender the attack comes from.
    /// </summary>
    public AttackDirection direction;
}
