/*
 * Keeps a combat-capable creature's RAIN working memory in step with its CombatController and its
 * sensor. The event handlers (OnHit, OnAssistanceRequested, OnKnockDownBegin, OnValidateOpponents)
 * register opponents on both combat controllers and raise the combat flags. The controller's
 * TargetChanged and CombatEnded events, subscribed in AIInit, re-point the cached opponent
 * references and reset the attack-slot state. Each Pre tick then turns the cached opponent into
 * blackboard values: whether this creature is the active target, a slot reserved on the opponent's
 * harness, horizontal distances and a randomized flee decision. OnDead releases the slot,
 * unregisters this character from its opponents and disables the body. AIInit must run first,
 * because every other member relies on the components it caches.
 */
using RAIN.Core;
using RAIN.Entities;
using RAIN.Entities.Aspects;
using RAIN.Serialization;
using System.Collections.Generic;
using UnityEngine;


[RAINSerializableClass]
[RAINElement("CreatureAggressiveCombatModule")]
public class CreatureAggressiveCombatModule : CustomAIElement
{
	/// <summary>
	/// Read for Health and Stats, and used as this creature's identity when registering on
	/// opponents' controllers.
	/// </summary>
	private Character m_character;
    private CombatController m_combatController;
    /// <summary>
    /// Set by HandleTargetChanged; when null, Pre writes the no-opponent defaults instead of
    /// opponent data.
    /// </summary>
    private GameObject m_opponent;
    private Character m_opponentCharacter;
    private CombatController m_opponentCombatController;
    /// <summary>
    /// Harness of the current opponent; HandleTargetChanged releases this creature's slot on it
    /// before replacing it, so no slot stays held on a previous opponent.
    /// </summary>
    private AttackHarness m_opponentAttackHarkness;
	private SquadMember m_squadMember;
    /// <summary>
    /// Holds opponents found invalid while looping over m_combatController; they are unregistered
    /// only after that loop ends.
    /// </summary>
    private Queue<Character> m_enemiesToUnregister = new Queue<Character>();
    /// <summary>
    /// Reused by each OnValidateOpponents call and cleared at its start, so it holds only the
    /// characters that passed that call's filter.
    /// </summary>
    private List<Character> m_detectedOpponents = new List<Character>();

	private bool IsInCombat
	{
		get { return AI.WorkingMemory.GetItem<bool>("isInCombat"); }
	}

    private bool IsActiveTarget
    {
        get { return AI.WorkingMemory.GetItem<bool>("isActiveTarget"); }
    }

    /// <summary>
    /// Read straight from the Character, so it is true at zero health even before OnDead has run.
    /// </summary>
    private bool IsDead
    {
        get { return m_character.Health <= 0; }
    }
    
    private bool IsFleeing
    {
        get { return AI.WorkingMemory.GetItem<bool>("isFleeing"); }
    }

    /// <summary>
    /// Stored in working memory so behaviour-tree nodes see the same flag; Pre overwrites it every
    /// tick from PanicEndTime.
    /// </summary>
    private bool IsPanicked 
    {
        get { return AI.WorkingMemory.GetItem<bool>("isPanicked"); }
        set { AI.WorkingMemory.SetItem<bool>("isPanicked", value); }
    }

    private float PanicDuration
    {
        get { return AI.WorkingMemory.GetItem<float>("panicDuration"); }
        set { AI.WorkingMemory.SetItem<float>("panicDuration", value); }
    }

    /// <summary>
    /// Absolute TimeManager time at which panic ends; OnStopPanicking and AIInit set it to 0.
    /// </summary>
    private float PanicEndTime
    {
        get { return AI.WorkingMemory.GetItem<float>("panicEndTime"); }
        set { AI.WorkingMemory.SetItem<float>("panicEndTime", value); }
    }

	public override void AIInit()
	{	
		base.AIInit();

        m_opponent = null;
        m_opponentAttackHarkness = null;
        m_opponentCharacter = null;
        m_opponentCombatController = null;
        m_character = AI.Body.GetComponent<Character>();
        m_squadMember = AI.Body.GetComponent<SquadMember>();
        m_combatController = AI.Body.GetComponent<CombatController>();
		// Subscribed once here; the handlers keep m_opponent and the opponentAttackSlot key in
		// step with the controller's target.
		m_combatController.TargetChanged += HandleTargetChanged;
        m_combatController.CombatEnded += HandleCombatEnded;
		// Infinity and 0 are the no-opponent defaults, the same values Pre writes when m_opponent
		// is null.
		AI.WorkingMemory.SetItem<float>("distanceToOpponent", float.PositiveInfinity);
		AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", AI.Body.transform.position);
		AI.WorkingMemory.SetItem<int>("opponentHealth", 0);
        AI.WorkingMemory.SetItem<bool>("isActiveTarget", false);
        // A zero nextFleeTime lets the first flee roll happen on the first tick that has an
        // opponent.
        AI.WorkingMemory.SetItem<float>("panicEndTime", 0f);
        AI.WorkingMemory.SetItem<float>("nextFleeTime", 0f);
	}
	
