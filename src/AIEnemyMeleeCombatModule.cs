/*
 * Keeps an enemy melee fighter's opponent set in the combat controller in line with what its
 * sensors report. Each validation pass collects living enemies from the working-memory detections
 * that lie within follow range of the wander anchor. It registers them and unregisters dead or
 * undetected ones. If the target is lost, it investigates that target's old position. Being hit by
 * an enemy or neutral registers and retargets the attacker in combat, or raises an investigation
 * otherwise.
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


[RAINSerializableClass, RAINElement("AIEnemyMeleeCombatModule")]
public class AIEnemyMeleeCombatModule : AIMeleeCombatModule
{   
    //--------------------------------------------------------------------------------------------
    // AIModule
    //--------------------------------------------------------------------------------------------
    private Queue<Character> m_enemiesToUnregister = new Queue<Character>();
    private List<Character> m_detectedOpponents = new List<Character>();

    public override void OnValidateOpponents()
    {
        
        // A dead character leaves the controller's opponents untouched.
        if (IsDead) return;
        
        IList<RAINAspect> detectedCharacters = this.AI.WorkingMemory.GetItem<IList<RAINAspect>>("detectedCharacters");     
        float maxFollowDistance = this.AI.WorkingMemory.GetItem<float>("maxFollowDistance");
        
        Vector3? wanderAnchor = GetWanderAnchor();
    
        // Read before any change to the controller so the lost-target check at the end sees the
        // target from the start of the pass.
        Character currentTarget = m_combatController.CurrentTarget;
            
        // The list is reused, so clearing it drops the previous pass's detections.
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
        
            // An empty detection list drops every registered enemy; otherwise an enemy is kept
            // only when it is alive and found among this pass's detections.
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
                // Deferred until enumeration of the controller ends, so the collection is not
                // altered mid-loop.
                m_enemiesToUnregister.Enqueue(currentEnemy);
            }
        }  
        
        foreach(var detectedOpponent in m_detectedOpponents) {
            OnRegisterOpponent(detectedOpponent);
        }
        
        while(m_enemiesToUnregister.Count > 0) {
            OnUnregisterOpponent(m_enemiesToUnregister.Dequeue());
        }
        
        // A target held at the start but missing now turns into an investigation of its last
        // position.
        if (currentTarget != null && m_combatController.CurrentTarget == null) {
            OnInvestigateArea(currentTarget.transform.position);
        }                
    }    
    
    public override void OnHit(Character attacker)
    {
        if (!IsDead && (RPGUtils.AreCharactersEnemies(attacker, m_character) || RPGUtils.AreCharactersNeutral(attacker, m_character))) {
            if (IsInCombat) {
                OnRegisterOpponent(attacker);
                
                // The current target moves to the attacker only when IsActiveTarget is false.
                if (!IsActiveTarget && m_combatController.CurrentTarget != attacker) {
                    m_combatController.CurrentTarget = attacker;
                }
            }
            else {
                OnInvestigateArea(attacker.transform.position);
            }
        }
    }
}
