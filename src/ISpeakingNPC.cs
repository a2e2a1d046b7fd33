/// <summary>
/// An NPC the player can talk to.
/// </summary>
public interface ISpeakingNPC
{
    /// <summary>
    /// Gets whether a conversation may start now.
    /// </summary>
    bool CanStartConversation { get; }

    bool IsDead { get; }
}
