using System;
using System.Collections;
using Beldavik;
using UnityEngine;

/// <summary>
/// Owns the player's three classes (Warrior, Ranger, Mage) and makes one of them current. A class
/// change shows that class's model and hides the others, hands the class to the PlayerCharacter
/// and tells the PlayerController and ClassChanged listeners. It also gives every class attribute
/// points when the character levels up, ticks the classes' buffs, and saves and loads them.
/// </summary>
public class PlayerClassManager : MonoBehaviour
{
    private static readonly PlayerClassType[] s_cycle = { PlayerClassType.Warrior, PlayerClassType.Ranger, PlayerClassType.Mage };

    [SerializeField] private PlayerClass m_warrior;
    [SerializeField] private PlayerClass m_ranger;
    [SerializeField] private PlayerClass m_mage;
    [SerializeField] private bool m_isWarriorUnlocked = true;
    [SerializeField] private bool m_isRangerUnlocked = true;
    [SerializeField] private bool m_isMageUnlocked = true;
    /// <summary>
    /// Share of maximum health a dead class gets back when it is revived after combat.
    /// </summary>
    [SerializeField, Range(0.0f, 1.0f)] private float m_reviveHealth = 0.25f;

    private PlayerClass m_currentClass;
    private PlayerCharacter m_character;
    private bool m_isLoaded;
    private bool m_isInitialized;

    /// <summary>
    /// Raised after a class change with the new current class.
    /// </summary>
    public event Action<PlayerClass> ClassChanged;

    #region Properties

    public PlayerClass CurrentClass { get { return m_currentClass; } }

    public PlayerClass Warrior { get { return m_warrior; } }
    public PlayerClass Ranger { get { return m_ranger; } }
    public PlayerClass Mage { get { return m_mage; } }

    public bool IsWarriorUnlocked { get { return m_isWarriorUnlocked; } }
    public bool IsRangerUnlocked { get { return m_isRangerUnlocked; } }
    public bool IsMageUnlocked { get { return m_isMageUnlocked; } }

    private PlayerCharacter Character
    {
        get
        {
            if (m_character == null)
                m_character = GetComponent<PlayerCharacter>();
            return m_character;
        }
    }

    #endregion

    #region Unity

    private void Update()
    {
        ForEachClass(pc => pc.UpdateBuffs());
    }

    private void OnDestroy()
    {
        if (m_character != null)
            m_character.LeveledUp -= HandleLeveledUp;
    }

    #endregion

    #region Public Interface

    public PlayerClass GetPlayerClass(PlayerClassType type)
    {
        switch (type)
        {
            case PlayerClassType.Warrior: return m_warrior;
            case PlayerClassType.Ranger:  return m_ranger;
            default:                      return m_mage;
        }
    }

    public bool IsPlayerClassUnlocked(PlayerClassType type)
    {
        switch (type)
        {
            case PlayerClassType.Warrior: return m_isWarriorUnlocked;
            case PlayerClassType.Ranger:  return m_isRangerUnlocked;
            default:                      return m_isMageUnlocked;
        }
    }

    public void ForEachClass(Action<PlayerClass> action)
    {
        action(m_warrior);
        action(m_ranger);
        action(m_mage);
    }

    /// <summary>
    /// Sets the classes up at once (type, model with its motion controller, stats from the
    /// character's level, full health and energy unless loaded), then wears their items one class a
    /// frame; the task finishes when all are equipped.
    /// </summary>
    public AsyncTask InitializeClasses()
    {
        var task = new AsyncTask();

        if (!m_isInitialized)
        {
            m_isInitialized = true;

            foreach (PlayerClassType type in s_cycle)
            {
                PlayerClass pc = GetPlayerClass(type);
                pc.Type = type;
                pc.CreateModel(transform);
                pc.CalculateStats(Character);
                if (!m_isLoaded)
                {
                    pc.Health = pc.Stats.MaxHealth;
                    pc.Energy = pc.Stats.MaxEnergy;
                }
            }

            if (Character != null)
                Character.LeveledUp += HandleLeveledUp;
        }

        StartCoroutine(EquipClassesAsync(task));
        return task;
    }

