/*
 * Shared base for RAIN AI combat modules. AIInit caches the body's animator, character and
 * controllers, then subscribes to the AICombatController's target and combat events. Combat flags
 * live in RAIN working memory, so subclasses and anything else reading those keys see the same
 * values. HandleTargetChanged keeps the cached opponent and its components in step with the
 * controller's current target. Helpers let subclasses register enemies on both sides, measure flat
 * distances and limit pursuit to a radius around a wander anchor. OnDead withdraws the character
 * from its enemies, deactivates its entity and resets its layer and tag.
 */
using RAIN.Core;
using RAIN.Entities;
using RAIN.Entities.Aspects;
using RAIN.Navigation.Targets;
using RAIN.Serialization;
using UnityEngine;

[RAINSerializableClass]
[RAINElement("AICombatModule(Abstract)")]
public class AICombatModule : CustomAIElement, IRequireRuntimeAnimator
{
    /// <summary>
    /// Body components cached in AIInit; m_animator can later be replaced through SetAnimator.
    /// </summary>
    protected Animator               m_animator;
    protected Character              m_character;
    protected CharacterController    m_characterController;
    protected AICombatController     m_combatController;
    /// <summary>
    /// Current target and its components, refreshed together in HandleTargetChanged; all three are
    /// null when there is no target.
    /// </summary>
    protected GameObject             m_opponent;
    protected Character              m_opponentCharacter;
    protected CombatController       m_opponentCombatController;

    /// <summary>
    /// Backed by the working-memory key isInCombatStance, so a value set here is seen by anything
    /// else reading that key, and the reverse.
    /// </summary>
    public bool IsInCombatStance
    {
        get { return this.AI.WorkingMemory.GetItem<bool>("isInCombatStance"); }
        set { this.AI.WorkingMemory.SetItem<bool>("isInCombatStance", value); }
    }

    public bool IsInCombat
    {
        get { return this.AI.WorkingMemory.GetItem<bool>("isInCombat"); }
        protected set { this.AI.WorkingMemory.SetItem<bool>("isInCombat", value); }
    }

    public bool IsActiveTarget
    {
        get { return this.AI.WorkingMemory.GetItem<bool>("isActiveTarget"); }
    }

    /// <summary>
    /// Read from the character's health, not from working memory; zero or negative health counts as
    /// dead.
    /// </summary>
    public bool IsDead
    {
        get { return m_character.Health <= 0; }
    }

    /// <summary>
    /// Written by subclasses in Pre; the companion module stores float.PositiveInfinity here when
    /// there is no opponent.
    /// </summary>
    public float DistanceToOpponent
    {
        get { return this.AI.WorkingMemory.GetItem<float>("distanceToOpponent"); }
    }

    public GameObject Opponent
    {
        get { return m_opponent; }
    }


    /// <summary>
    /// Assumes the body carries Character, CharacterController and AICombatController components;
    /// without the combat controller the event subscriptions below throw.
    /// </summary>
    public override void AIInit()
    {
        base.AIInit();

        m_animator                  = this.AI.Body.GetComponentInChildren<Animator>();
        m_character                 = this.AI.Body.GetComponent<Character>();
        m_characterController       = this.AI.Body.GetComponent<CharacterController>();
        m_combatController          = this.AI.Body.GetComponent<AICombatController>();

        m_combatController.TargetChanged    += HandleTargetChanged;
        m_combatController.CombatStarted    += HandleCombatStarted;
        m_combatController.CombatEnded      += HandleCombatEnded;
    }

    protected virtual void HandleCombatStarted() { }

    protected virtual void HandleCombatEnded() { }

    public virtual void OnValidateOpponents() { }

    public virtual void OnHit(Character attacker) { }

    public virtual void OnAssistanceRequested(GameObject opponent) { }

    protected virtual void HandleTargetChanged()
    {
        // Ignores the event once dead and when the target is the one already cached; both opponent
        // components are cleared first, so a null target leaves no stale references.
        if (m_opponent != m_combatController.CurrentTarget && !IsDead)
        {
            m_opponentCombatController  = null;
            m_opponentCharacter         = null;
            m_opponent                  = m_combatController.CurrentTarget != null ? m_combatController.CurrentTarget.gameObject : null;

            if (m_opponent != null)
            {
                m_opponentCharacter         = m_opponent.GetComponent<Character>();
                m_opponentCombatController  = m_opponent.GetComponent<CombatController>();
            }     
        }
    }

