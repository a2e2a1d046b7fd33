using UnityEngine;

/// <summary>
/// Helpers for changing what a player class wears.
/// </summary>
public static class PlayerEquipUtils
{
    /// <summary>
    /// Swaps the class's weapon with its quick-swap weapon (no quick-swap weapon leaves the empty
    /// hand, and the old weapon waits as the quick-swap one). The new models go in the hand when
    /// the class is current and in combat stance, in the holster otherwise; the stats are
    /// rebuilt, and the player, its motion controller and its aim are told the weapon changed.
    /// </summary>
    public static void QuickSwapWeapons(PlayerClass playerClass)
    {
        playerClass.Equip(playerClass.QuickSwapWeaponItemID, playerClass.WeaponItemID, playerClass.ShieldItemID);

        PlayerController player = PlayerController.GetInstance();
        playerClass.CalculateStats(player != null ? player.Character : null);

        if (player != null)
        {
            if (playerClass == player.CurrentClass && player.IsInCombatStance)
            {
                player.MoveWeaponModelInHandSlot(playerClass);
            }
            else
            {
                player.MoveWeaponModelInMountSlot(playerClass);
            }

            player.OnClassWeaponChanged(playerClass);

            IPlayerAimController aimController = player.GetComponent<IPlayerAimController>();
            if (aimController != null)
            {
                aimController.OnClassWeaponChanged(playerClass);
            }
        }
    }
}