    /// <summary>
    /// Takes back what GetSaveData gave; call before InitializeClasses, or calculate the classes' stats
    /// again after it.
    /// </summary>
    public void Load(PlayerClassManagerSaveData data)
    {
        if (data == null)
            return;

        m_isWarriorUnlocked = data.isWarriorUnlocked;
        m_isRangerUnlocked  = data.isRangerUnlocked;
        m_isMageUnlocked    = data.isMageUnlocked;
        if (data.warrior != null) m_warrior.Load(data.warrior);
        if (data.ranger != null)  m_ranger.Load(data.ranger);
        if (data.mage != null)    m_mage.Load(data.mage);
        m_isLoaded = true;
    }

    public PlayerClassManagerSaveData GetSaveData()
    {
        var data = new PlayerClassManagerSaveData();
        data.isWarriorUnlocked = m_isWarriorUnlocked;
        data.isRangerUnlocked  = m_isRangerUnlocked;
        data.isMageUnlocked    = m_isMageUnlocked;
        data.warrior = m_warrior.GetSaveData();
        data.ranger  = m_ranger.GetSaveData();
        data.mage    = m_mage.GetSaveData();
        return data;
    }

    /// <summary>
    /// Makes the class current. Nothing happens for the current class, a locked class, or a dead
    /// class while another one is current.
    /// </summary>
    public void ChangeClass(PlayerClassType type)
    {
        PlayerClass next = GetPlayerClass(type);

        if (next == m_currentClass || !IsPlayerClassUnlocked(type))
            return;
        if (m_currentClass != null && next.Health <= 0)
            return;

        m_currentClass = next;

        ForEachClass(pc =>
        {
            if (pc.model != null)
                pc.model.SetActive(pc == next);
        });

        if (Character != null)
            Character.SetPlayerClass(next);

        // Before the classes are set up there are no models to tell; InitializeClasses tells the
        // player about the current class once its items are worn.
        PlayerController playerController = GetComponent<PlayerController>();
        if (playerController != null && m_isInitialized)
            playerController.OnPlayerClassChanged();

        if (ClassChanged != null)
            ClassChanged(next);
    }

    /// <summary>
    /// Changes to the next unlocked living class in the order Warrior, Ranger, Mage; false when
    /// there is none.
    /// </summary>
    public bool ChangeToNextLivingClass()
    {
        int start = m_currentClass != null ? Array.IndexOf(s_cycle, m_currentClass.Type) : -1;

        for (int i = 1; i <= s_cycle.Length; i++)
        {
            PlayerClassType type = s_cycle[(start + i) % s_cycle.Length];
            PlayerClass pc = GetPlayerClass(type);
            if (pc != m_currentClass && IsPlayerClassUnlocked(type) && pc.Health > 0)
            {
                ChangeClass(type);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The class-cycle key: on to the next unlocked living class.
    /// </summary>
    public void CycleClass()
    {
        ChangeToNextLivingClass();
    }

    /// <summary>
    /// Gives every dead class a share of its health back (m_reviveHealth, at least 1).
    /// </summary>
    public void ReviveDeadClasses()
    {
        ForEachClass(pc =>
        {
            if (pc.Health <= 0)
                pc.Health = Mathf.Max(1, Mathf.RoundToInt(pc.Stats.MaxHealth * m_reviveHealth));
        });
    }

    #endregion

    #region Private

    private IEnumerator EquipClassesAsync(AsyncTask task)
    {
        foreach (PlayerClassType type in s_cycle)
        {
            yield return null;

            PlayerClass pc = GetPlayerClass(type);
            pc.Equip(pc.WeaponItemID, pc.QuickSwapWeaponItemID, pc.ShieldItemID);
            pc.CalculateStats(Character);

            PlayerController playerController = GetComponent<PlayerController>();
            if (playerController != null)
            {
                // The current class's models go where its stance wants them; the others' are
                // holstered.
                if (pc == m_currentClass)
                    playerController.OnPlayerClassChanged();
                else
                    playerController.MoveWeaponModelInMountSlot(pc);
                playerController.OnClassWeaponChanged(pc);
            }
        }

        task.Finish();
    }

    /// <summary>
    /// Every class gets the level's attribute points and its stats for the new level.
    /// </summary>
    private void HandleLeveledUp(ILevelingCharacter character)
    {
        ForEachClass(pc =>
        {
            pc.AttributePoints += Character.AttributePointsPerLevel;
            pc.CalculateStats(Character);
        });
    }

    #endregion
}
