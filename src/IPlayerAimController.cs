using UnityEngine;

/// <summary>
/// Aims the player's upper body at a target point.
/// </summary>
public interface IPlayerAimController
{
    /// <summary>
    /// The point the player aims at; projectiles fly toward it.
    /// </summary>
    Transform AimTarget { get; }

    float IKWeight { get; set; }

    void OnClassWeaponChanged(PlayerClass playerClass);
}
