using RAIN.Core;
using RAIN.Serialization;
using UnityEngine;

/// <summary>
/// Melee combat module: the melee counterpart of the magic and ranged modules. Each Pre tick it copies the
/// opponent's state into RAIN working memory for the behaviour tree, including the attack slot it holds around the
/// opponent (its AttackHarness) and the point to strike from, and drives the exploration and combat triggers.
/// </summary>
[RAINSerializableClass]
[RAINElement("AIMeleeCombatModule(Abstract)")]
public class AIMeleeCombatModule : AICombatModule
{
    /// <summary>
    /// The attack harness of the current opponent, or null.
    /// </summary>
    protected AttackHarness m_opponentAttackHarkness;

    /// <summary>
    /// Whether the NPC is going to search the opponent's last known position; backed by working memory.
    /// </summary>
    protected bool GoToLastKnowPosition
    {
        get { return this.AI.WorkingMemory.GetItem<bool>("goToLastKnowPosition"); }
        set { this.AI.WorkingMemory.SetItem<bool>("goToLastKnowPosition", value); }
    }

    public override void AIInit()
    {
        base.AIInit();

        IsInCombat = false;

        // The same "no opponent" values that Pre writes when there is none.
        this.AI.WorkingMemory.SetItem<bool>("isDodging", false);
        this.AI.WorkingMemory.SetItem<bool>("isHit", false);
        this.AI.WorkingMemory.SetItem<float>("distanceToOpponent", float.PositiveInfinity);
        this.AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", this.AI.Body.transform.position);
        this.AI.WorkingMemory.SetItem<int>("opponentHealth", 0);
        this.AI.WorkingMemory.SetItem<bool>("isActiveTarget", false);
        this.AI.WorkingMemory.SetItem<int>("opponentAttackSlot", -1);
    }

    protected override void HandleCombatStarted()
    {
        if (IsDead)
            return;

        SquadMember squadMember = this.AI.Body.GetComponent<SquadMember>();
        if (squadMember != null)
            squadMember.RequestAssistance(m_opponent);
    }

    protected override void HandleTargetChanged()
    {
        base.HandleTargetChanged();

        // A dead NPC keeps its last opponent and its cleared memory.
        if (IsDead)
            return;

        // The slot held around the previous opponent is given back before its harness is replaced.
        VacateAttackSlot();

        Transform attackMarker = m_opponent != null ? m_opponent.transform.Find("attack_marker") : null;
        m_opponentAttackHarkness = m_opponent != null ? m_opponent.GetComponent<AttackHarness>() : null;
        this.AI.WorkingMemory.SetItem<GameObject>("opponent", m_opponent);
        // Without an "attack_marker" child the opponent itself marks where to strike.
        this.AI.WorkingMemory.SetItem<GameObject>("opponentAttackMarker", attackMarker != null ? attackMarker.gameObject : m_opponent);
    }

