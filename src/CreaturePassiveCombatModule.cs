using RAIN.Core;
using RAIN.Entities;
using RAIN.Entities.Aspects;
using RAIN.Serialization;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Combat brain for timid creatures: tracks opponents like the aggressive module but only stores a
/// "predator" to run from, never attacks.
/// </summary>
[RAINSerializableClass]
[RAINElement("CreaturePassiveCombatModule")]
public class CreaturePassiveCombatModule : CustomAIElement
{
	private CombatController m_combatController;
    private Character m_character;

    private Queue<Character> m_opponentsToUnregister = new Queue<Character>();
	private List<Character> m_detectedOpponents = new List<Character>();

    private bool IsDead
    {
        get { return m_character.Health <= 0; }
    }

    private bool IsFleeing
    {
        get { return AI.WorkingMemory.GetItem<bool>("isFleeing"); }
    }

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

    private float PanicEndTime
    {
        get { return AI.WorkingMemory.GetItem<float>("panicEndTime"); }
        set { AI.WorkingMemory.SetItem<float>("panicEndTime", value); }
    }

	public override void AIInit()
	{	
		base.AIInit();
        m_combatController = AI.Body.GetComponent<CombatController>();
        m_character = AI.Body.GetComponent<Character>();
        AI.WorkingMemory.SetItem<GameObject>("predator", null);
        AI.WorkingMemory.SetItem<float>("distanceToPredator", float.PositiveInfinity);
        PanicEndTime = 0f;
	}
	
	public override void Pre()
	{
		base.Pre();

        // Update predator data in AI memory.
        GameObject predator = AI.WorkingMemory.GetItem<GameObject>("predator");
        if (predator != null)
        {
            // Distance is flat, ignoring height; with no predator it stays infinite so range
            // checks never pass.
            AI.WorkingMemory.SetItem<float>("distanceToPredator", CalculateDistanceToTarget(AI.Body.transform.position, predator.transform.position));
        }
        else
        {
            AI.WorkingMemory.SetItem<float>("distanceToPredator", float.PositiveInfinity);
        }

        // Update the panic state.
        IsPanicked = TimeManager.time < PanicEndTime;
	}

	/// <summary>
	/// A hit always makes the attacker the predator, replacing any earlier one.
	/// </summary>
	public void OnHit(Character attacker) 
	{
        // check if character can be attacked
        if (RPGUtils.IsAllowedToDoDamage(attacker, m_character))
        {
            OnRegisterOpponent(attacker);
            AI.WorkingMemory.SetItem<GameObject>("predator", attacker.gameObject);
        }
	}

	public void OnValidateOpponents()
	{
        // don't attack if we are dead.
        if (IsDead)
        {
            return;
        }

        // Get the sensor.
        IList<RAINAspect> detectedCharacters = AI.WorkingMemory.GetItem<IList<RAINAspect>>("detectedCharacters");
		m_detectedOpponents.Clear();

        // Validate the detected characters and create a list of active combat opponents.
        if (detectedCharacters != null)
        {
            foreach (RAINAspect aspect in detectedCharacters)
            {
                if (aspect == null || aspect.Entity.Form == null)
                {
                    continue;
                }
                
                // Update the state of this opponent.
                Character opponent = aspect.Entity.Form.GetComponent<Character>();
                // Living enemies always count; living neutrals count only while fleeing or panicked,
                // by && binding tighter than ||.
                if (!(RPGUtils.AreCharactersEnemies(m_character, opponent) || RPGUtils.AreCharactersNeutral(m_character, opponent) && (IsFleeing || IsPanicked)) || opponent.Health <= 0)
                {
                    continue;
                }

                // Add to the combat controller
                m_detectedOpponents.Add(opponent);
            }
        }

        // Validate the combat opponents and put the ones that were found not found,
        // active, etc. into a list to be removed from the combat manager.
        foreach(Character opponent in m_combatController)
        {
            Character c = opponent.GetComponent<Character>();

            // Determine if this opponent is not detected or active enough to not 
            // continue validation.
            bool isInvalid = false;
            if (c != null && c.Health <= 0 || m_detectedOpponents.Count == 0) 
            {
                isInvalid = true;
            }
            else
            {
                // Use a linear search since the list size will stay small.
                isInvalid = true;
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
                m_opponentsToUnregister.Enqueue(opponent);
            }
        }

        // Now handle any newly detected opponents.
        foreach(Character opponent in m_detectedOpponents)
        {
            OnRegisterOpponent(opponent);
        }

        // Remove enemies from the entity
        while (m_opponentsToUnregister.Count > 0)
        {
            OnUnregisterOpponent(m_opponentsToUnregister.Dequeue());
        }

        // Validate predator
        GameObject predator = AI.WorkingMemory.GetItem<GameObject>("predator");
        // Only fills an empty predator slot; an existing predator is never replaced here, even if
        // that opponent was just unregistered.
        if (predator == null && m_combatController.EnemyCount > 0)
        {
            predator = m_combatController.CurrentTarget.gameObject;
            AI.WorkingMemory.SetItem<GameObject>("predator", predator);
        }
    }

    private void OnRegisterOpponent(Character opponent)
    {
        if (m_combatController.OnRegisterEnemy(opponent))
        {
            CombatController cc = opponent.GetComponent<CombatController>();
            if (cc != null)
            {
                cc.OnRegisterEnemy(m_character);
            }
        }
    }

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

    public void OnStartPanicking()
    {
        IsPanicked = true;
        PanicEndTime = TimeManager.time + PanicDuration;
    }

    public void OnStopPanicking()
    {
        IsPanicked = false;
        PanicEndTime = 0f;
    }

    public void OnStunBegin(Character attacker)
    {
    }

    public void OnStunEnd()
    {
    }

    public void OnKnockDownBegin(Character attacker)
    {
        // check if character can be attacked
        if (RPGUtils.IsAllowedToDoDamage(attacker, m_character))
        {
            OnRegisterOpponent(attacker);
            AI.WorkingMemory.SetItem<GameObject>("predator", attacker.gameObject);

            // Notify animation controller
            AI.WorkingMemory.SetItem<bool>("isKnockedDown", true);
        }
    }

    public void OnKnockDownEnd()
    {
    }

    /// <summary>
    /// Unlike the aggressive module there is no attack slot to free or memory to reset.
    /// </summary>
    public void OnDead()
    {
        // Remove all opponents from combat.
        foreach(Character opponent in m_combatController)
        {
            CombatController cc = opponent.GetComponent<CombatController>();
            if (cc != null)
            {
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
    }
    
    private float CalculateDistanceToTarget(Vector3 self, Vector3 target)
    {
        target.y = self.y;
        return Vector3.Distance(self, target);
    }
}
