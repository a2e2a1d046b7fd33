using RAIN.Core;
using UnityEngine;

/// <summary>
/// Controller of a humanoid NPC run by RAIN. It forwards the Unity messages about combat (the "OnValidateOpponents"
/// its behaviour tree sends, the "OnHitByAttack" of the attacks that hit it, and its death) to its combat module,
/// and plays the hit and death reactions on its animator.
/// </summary>
public class AIControllerMelee : MonoBehaviour
{
    private Character m_character;
    private Animator m_animator;
    private AIRig m_aiRig;

    /// <summary>
    /// Gets the combat module of the NPC's AI, or null.
    /// </summary>
    public AICombatModule CombatElement
    {
        // Looked up on every access, as the dragon's controller does.
        get { return m_aiRig.AI.GetCustomElement<AICombatModule>(); }
    }

    public Character Character
    {
        get { return m_character; }
    }

    public Animator Animator
    {
        get { return m_animator; }
    }

    /// <summary>
    /// Gets the NPC's AI.
    /// </summary>
    public AI AI
    {
        get { return m_aiRig.AI; }
    }

    private void Awake()
    {
        m_character = GetComponent<Character>();
        m_animator = GetComponentInChildren<Animator>();
        m_aiRig = GetComponentInChildren<AIRig>();

        m_character.HealthDepleted += HandleHealthDepleted;
    }

    private void OnDestroy()
    {
        m_character.HealthDepleted -= HandleHealthDepleted;
    }

    private void HandleHealthDepleted(Character character)
    {
        OnDead();
    }

    /// <summary>
    /// Raises the on hit by attack event.
    /// </summary>
    public void OnHitByAttack(AttackHitInfo hitInfo)
    {
        if (CombatElement != null)
            CombatElement.OnHit(hitInfo.attacker);

        if (hitInfo.canStagger && m_character.Health > 0 && m_animator != null)
            m_animator.SetTrigger("Hit");
    }

    /// <summary>
    /// Raises the validate opponents event.
    /// </summary>
    public void OnValidateOpponents()
    {
        if (CombatElement != null)
            CombatElement.OnValidateOpponents();
    }

    /// <summary>
    /// Raises the on dead event: plays the death and takes the NPC out of combat.
    /// </summary>
    public void OnDead()
    {
        if (m_animator != null)
            m_animator.SetTrigger("Die");

        AI.WorkingMemory.SetItem<bool>("isDead", true);

        if (CombatElement != null)
            CombatElement.OnDead();
    }
}
