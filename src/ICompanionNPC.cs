using UnityEngine;

/// <summary>
/// An NPC that follows the player in a party.
/// </summary>
public interface ICompanionNPC
{
    /// <summary>
    /// Where the companion follows, in the player's local space.
    /// </summary>
    Vector3 FollowOffset { get; set; }

    bool IsDead { get; }

    void Resurect();
}
