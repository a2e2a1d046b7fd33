using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// The player's part of the save system: collects what a save game or a scene transition keeps of the
    /// player (the current class, the class manager's data, level and experience, the inventory, position and
    /// swim state) and puts it back when the player has been created. IsFullyLoaded turns true once that is
    /// done.
    /// </summary>
    public class PlayerDataCollector : MonoBehaviour
    {
        private PlayerController m_playerController;
        private PlayerClassManager m_classManager;

        /// <summary>
        /// True once the player's saved data has been put back (or there was none).
        /// </summary>
        public bool IsFullyLoaded
        { get; private set; }

        private PlayerController Controller
        {
            get
            {
                if (m_playerController == null)
                {
                    m_playerController = GetComponent<PlayerController>();
                }
                return m_playerController;
            }
        }

        private PlayerClassManager ClassManager
        {
            get
            {
                if (m_classManager == null)
                {
                    m_classManager = GetComponent<PlayerClassManager>();
                }
                return m_classManager;
            }
        }

        /// <summary>
        /// Fills a storage with the player's current state.
        /// </summary>
        public void Save(PlayerStorage storage, SavePass savePass)
        {
            storage.savePass = savePass;
            storage.position = transform.position;
            storage.rotation = transform.rotation;

            PlayerCharacter character = GetComponent<PlayerCharacter>();
            if (character != null)
            {
                storage.level = character.Level;
                storage.experience = character.Experience;
            }

            Inventory inventory = GetComponent<Inventory>();
            if (inventory != null)
            {
                storage.gold = inventory.Gold;
                storage.usableItems = inventory.UsableItemPages.SelectMany(page => page).ToList();
                storage.equipableItems = inventory.EquipableItemPages.SelectMany(page => page).ToList();
            }

            if (ClassManager != null)
            {
                if (ClassManager.CurrentClass != null)
                {
                    storage.startClass = ClassManager.CurrentClass.Type;
                }
                storage.playerClassManagerSaveData = ClassManager.GetSaveData();
            }

            // The swim state is read through the class controller, so it needs a current class.
            if (Controller != null && ClassManager != null && ClassManager.CurrentClass != null)
            {
                storage.swimmingSaveData = Controller.GetSwimmingSaveData();
            }
        }

        /// <summary>
        /// Puts back the player's level, experience and inventory, and its position and swim state when the
        /// storage comes from a save game. The class data was given to the class manager when the player woke
        /// up, before the level was back, so it is given again and the classes' stats follow the level. A
        /// storage from character creation holds only the looks (level 0): the player keeps the rest.
        /// </summary>
        public void RestoreData(PlayerStorage storage)
        {
            PlayerCharacter character = GetComponent<PlayerCharacter>();
            if (storage != null && storage.level > 0 && character != null)
            {
                character.Level = storage.level;
                character.Experience = storage.experience;
                if (ClassManager != null)
                {
                    ClassManager.Load(storage.playerClassManagerSaveData);
                    ClassManager.ForEachClass(pc => pc.CalculateStats(character));
                }
            }

            Inventory inventory = GetComponent<Inventory>();
            if (storage != null && storage.level > 0 && inventory != null)
            {
                inventory.Gold = storage.gold;
                Fill(inventory.UsableItemPages, storage.usableItems);
                Fill(inventory.EquipableItemPages, storage.equipableItems);
            }

            if (storage != null && storage.level > 0 && storage.savePass == SavePass.SaveGame)
            {
                transform.position = storage.position;
                transform.rotation = storage.rotation;

                if (storage.swimmingSaveData != null && Controller != null)
                {
                    Controller.OnRestoreSwimState(storage.swimmingSaveData);
                }
            }

            IsFullyLoaded = true;
        }

        /// <summary>
        /// Puts saved slots back into the pages in order; pages beyond the saved slots stay as they are.
        /// </summary>
        private static void Fill(List<ItemStack[]> pages, List<ItemStack> slots)
        {
            int n = 0;
            foreach (ItemStack[] page in pages)
            {
                for (int i = 0; i < page.Length && slots != null && n < slots.Count; i++, n++)
                {
                    page[i] = slots[n];
                }
            }
        }
    }
}