    /// <summary>
    /// The registration is mirrored on the opponent's CombatController only when ours returns true,
    /// and an opponent without a CombatController is registered on our side only.
    /// </summary>
    protected void OnRegisterOpponent(Character opponent)
    {
        bool wasRegistered = m_combatController.OnRegisterEnemy(opponent);
        if (wasRegistered)
        {
            CombatController opponentCombatController = opponent.GetComponent<CombatController>();
            if (opponentCombatController != null)
            {
                opponentCombatController.OnRegisterEnemy(m_character);
            }
        }
    }

    protected void OnUnregisterOpponent(Character opponent)
    {
        bool wasUnregistered = m_combatController.OnUnregisterEnemy(opponent);
        if (wasUnregistered)
        {
            CombatController opponentCombatController = opponent.GetComponent<CombatController>();
            if (opponentCombatController != null)
            {
                opponentCombatController.OnUnregisterEnemy(m_character);
            }
        }
    }

    /// <summary>
    /// Horizontal distance: the target's height is flattened to ours, so self (0,0,0) and target
    /// (3,10,4) give 5, not about 11.2.
    /// </summary>
    protected float CalculateDistanceToTarget(Vector3 self, Vector3 target)
    {
        target.y = self.y;
        return Vector3.Distance(self, target);
    }

    /// <summary>
    /// Null never counts as in range, and no anchor or a non-positive maximum means no limit.
    /// Squared lengths are compared to skip a square root: anchor (0,0,0), maximum 10 and a
    /// character at (6,0,8) give 100 &lt;= 100, so it is in range.
    /// </summary>
    protected bool IsOpponentInFollowRange(Character character, Vector3? wanderAnchor, float maxFollowDistance)
    {
        if (character == null)
        {
            return false;
        }

        if (!wanderAnchor.HasValue || maxFollowDistance <= 0f)
        {
            return true;
        }

        return (character.transform.position - wanderAnchor.Value).sqrMagnitude <= (maxFollowDistance * maxFollowDistance);
    }

    /// <summary>
    /// Accepts a Vector3, Transform, GameObject or NavigationTarget stored under wanderAnchor;
    /// anything else gives null, which IsOpponentInFollowRange treats as unlimited range.
    /// </summary>
    protected Vector3? GetWanderAnchor()
    {
        object wanderAnchor = this.AI.WorkingMemory.GetItem("wanderAnchor");
        if (wanderAnchor == null)
        {
            return null;
        }

        if (wanderAnchor is Vector3)
        {
            return (Vector3)wanderAnchor;
        }

        if (wanderAnchor is Transform)
        {
            return ((Transform)wanderAnchor).position;
        }

        if (wanderAnchor is GameObject)
        {
            return ((GameObject)wanderAnchor).transform.position;
        }

        if (wanderAnchor is NavigationTarget)
        {
            return ((NavigationTarget)wanderAnchor).Position;
        }

        return null;
    }

    /// <summary>
    /// Tells every enemy held by our combat controller to unregister this character, then disables
    /// the RAIN entity and the CharacterController and moves the body to Unity's default layer 0
    /// and built-in Untagged tag.
    /// </summary>
    public virtual void OnDead()
    {
        foreach(Character opponent in m_combatController)
        {
            CombatController opponentCombatController = opponent.GetComponent<CombatController>();
            if (opponentCombatController != null)
            {
                opponentCombatController.OnUnregisterEnemy(m_character);
            }
        }

        EntityRig rig = this.AI.Body.GetComponentInChildren<EntityRig>();
        if (rig != null)
        {
            rig.Entity.IsActive = false;
        }
           
        m_characterController.enabled   = false;
        this.AI.Body.layer              = 0;
        this.AI.Body.tag                = "Untagged";
    }

    /// <summary>
    /// Lets an animator supplied at runtime replace the one found under the body in AIInit.
    /// </summary>
    public void SetAnimator( Animator animator )
    {
        m_animator = animator;
    }
}
