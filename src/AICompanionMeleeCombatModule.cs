/*
 * Melee combat behaviour for a companion NPC. Pre runs each tick while alive and publishes
 * opponent state into working memory: distances, attack position, health, target flag and the
 * animator's action flags. It also sets or resets the animator's stance triggers.
 * OnValidateOpponents rebuilds the list of living, hostile, in-range characters from sensed
 * aspects. It then registers each one on both sides and unregisters, after enumeration, every held
 * enemy that no longer qualifies. OnResurected brings a dead companion back with full health and
 * energy, and undoes OnDead's changes to the body.
 */
using System.Collections.Generic;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Entities.Aspects;
using RAIN.Serialization;
using UnityEngine;
using UnityEngine.AI;

[RAINSerializableClass]
[RAINElement("AICompanionMeleeCombatModule")]
public class AICompanionMeleeCombatModule : AIMeleeCombatModule
{       
    /// <summary>
    /// Rebuilt on every OnValidateOpponents call and reused between calls rather than reallocated.
    /// </summary>
    private List<Character>      m_detectedOpponents = new List<Character>();
    /// <summary>
    /// Holds the opponents picked for removal until enumeration of m_combatController has finished.
    /// </summary>
    private Queue<Character>     m_opponentsToUnregister = new Queue<Character>();

    public override void Pre()
    {
        // A dead companion stops refreshing working memory, so the values from its last live tick
        // remain.
        if (IsDead)
        {
            return;
        }

        m_combatController.IsAlerted    = GoToLastKnowPosition;
        IsInCombat                      = m_combatController.IsInCombat;

        if ( m_opponent != null )
        {
            var flankingSlotPosition                = this.AI.WorkingMemory.GetItem<Vector3>("flankingSlotPosition");
            var opponentAttackSlot                  = this.AI.WorkingMemory.GetItem<int>("opponentAttackSlot");
            

            // A negative opponentAttackSlot means no slot is held yet. One is requested from
            // m_opponentAttackHarkness and stored, and the result is checked again below.
            if (opponentAttackSlot < 0 && m_opponentAttackHarkness != null)
            {
                m_opponentAttackHarkness.OccupyAttackSlot(out opponentAttackSlot);
                this.AI.WorkingMemory.SetItem<int>("opponentAttackSlot", opponentAttackSlot);
            }   

            
            // With a slot, opponentFront is that slot's position; otherwise it falls back to the
            // position of the opponentAttackMarker object.
            if (opponentAttackSlot >= 0 && m_opponentAttackHarkness != null)
            {
                this.AI.WorkingMemory.SetItem<Vector3>( "opponentFront", m_opponentAttackHarkness.GetAttackSlotPosition( opponentAttackSlot ) );
            }
            else
            {
                var opponentFrontMarker                 = this.AI.WorkingMemory.GetItem<GameObject>("opponentAttackMarker"); 
                this.AI.WorkingMemory.SetItem<Vector3>( "opponentFront", opponentFrontMarker.transform.position );
            }
            
            // Both distances ignore height differences through CalculateDistanceToTarget.
            this.AI.WorkingMemory.SetItem<float>("distanceToOpponent", CalculateDistanceToTarget(this.AI.Body.transform.position, m_opponent.transform.position) );
            this.AI.WorkingMemory.SetItem<float>("distanceToFlankingSlot", CalculateDistanceToTarget(this.AI.Body.transform.position, flankingSlotPosition) );
            this.AI.WorkingMemory.SetItem<Vector3>( "lastKnownOpponentPosition", m_opponent.transform.position );
            this.AI.WorkingMemory.SetItem<int>( "opponentHealth", m_opponentCharacter.Health );

            this.AI.WorkingMemory.SetItem<bool>("isActiveTarget", true);
        }
        else
        {
            // With no opponent, an infinite distance makes any distance threshold fail, and zero
            // health reads as no living target.
            this.AI.WorkingMemory.SetItem<float>("distanceToOpponent", float.PositiveInfinity);
            this.AI.WorkingMemory.SetItem<int>( "opponentHealth", 0 );

            this.AI.WorkingMemory.SetItem<bool>("isActiveTarget", false);
        }
        

        // Animator flags are mirrored into memory and read as false when there is no animator.
        this.AI.WorkingMemory.SetItem<bool>("isDodging",       m_animator != null ? m_animator.GetBool("IsDodging")       : false );
        this.AI.WorkingMemory.SetItem<bool>("isHit",           m_animator != null ? m_animator.GetBool("IsHit")           : false );
        this.AI.WorkingMemory.SetItem<bool>("isAttacking",     m_animator != null ? m_animator.GetBool("IsAttacking")     : false );
        this.AI.WorkingMemory.SetItem<bool>("isBlocking",      m_animator != null ? m_animator.GetBool("IsBlocking")      : false );
        
        if (m_animator != null)
        {
            // Unity triggers stay set until consumed, so each one is reset whenever its condition
            // is false. Otherwise a trigger set earlier could still fire a stance change after the
            // situation has changed.
            if (IsInCombat == false && IsInCombatStance && GoToLastKnowPosition == false)
            {
                m_animator.SetTrigger("EnterExploration");
            }
            else
            {
                m_animator.ResetTrigger("EnterExploration");
            }

        
            if (IsInCombat == true && IsInCombatStance == false)
            {
                m_animator.SetTrigger("EnterCombat");
            }
            else
            {
                m_animator.ResetTrigger("EnterCombat");
            }
        }
     
    }