	public override void Pre()
	{
		base.Pre();

        // update the flee & panic state.
        IsPanicked = TimeManager.time < PanicEndTime;

        // don't update anything if we are dead.
        if (IsDead)
        {
            return;
        }
        
        if (m_opponent != null)
        {
            // Get flanking slot position.
            Vector3 flankingSlotPosition = AI.WorkingMemory.GetItem<Vector3>("flankingSlotPosition");

            // Get the attack slot of the opponent that this AI wants to fight.
            int opponentAttackSlot = AI.WorkingMemory.GetItem<int>("opponentAttackSlot");

            // Determine if this AI can currently attack its assigned opponent.
            bool isActiveTarget = true;
            if (m_opponentCombatController != null)
            {
                // Active when the opponent targets this character or has it as its only enemy; if
                // the opponent has no CombatController, it stays true.
                isActiveTarget = m_opponentCombatController.CurrentTarget == m_character || m_opponentCombatController.EnemyCount == 1;
            }

            // Update the attack slot position.
            if (isActiveTarget)
            {
                // Since this is the active target, occupy a slot on the attack harkness.
                if (opponentAttackSlot < 0 && m_opponentAttackHarkness != null)
                {
                    // Reserves a slot only when none is held (negative value), so later ticks keep
                    // the same slot.
                    m_opponentAttackHarkness.OccupyAttackSlot(out opponentAttackSlot);
                    AI.WorkingMemory.SetItem<int>("opponentAttackSlot", opponentAttackSlot);
                }

                // Get the attack position to determine the attack pattern template offset.
                // Use the attack marker as a fail safe, just in case the opponent does not
                // have an attack harkness attached.
                if (opponentAttackSlot >= 0 && m_opponentAttackHarkness != null)
                {
                    // opponentFront is taken from the reserved slot's position whenever one
                    // exists.
                    AI.WorkingMemory.SetItem<Vector3>("opponentFront", m_opponentAttackHarkness.GetAttackSlotPosition(opponentAttackSlot));
                }
                else
                {
                    // The fallback marker comes from HandleTargetChanged: either the opponent's
                    // attack_marker child or the opponent object itself.
                    GameObject attackMarker = AI.WorkingMemory.GetItem<GameObject>("opponentAttackMarker");
                    AI.WorkingMemory.SetItem<Vector3>("opponentFront", attackMarker.transform.position);                
                }
            }
            else
            {
                // This wasn't the active target, so vacate a slot if the
                // opponent had one reserved.
                if (opponentAttackSlot >= 0 && m_opponentAttackHarkness != null)
                {
                    // Releases the slot when this creature is no longer the active target; -1
                    // marks that no slot is held.
                    m_opponentAttackHarkness.VacateAttackSlot(opponentAttackSlot);
                    AI.WorkingMemory.SetItem<int>("opponentAttackSlot", -1);
                }
            }

            // Update distance to opponent.
		    AI.WorkingMemory.SetItem<float>("distanceToOpponent", CalculateDistanceToTarget(AI.Body.transform.position, m_opponent.transform.position));

            // Update distance to flanking slot.
		    AI.WorkingMemory.SetItem<float>("distanceToFlankingSlot", CalculateDistanceToTarget(AI.Body.transform.position, flankingSlotPosition));

            // Update blackboard
			AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", m_opponent.transform.position);
			// Refreshed every tick, so opponentHealth also reflects damage dealt by others.
			AI.WorkingMemory.SetItem<int>("opponentHealth", m_opponentCharacter.Health);
			AI.WorkingMemory.SetItem<bool>("isActiveTarget", isActiveTarget);

            // Update fleeing state, don't flee if this is a squad leader.
            bool isLeader = AI.WorkingMemory.GetItem<bool>("iSquadLeader");
            // A creature counts as a squad member when squadLeader is set; such members may flee
            // only if iSquadLeader is true, while creatures without a leader may flee on their
            // own.
            bool isSquadMember = AI.WorkingMemory.GetItem<GameObject>("squadLeader") != null;
            // suspendFleeing blocks fleeing even when canFlee is true.
            bool canFlee = AI.WorkingMemory.GetItem<bool>("canFlee") && !AI.WorkingMemory.GetItem<bool>("suspendFleeing") && (!isSquadMember || isLeader);
            if (canFlee)
            {
                // Determine whether ready to flee.
                bool shouldFlee = AI.WorkingMemory.GetItem<bool>("shouldFlee");
                float nextFleeTime = AI.WorkingMemory.GetItem<float>("nextFleeTime");
                float fleeCooldown = AI.WorkingMemory.GetItem<float>("fleeCooldown");
                // Rolls only while no flee is pending and the cooldown has passed, so failed rolls
                // happen at most once per fleeCooldown.
                if (!shouldFlee && TimeManager.time >= nextFleeTime)
                {
                    // Determine whether can roll flee roll.
                    int fleeRoll = UnityEngine.Random.Range(0, 100);
                    // Random.Range(0, 100) on ints yields 0 to 99, so after clamping a chance of
                    // 100 always succeeds and 0 never does; for example, a chance of 30 succeeds
                    // on rolls 0 to 29.
                    int fleeChance = Mathf.Clamp(AI.WorkingMemory.GetItem<int>("fleeChance"), 0, 100);
			        // Integer division halves MaxHealth: with MaxHealth 101 the threshold is 50,
			        // so health 49 can roll but health 50 cannot. Panic forces a flee whatever the
			        // health or the roll.
			        if ((m_character.Health < m_character.Stats.MaxHealth / 2 && fleeRoll < fleeChance) || IsPanicked)
			        {
				        AI.WorkingMemory.SetItem<bool>("shouldFlee", true);

                        // If this creature is the squad leader, notify the squad members.
                        if(isLeader && m_squadMember != null)
                        {
                            // The leader passes the flee on to its squad through SquadMember.
                            m_squadMember.Flee();
                        }
			        }
                    else
			        {
				        // Only a failed roll starts the cooldown; for example, at time 12 with
				        // fleeCooldown 4 the next roll waits until 16.
				        AI.WorkingMemory.SetItem<float>("nextFleeTime", TimeManager.time + fleeCooldown);
			        }
                }
            }
        }
        else
        {
			// With no opponent, resets the same defaults that AIInit writes.
			AI.WorkingMemory.SetItem<float>("distanceToOpponent", float.PositiveInfinity);
			AI.WorkingMemory.SetItem<int>("opponentHealth", 0);
            AI.WorkingMemory.SetItem<bool>("isActiveTarget", false);
        }
	}

