using UnityEngine;

/// <summary>
/// The player's tracker for fetch quests. PlayerController only looks it up and offers it through
/// its FetchQuestTrackingSystem property; nothing else of it is used yet.
/// </summary>
public class FetchQuestTrackingSystem : MonoBehaviour
{
}
