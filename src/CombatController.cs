using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//---------------------------------------------------------------
/// <summary>
/// Keeps the enemies a fighter is engaged with and its current target. Combat starts when the
/// first enemy is registered and ends when the last one is unregistered. Enumerating the
/// controller gives the registered enemies.
/// </summary>
//---------------------------------------------------------------
public class CombatController : MonoBehaviour, IEnumerable<Character>
{
    //---------------------------------------------------------------
    // Events
    //---------------------------------------------------------------

    /// <summary>
    /// Raised when CurrentTarget changes.
    /// </summary>
    public event Action TargetChanged;

    /// <summary>
    /// Raised when the first enemy is registered.
    /// </summary>
    public event Action CombatStarted;

    /// <summary>
    /// Raised when the last enemy is unregistered.
    /// </summary>
    public event Action CombatEnded;

    //--------------------------------------------------------------
    // Attributes
    //--------------------------------------------------------------

    /// <summary>
    /// The registered enemies, in the order they were registered.
    /// </summary>
    private readonly List<Character> m_enemies = new List<Character>();

    /// <summary>
    /// The enemy this fighter attacks.
    /// </summary>
    private Character m_currentTarget;

    //--------------------------------------------------------------
    // Properties
    //--------------------------------------------------------------

    /// <summary>
    /// Gets or sets the enemy this fighter attacks. Setting a different value raises TargetChanged.
    /// </summary>
    public Character CurrentTarget
    {
        get { return m_currentTarget; }
        set
        {
            if (m_currentTarget != value)
            {
                Character previousTarget = m_currentTarget;
                m_currentTarget = value;
                OnTargetChanged(previousTarget, value);

                if (TargetChanged != null)
                    TargetChanged();
            }
        }
    }

    /// <summary>
    /// Gets the number of registered enemies.
    /// </summary>
    public int EnemyCount
    {
        get { return m_enemies.Count; }
    }

    /// <summary>
    /// Gets whether any enemy is registered.
    /// </summary>
    public bool IsInCombat
    {
        get { return m_enemies.Count > 0; }
    }

    //--------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------

    /// <summary>
    /// Registers an enemy. The first enemy becomes the target (when there is none) and starts
    /// combat.
    /// </summary>
    /// <param name="enemy">Enemy character.</param>
    /// <returns>True if the enemy was not registered before.</returns>
    public bool OnRegisterEnemy(Character enemy)
    {
        if (enemy == null || m_enemies.Contains(enemy))
            return false;

        m_enemies.Add(enemy);

        if (CurrentTarget == null)
            CurrentTarget = enemy;

        if (m_enemies.Count == 1)
        {
            OnCombatStarted();

            if (CombatStarted != null)
                CombatStarted();
        }

        return true;
    }

    /// <summary>
    /// Unregisters an enemy. When it was the target, the next enemy (or none) becomes the target;
    /// when it was the last enemy, combat ends.
    /// </summary>
    /// <param name="enemy">Enemy character.</param>
    /// <returns>True if the enemy was registered.</returns>
    public bool OnUnregisterEnemy(Character enemy)
    {
        if (!m_enemies.Remove(enemy))
            return false;

        if (CurrentTarget == enemy)
            CurrentTarget = m_enemies.Count > 0 ? m_enemies[0] : null;

        if (m_enemies.Count == 0)
        {
            OnCombatEnded();

            if (CombatEnded != null)
                CombatEnded();
        }

        return true;
    }

    /// <summary>
    /// Gets whether the character is a registered enemy.
    /// </summary>
    public bool IsRegistered(Character enemy)
    {
        return enemy != null && m_enemies.Contains(enemy);
    }

    /// <summary>
    /// Enumerates a copy of the registered enemies, so callers may unregister while iterating.
    /// </summary>
    public IEnumerator<Character> GetEnumerator()
    {
        return new List<Character>(m_enemies).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Called when the first enemy is registered, before CombatStarted is raised.
    /// </summary>
    protected virtual void OnCombatStarted()
    {
    }

    /// <summary>
    /// Called when the last enemy is unregistered, before CombatEnded is raised.
    /// </summary>
    protected virtual void OnCombatEnded()
    {
    }

    /// <summary>
    /// Called when the target changes, before TargetChanged is raised.
    /// </summary>
    protected virtual void OnTargetChanged(Character previousTarget, Character newTarget)
    {
    }

    private void Update()
    {
        // An enemy destroyed without unregistering would keep combat going forever.
        for (int i = m_enemies.Count - 1; i >= 0; i--)
        {
            if (i < m_enemies.Count && m_enemies[i] == null)
                OnUnregisterEnemy(m_enemies[i]);
        }
    }
}