    /// <summary>
    /// Refreshes the cached opponent references only when the controller's target differs and this
    /// creature is alive.
    /// </summary>
    private void HandleTargetChanged()
    {
        Character currentTarget = m_combatController.CurrentTarget;
        if (m_opponent != currentTarget && !IsDead)
        {
            m_opponentCombatController = null;
            m_opponentCharacter = null;
            m_opponent = currentTarget != null ? currentTarget.gameObject : null;
            if (m_opponent != null)
            {
                m_opponentCharacter = m_opponent.GetComponent<Character>();
                m_opponentCombatController = m_opponent.GetComponent<CombatController>();
            }
        }

        // reset the opponent attack slot location
        if (m_opponentAttackHarkness != null)
        {
            // The slot is released on the old harness before m_opponentAttackHarkness is replaced
            // below; reversing the order would release it on the new opponent's harness.
            int opponentAttackSlot = AI.WorkingMemory.GetItem<int>("opponentAttackSlot");
            m_opponentAttackHarkness.VacateAttackSlot(opponentAttackSlot);
            AI.WorkingMemory.SetItem<int>("opponentAttackSlot", -1);
        }

        if (m_opponent != null)
        {
            // Searches only the direct children for one named attack_marker.
            Transform t = m_opponent.transform.Find("attack_marker");
            m_opponentAttackHarkness = m_opponent.GetComponent<AttackHarness>();
		    AI.WorkingMemory.SetItem<GameObject>("opponent", m_opponent);
            AI.WorkingMemory.SetItem<GameObject>("opponentAttackMarker", t != null ? t.gameObject : m_opponent);
            // Resets the slot to -1, so the next Pre reserves a fresh slot on the new harness if
            // this creature is the active target.
            AI.WorkingMemory.SetItem<int>("opponentAttackSlot", -1);
        }
        else
        {
		    AI.WorkingMemory.SetItem<GameObject>("opponent", null);
            AI.WorkingMemory.SetItem<GameObject>("opponentAttackMarker", null);
            AI.WorkingMemory.SetItem<int>("opponentAttackSlot", -1);
        }
    }