    public override void Pre()
    {
        base.Pre();

        // Copied every tick, so investigating (GoToLastKnowPosition) is what keeps the NPC alerted.
        m_combatController.IsAlerted = GoToLastKnowPosition;
        IsInCombat = m_combatController.IsInCombat;

        if (m_opponent != null)
        {
            Vector3 flankingSlotPosition = this.AI.WorkingMemory.GetItem<Vector3>("flankingSlotPosition");
            int opponentAttackSlot = this.AI.WorkingMemory.GetItem<int>("opponentAttackSlot");

            // A slot is taken once and kept; -1 means none is held.
            if (opponentAttackSlot < 0 && m_opponentAttackHarkness != null)
            {
                m_opponentAttackHarkness.OccupyAttackSlot(out opponentAttackSlot);
                this.AI.WorkingMemory.SetItem<int>("opponentAttackSlot", opponentAttackSlot);
            }

            if (opponentAttackSlot >= 0 && m_opponentAttackHarkness != null)
            {
                this.AI.WorkingMemory.SetItem<Vector3>("opponentFront", m_opponentAttackHarkness.GetAttackSlotPosition(opponentAttackSlot));
            }
            else
            {
                GameObject attackMarker = this.AI.WorkingMemory.GetItem<GameObject>("opponentAttackMarker");
                this.AI.WorkingMemory.SetItem<Vector3>("opponentFront", attackMarker.transform.position);
            }

            this.AI.WorkingMemory.SetItem<float>("distanceToOpponent", CalculateDistanceToTarget(this.AI.Body.transform.position, m_opponent.transform.position));
            this.AI.WorkingMemory.SetItem<float>("distanceToFlankingSlot", CalculateDistanceToTarget(this.AI.Body.transform.position, flankingSlotPosition));
            this.AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", m_opponent.transform.position);
            this.AI.WorkingMemory.SetItem<int>("opponentHealth", m_opponentCharacter.Health);

            // The active target is the one the opponent fights, or its only enemy; an opponent without a combat
            // controller always counts.
            if (m_opponentCombatController != null)
                this.AI.WorkingMemory.SetItem<bool>("isActiveTarget", m_opponentCombatController.CurrentTarget == m_character || m_opponentCombatController.EnemyCount == 1);
            else
                this.AI.WorkingMemory.SetItem<bool>("isActiveTarget", true);

            Vector3 toOpponent = m_opponent.transform.position - this.AI.Body.transform.position;
            this.AI.WorkingMemory.SetItem<bool>("isFacingOpponent", Vector3.Dot(toOpponent, this.AI.Body.transform.forward) >= 0.0f);
        }
        else
        {
            this.AI.WorkingMemory.SetItem<float>("distanceToOpponent", float.PositiveInfinity);
            this.AI.WorkingMemory.SetItem<int>("opponentHealth", 0);
            this.AI.WorkingMemory.SetItem<bool>("isActiveTarget", false);
            this.AI.WorkingMemory.SetItem<bool>("isFacingOpponent", false);
        }

        this.AI.WorkingMemory.SetItem<bool>("isDodging", m_animator != null ? m_animator.GetBool("IsDodging") : false);
        this.AI.WorkingMemory.SetItem<bool>("isHit", m_animator != null ? m_animator.GetBool("IsHit") : false);

        if (m_animator != null)
        {
            if (!IsInCombat && IsInCombatStance && !GoToLastKnowPosition)
                m_animator.SetTrigger("EnterExploration");
            else
                m_animator.ResetTrigger("EnterExploration");

            if (IsInCombat && !IsInCombatStance)
                m_animator.SetTrigger("EnterCombat");
            else
                m_animator.ResetTrigger("EnterCombat");
        }
    }

    /// <summary>
    /// Enemies and neutrals that hit the NPC are fought when it is in combat; otherwise it goes to search the
    /// attacker's position.
    /// </summary>
    public override void OnHit(Character attacker)
    {
        if (!IsDead && (RPGUtils.AreCharactersEnemies(attacker, m_character) || RPGUtils.AreCharactersNeutral(attacker, m_character)))
        {
            if (IsInCombat)
                OnRegisterOpponent(attacker);
            else
                OnInvestigateArea(attacker.transform.position);
        }
    }

    /// <summary>
    /// A squadmate's call for help is answered like a hit.
    /// </summary>
    public override void OnAssistanceRequested(GameObject opponent)
    {
        Character character = opponent.GetComponent<Character>();

        if (!IsDead && (RPGUtils.AreCharactersEnemies(character, m_character) || RPGUtils.AreCharactersNeutral(character, m_character)))
        {
            if (IsInCombat)
                OnRegisterOpponent(character);
            else
                OnInvestigateArea(opponent.transform.position);
        }
    }

    /// <summary>
    /// Sends the NPC to search a position.
    /// </summary>
    protected void OnInvestigateArea(Vector3 area)
    {
        m_combatController.IsAlerted = true;
        GoToLastKnowPosition = true;
        this.AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", area);
    }

    public override void OnDead()
    {
        base.OnDead();

        VacateAttackSlot();

        // No dodge, hit or stance change plays on the corpse.
        if (m_animator != null)
        {
            m_animator.ResetTrigger("Dodge");
            m_animator.ResetTrigger("Hit");
            m_animator.ResetTrigger("EnterExploration");
            m_animator.ResetTrigger("EnterCombat");
        }

        GoToLastKnowPosition = false;
        IsInCombat = false;
        this.AI.WorkingMemory.SetItem<GameObject>("opponent", null);
    }

    /// <summary>
    /// Gives back the attack slot held around the opponent, if any.
    /// </summary>
    private void VacateAttackSlot()
    {
        if (m_opponentAttackHarkness != null)
            m_opponentAttackHarkness.VacateAttackSlot(this.AI.WorkingMemory.GetItem<int>("opponentAttackSlot"));
        this.AI.WorkingMemory.SetItem<int>("opponentAttackSlot", -1);
    }
}
