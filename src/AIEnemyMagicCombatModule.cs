/*
 * Adds perception-driven opponent tracking to the magic combat behaviour of an enemy caster. Each
 * validation pass rebuilds the combat controller's opponents from the detections in working
 * memory. It keeps only living enemies within follow range of the wander anchor. If the target is
 * lost, it falls back to investigating where that target stood. Hits from enemies or neutrals
 * either register and retarget the attacker or start an investigation.
 */
using UnityEngine;
using System.Collections.Generic;


using RAIN.Action;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Entities.Aspects;
using RAIN.Memory;
using RAIN.Minds;
using RAIN.Navigation;
using RAIN.Navigation.NavMesh;
using RAIN.Navigation.NavMesh.Actions;
using RAIN.Navigation.Targets;
using RAIN.Perception;
using RAIN.Perception.Sensors;
using RAIN.Perception.Sensors.Mechanism;
using RAIN.Representation;
using RAIN.Serialization;
using RAIN.Steering;

using RootMotion.FinalIK;


[RAINSerializableClass, RAINElement("AIEnemyMagicCombatModule")]
public class AIEnemyMagicCombatModule : AIMagicCombatModule
{   
    //--------------------------------------------------------------------------------------------
    // AIModule
    //--------------------------------------------------------------------------------------------
    private Queue<Character> m_enemiesToUnregister = new Queue<Character>();
    private List<Character> m_detectedOpponents = new List<Character>();
    
    //--------------------------------------------------------------------------------------------
    // CombatModule
    //--------------------------------------------------------------------------------------------  
    protected override void HandleCombatStarted()
    {
        base.HandleCombatStarted();
        // After the base handler runs, fetches the AimIK from the body's children when none is
        // cached yet; a dead character skips the lookup.
        if (!IsDead && m_aimIK == null) {
            m_aimIK = this.AI.Body.GetComponentInChildren<AimIK>();
        }
    }
    
    /// <summary>
    /// Rebuilds the opponent set from this tick's detections. Living detected enemies in follow range
    /// are registered; registered enemies that are dead or no longer detected are dropped.
    /// </summary>
    public override void OnValidateOpponents()
    {
        
        if (IsDead) return;
        
        IList<RAINAspect> detectedCharacters = this.AI.WorkingMemory.GetItem<IList<RAINAspect>>("detectedCharacters");        
        float maxFollowDistance = this.AI.WorkingMemory.GetItem<float>("maxFollowDistance");
                
        Vector3? wanderAnchor = GetWanderAnchor();
        
        // Captured before any register or unregister call so the final check compares the target
        // across the whole pass.
        Character currentTarget = m_combatController.CurrentTarget;
            
        m_detectedOpponents.Clear();
        
        if(detectedCharacters != null) {            
            foreach (var rainAspect in detectedCharacters) {
                if(rainAspect == null || rainAspect.Entity.Form == null) continue;
                
                var detectedCharacter = rainAspect.Entity.Form.GetComponent<Character>();
                             
                if (RPGUtils.AreCharactersEnemies(m_character, detectedCharacter) && detectedCharacter.Health > 0 && IsOpponentInFollowRange(detectedCharacter, wanderAnchor, maxFollowDistance)) {
                    m_detectedOpponents.Add(detectedCharacter);
                }
            }
        }
                
        foreach (var currentEnemy in m_combatController) {
            var enemyCharacter = currentEnemy.GetComponent<Character>();
            bool unregisterEnemy = false;
        
            // With no detections every registered enemy is dropped; otherwise one survives only if
            // it is alive and detected this pass. Example: A and B are registered and only B is
            // detected, so A is queued.
            if ((enemyCharacter != null && enemyCharacter.Health <= 0) || m_detectedOpponents.Count == 0) {
                unregisterEnemy = true;
            }
            else {
                unregisterEnemy = true;
                
                foreach (var detectedOpponent in m_detectedOpponents) {
                    if (detectedOpponent == currentEnemy) {
                        unregisterEnemy = false;
                        break;
                    }
                }
            }
            
            if (unregisterEnemy) {
                // Queued rather than unregistered here so the controller's opponent collection is
                // not changed while it is being enumerated.
                m_enemiesToUnregister.Enqueue(currentEnemy);
            }
        }  
        
        // Runs for every detected opponent each pass, including ones already registered, and
        // before any removal.
        foreach (var detectedOpponent in m_detectedOpponents) {
            OnRegisterOpponent(detectedOpponent);
        }
        
        while(m_enemiesToUnregister.Count > 0) {
            OnUnregisterOpponent(m_enemiesToUnregister.Dequeue());
        }
        
        // When the controller had a target at the start of the pass but has none now, the AI is
        // sent to investigate where that target stood.
        if (currentTarget != null && m_combatController.CurrentTarget == null) {
            OnInvestigateArea(currentTarget.transform.position);
        }                
    }    
    
    public override void OnHit(Character attacker)
    {        
        if (!IsDead && (RPGUtils.AreCharactersEnemies(attacker, m_character) || RPGUtils.AreCharactersNeutral(attacker, m_character))) {
            if (IsInCombat) {
                OnRegisterOpponent(attacker);
                
                // Switches the controller's target to the attacker unless IsActiveTarget is true;
                // neutral attackers are handled the same way as enemies.
                if (!IsActiveTarget && m_combatController.CurrentTarget != attacker) {
                    m_combatController.CurrentTarget = attacker;
                }
            }
            else {
                // Out of combat the hit registers no one; it only raises the alert toward the
                // attacker's position.
                OnInvestigateArea(attacker.transform.position);
            }
        }
    }
}