    /// <summary>
    /// If still marked in combat and not panicked, the creature is sent to the last known position
    /// instead of leaving combat; otherwise isInCombat is cleared.
    /// </summary>
    private void HandleCombatEnded()
    {
        if (!IsDead)
        {
            if (IsInCombat && !IsPanicked)
            {
		        AI.WorkingMemory.SetItem<bool>("goToLastKnowPosition", true);
            }
            else
            {
		        AI.WorkingMemory.SetItem<bool>("isInCombat", false);
            }
        }
    }

    /// <summary>
    /// Returns true if the opponent was already registered or is registered now. Only a new
    /// registration also registers this character on the opponent's controller, so both sides know
    /// each other.
    /// </summary>
    private bool OnRegisterOpponent(Character opponent)
    {
        bool wasRegistered = m_combatController.IsRegistered(opponent);
        if (!wasRegistered && m_combatController.OnRegisterEnemy(opponent))
        {
            CombatController cc = opponent.GetComponent<CombatController>();
            if (cc != null)
            {
                cc.OnRegisterEnemy(m_character);
            }
            wasRegistered = true;
        }
        return wasRegistered;
    }

    /// <summary>
    /// Unregisters on the opponent's side only when this side actually removed the opponent.
    /// </summary>
    private void OnUnregisterOpponent(Character opponent)
    {
        if (m_combatController.OnUnregisterEnemy(opponent))
        {
            CombatController cc = opponent.GetComponent<CombatController>();
            if (cc != null)
            {
                cc.OnUnregisterEnemy(m_character);
            }
        }
    }

    /// <summary>
    /// Rebuilds the registered opponents from the sensor's detectedCharacters list: it registers
    /// new valid ones, unregisters those no longer seen or dead, and enters combat on sight.
    /// </summary>
    public void OnValidateOpponents()
    {
        // don't attack if we are dead.
        if (IsDead)
        {
            return;
        }

        // Get the sensor.
        IList<RAINAspect> detectedCharacters = AI.WorkingMemory.GetItem<IList<RAINAspect>>("detectedCharacters");
        // While heading to the last known position the pruning step is skipped, so opponents that
        // drop out of sight stay registered.
        bool goToLastKnowPosition = AI.WorkingMemory.GetItem<bool>("goToLastKnowPosition");
        m_detectedOpponents.Clear();

        // Validate the detected characters and create a list of active combat opponents.
        if (detectedCharacters != null)
        {
            foreach (RAINAspect aspect in detectedCharacters)
            {
                // Skips null aspects and aspects whose entity has no Form object.
                if (aspect == null || aspect.Entity.Form == null)
                {
                    continue;
                }
                
                // Update the state of this opponent.
                Character opponent = aspect.Entity.Form.GetComponent<Character>();

                // Don't validate if they are not enemies, or are dead.
                if ((!RPGUtils.AreCharactersEnemies(m_character, opponent) && 
                    !(RPGUtils.AreCharactersNeutral(m_character, opponent) && (IsFleeing || IsPanicked))) || opponent.Health <= 0)
                {
                    // Reached for dead characters and for non-enemies; neutrals are still kept
                    // while this creature is fleeing or panicked.
                    continue;
                }

                // Add to the combat controller
                m_detectedOpponents.Add(opponent);
            }
        }

        // Validate the combat opponents and put the ones that were found not found,
        // active, etc. into a list to be removed from the combat manager.
        if (!goToLastKnowPosition)
        {
            // Checks every registered opponent against this call's detections.
            foreach(Character opponent in m_combatController)
            {
                Character c = opponent.GetComponent<Character>();

                // Determine if this opponent is not detected or active enough to not 
                // continue validation.
                bool isInvalid = false;
                // && binds tighter than ||, so an opponent is invalid if its character is dead or
                // if nothing was detected at all; in the second case every registered opponent is
                // queued.
                if (c != null && c.Health <= 0 || m_detectedOpponents.Count == 0) 
                {
                    isInvalid = true;
                }
                else
                {
                    // Use a linear search since the list size will stay small.
                    isInvalid = true;
                    // Otherwise the opponent is invalid unless found by reference among the
                    // detected opponents.
                    foreach(Character detectedOpponent in m_detectedOpponents)
                    {
                        if (detectedOpponent == opponent)
                        {
                            isInvalid = false;
                            break;
                        }
                    }
                }

                // Add them to the removal queue?
                if (isInvalid)
                {
                    // Queued instead of unregistered here, so the controller being looped over is
                    // not changed during the loop.
                    m_enemiesToUnregister.Enqueue(opponent);
                }
            }
        }

        // update the combat state
        foreach(Character opponent in m_detectedOpponents)
        {
            // Registration runs for every valid detection and happens before the unregistrations
            // below.
            bool wasRegistered = OnRegisterOpponent(opponent);

            // Enters combat only for a registered opponent that AttackOnSight accepts; a neutral
            // admitted while this creature is only fleeing gets registered but does not start
            // combat.
            if (wasRegistered && !IsInCombat && AttackOnSight(opponent))
            {
				AI.WorkingMemory.SetItem<bool>("isInCombat", true);
				// Seeing an opponent cancels the trip to the last known position.
				AI.WorkingMemory.SetItem<bool>("goToLastKnowPosition", false);
                if (m_squadMember != null)
                {
                    // Once isInCombat is set, the condition fails for the remaining opponents, so
                    // at most one assistance request is made per call.
                    m_squadMember.RequestAssistance(opponent.gameObject);
                }
            }
        }

        // Remove enemies from the entity
        while (m_enemiesToUnregister.Count > 0)
        {
            OnUnregisterOpponent(m_enemiesToUnregister.Dequeue());
        }
    }

