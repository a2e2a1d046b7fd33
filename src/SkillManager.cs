using UnityEngine;

/// <summary>
/// The player's skill book component, reached through PlayerController.SkillManager. The skills
/// themselves, with their ranks, belong to each PlayerClass (PlayerClass.skills), so nothing in
/// the game asks this component for more than its presence.
/// </summary>
public class SkillManager : MonoBehaviour
{
}