    public override void OnValidateOpponents()
    {
        if (IsDead)
        {
            return;
        }
        
        // Only living enemies, as judged by RPGUtils.AreCharactersEnemies, within follow range of
        // the wander anchor are kept; a missing detectedCharacters list leaves the list empty.
        IList<RAINAspect>   detectedCharacters  = this.AI.WorkingMemory.GetItem<IList<RAINAspect>>("detectedCharacters");
        float               maxFollowDistance   = this.AI.WorkingMemory.GetItem<float>("maxFollowDistance");
        Vector3?            wanderAnchor        = GetWanderAnchor();
        
        m_detectedOpponents.Clear();
        if (detectedCharacters != null)
        {
            foreach (RAINAspect aspect in detectedCharacters)
            {
                // Null aspects and aspects whose entity has no Form object are skipped.
                if (aspect == null || aspect.Entity.Form == null)
                {
                    continue;
                }

                Character detectedCharacter = aspect.Entity.Form.GetComponent<Character>();
                if (RPGUtils.AreCharactersEnemies(m_character, detectedCharacter) && detectedCharacter.Health > 0 && IsOpponentInFollowRange( detectedCharacter, wanderAnchor, maxFollowDistance ))
                {
                    m_detectedOpponents.Add(detectedCharacter);
                }
            }
        }

        //
        //  Get a list of opponents that need to be unregistered
        //

        foreach(Character opponent in m_combatController)
        {
            Character opponentCharacter         = opponent.GetComponent<Character>();
            bool unregisterOpponent             = false;

            // An opponent is dropped when it is dead, when nothing was detected, or when it is
            // absent from this call's detected list.
            if (( opponentCharacter != null && opponentCharacter.Health <= 0 ) || m_detectedOpponents.Count == 0 )
            {
                unregisterOpponent = true;
            }
            else
            {
                unregisterOpponent = true;

                foreach(Character detectedOpponent in m_detectedOpponents)
                {
                    if (detectedOpponent == opponent)
                    {
                        unregisterOpponent = false;
                        break;
                    }
                }
            }

            if ( unregisterOpponent )
            {
                m_opponentsToUnregister.Enqueue( opponent );
            }
        }

        //
        //  Register Opponents
        //

        foreach (Character detectedCharacter in m_detectedOpponents)
        {
            // Every detected opponent is passed on each call; whether that changes anything for an
            // already registered one is decided by OnRegisterEnemy's result.
            OnRegisterOpponent(detectedCharacter);
        }

        //
        //  Unregister opponents that are not longer valid
        //


        while( m_opponentsToUnregister.Count > 0 )
        {
            // Removals run after registration and after the enumeration above, so the controller
            // is not changed while it is being iterated.
            OnUnregisterOpponent( m_opponentsToUnregister.Dequeue() );
        }

    }


    public void OnResurected()
    {   
        // Restores full health and energy from the character's stats before reactivating the body.
        m_character.Heal( m_character.Stats.MaxHealth );
        m_character.RestoreEnergy( m_character.Stats.MaxEnergy );

        m_characterController.enabled   = true;
        // Reverses what OnDead did to the RAIN entity, layer, tag and controller.
        EntityRig rig = this.AI.Body.GetComponentInChildren<EntityRig>();
        if (rig != null)
        {
            rig.Entity.IsActive = true;
        }
        // Layer 11 and the Companion tag are set directly, not restored from values saved in
        // OnDead.
        this.AI.Body.layer              = 11;
        this.AI.Body.tag                = "Companion";

        // Clears the isDead working-memory flag; the IsDead property does not read it, since it
        // checks health.
        this.AI.WorkingMemory.SetItem<bool>( "isDead", false );
    }

}