    /// <summary>
    /// Enemies always qualify; neutrals qualify only while this creature is panicked.
    /// </summary>
    private bool AttackOnSight(Character opponent)
    {
        return RPGUtils.AreCharactersEnemies(m_character, opponent) ||
            (RPGUtils.AreCharactersNeutral(m_character, opponent) && IsPanicked);
    }

    /// <summary>
    /// For an attacker allowed to damage this character: outside combat it registers the attacker
    /// and enters combat heading to the last known position; in combat it registers the attacker
    /// and may retarget to it.
    /// </summary>
    public void OnHit(Character attacker) 
    {
        // check if character can be attacked
        if (IsDead || !RPGUtils.IsAllowedToDoDamage(attacker, m_character))
        {
            return;
        }

        // update the combat state
		if (!IsInCombat)
		{
            OnRegisterOpponent(attacker);
			AI.WorkingMemory.SetItem<bool>("isInCombat", true);
			AI.WorkingMemory.SetItem<bool>("goToLastKnowPosition", true);
			// Uses the current cached opponent's position if there is one, else this creature's
			// own position.
			AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", m_opponent != null ? m_opponent.transform.position : AI.Body.transform.position);
		}
        else
        {
            OnRegisterOpponent(attacker);

            // Shift attention to attacker if this Ai can attack back/
            if (!IsActiveTarget && m_combatController.CurrentTarget != attacker)
            {
                // Switches only when the current opponent is not engaging this creature
                // (isActiveTarget from the last Pre), so an ongoing exchange is kept.
                m_combatController.CurrentTarget = attacker;
            }
        }
    }

    /// <summary>
    /// Follows the same flow as OnHit for an opponent reported by a squad mate, but accepts enemies
    /// and neutrals instead of checking damage permission.
    /// </summary>
    public void OnAssistanceRequested(GameObject opponent)
    {
        Character opponentChar = opponent.GetComponent<Character>();

        // check if character can be attacked
        if (IsDead || !(RPGUtils.AreCharactersEnemies(m_character, opponentChar) || RPGUtils.AreCharactersNeutral(m_character, opponentChar)))
        {
            return;
        }

        // update the combat state
		if (!IsInCombat)
		{
            OnRegisterOpponent(opponentChar);
			AI.WorkingMemory.SetItem<bool>("isInCombat", true);
			AI.WorkingMemory.SetItem<bool>("goToLastKnowPosition", true);
			AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", m_opponent != null ? m_opponent.transform.position : AI.Body.transform.position);
		}
        else
        {
            OnRegisterOpponent(opponentChar);

            // Shift attention to attacker if this Ai can attack back/
            if (!IsActiveTarget && m_combatController.CurrentTarget != opponentChar)
            {
                m_combatController.CurrentTarget = opponentChar;
            }
        }
    }

    /// <summary>
    /// Sets a pending flee, which also stops Pre from rolling again while shouldFlee stays true.
    /// </summary>
    public void OnFlee()
    {
        AI.WorkingMemory.SetItem<bool>("shouldFlee", true);
    }

    public void OnStartPanicking()
    {
        IsPanicked = true;
        // For example, at time 10 with panicDuration 3, PanicEndTime becomes 13 and Pre keeps
        // isPanicked true until time reaches 13.
        PanicEndTime = TimeManager.time + PanicDuration;
    }

    public void OnStopPanicking()
    {
        IsPanicked = false;
        // A zero end time makes the next Pre compute isPanicked as false.
        PanicEndTime = 0f;
    }

    public void OnStunBegin(Character attacker)
    {
    }

    public void OnStunEnd()
    {
    }

    /// <summary>
    /// Enters combat the same way as OnHit, then sets isKnockedDown for the animation side.
    /// </summary>
    public void OnKnockDownBegin(Character attacker)
    {
        // check if character can be attacked
        if (IsDead || !RPGUtils.IsAllowedToDoDamage(attacker, m_character))
        {
            return;
        }

        // update the combat state
		if (!IsInCombat)
		{
            OnRegisterOpponent(attacker);
			AI.WorkingMemory.SetItem<bool>("isInCombat", true);
			AI.WorkingMemory.SetItem<bool>("goToLastKnowPosition", true);
			AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", m_opponent != null ? m_opponent.transform.position : AI.Body.transform.position);
		}
        else
        {
            OnRegisterOpponent(attacker);

            // Shift attention to attacker if this Ai can attack back/
            if (!IsActiveTarget && m_combatController.CurrentTarget != attacker)
            {
                m_combatController.CurrentTarget = attacker;
            }
        }

        // Notify animation controller
        AI.WorkingMemory.SetItem<bool>("isKnockedDown", true);
    }

    public void OnKnockDownEnd()
    {
    }

    /// <summary>
    /// Releases this creature's attack slot, removes it from each opponent's controller, then
    /// disables the AI entity, collider and hitboxes and resets the layer, tag and combat keys.
    /// </summary>
    public void OnDead()
    {
        // Remove this creature from combat.
        int opponentAttackSlot = AI.WorkingMemory.GetItem<int>("opponentAttackSlot");
        if (opponentAttackSlot >= 0 && m_opponentAttackHarkness != null)
        {
            m_opponentAttackHarkness.VacateAttackSlot(opponentAttackSlot);        
        }

        // Remove all opponents from combat.
        foreach(Character opponent in m_combatController)
        {
            CombatController cc = opponent.GetComponent<CombatController>();
            if (cc != null)
            {
                // Only the opponents' side is unregistered here; this creature's own controller is
                // left unchanged.
                cc.OnUnregisterEnemy(m_character);
            }
        }

        // Turn-off AI
        EntityRig rig = AI.Body.GetComponentInChildren<EntityRig>();
        if (rig != null)
        {
            rig.Entity.IsActive = false;
        }

        // Turn off collider
        CharacterController characterCollider = AI.Body.GetComponent<CharacterController>();
        if (characterCollider != null)
        {
            characterCollider.enabled = false;
        }

        // Turn off hitbox
        CharacterHitbox[] hitboxCols = AI.Body.GetComponentsInChildren<CharacterHitbox>();
        foreach(CharacterHitbox hitboxCol in hitboxCols)
        {
            hitboxCol.gameObject.SetActive(false);
        }

        // Clear layer
        AI.Body.layer = 0; // Default
        AI.Body.tag = "Untagged";

        // clear memory
        AI.WorkingMemory.SetItem<bool>("isInCombat", false);
        AI.WorkingMemory.SetItem<bool>("goToLastKnowPosition", false);
        AI.WorkingMemory.SetItem<GameObject>("opponent", null);
        AI.WorkingMemory.SetItem<GameObject>("opponentAttackMarker", null);
        // -1 matches the no-slot value used everywhere else, so no later code treats a slot as
        // held.
        AI.WorkingMemory.SetItem<int>("opponentAttackSlot", -1);
    }

    /// <summary>
    /// Measures horizontal distance: the target's height is replaced by self's, so self (0,0,0) and
    /// target (3,5,4) give 5.
    /// </summary>
    private float CalculateDistanceToTarget(Vector3 self, Vector3 target)
    {
        target.y = self.y;
        return Vector3.Distance(self, target);
    }
}
