/*
 * Gives an enemy ranged fighter the same perception-driven opponent tracking as the other enemy
 * combat modules, plus the aim IK lookup on combat start. Each validation pass filters the
 * working-memory detections down to living enemies within follow range of the wander anchor. It
 * reconciles the combat controller's opponents against them and investigates the last target's
 * position if that target is lost. Hits register and retarget enemy or neutral attackers in combat
 * and trigger an investigation otherwise.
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


[RAINSerializableClass, RAINElement("AIEnemyRangedCombatModule")]
public class AIEnemyRangedCombatModule : AIRangedCombatModule
{
    private Queue<Character> m_enemiesToUnregister = new Queue<Character>();
    private List<Character> m_detectedOpponents = new List<Character>();

    protected override void HandleCombatStarted()
    {
        base.HandleCombatStarted();
        // Caches the AimIK found under the body after the base handler runs, unless one is already
        // cached or the character is dead.
        if (!IsDead && m_aimIK == null) {
            m_aimIK = this.AI.Body.GetComponentInChildren<AimIK>();
        }
    }
    
    /// <summary>
    /// Each call registers every living in-range detected enemy and unregisters registered ones that
    /// are dead or no longer detected.
    /// </summary>
    public override void OnValidateOpponents()
    {        
        if (IsDead) return;
        
        IList<RAINAspect> detectedCharacters = this.AI.WorkingMemory.GetItem<IList<RAINAspect>>("detectedCharacters");        
        // Read from working memory on every pass, so the follow range can change between passes.
        float maxFollowDistance = this.AI.WorkingMemory.GetItem<float>("maxFollowDistance");
        
        Vector3? wanderAnchor = GetWanderAnchor();
        
        Character currentTarget = m_combatController.CurrentTarget;
            
        m_detectedOpponents.Clear();
        
        if(detectedCharacters != null) {            
            foreach (var rainAspect in detectedCharacters) { 
                // Null aspects and entities without a Form are skipped, since no Character can be
                // read from them.
                if(rainAspect == null || rainAspect.Entity.Form == null) continue;
                
                var detectedCharacter = rainAspect.Entity.Form.GetComponent<Character>();
                
                // A candidate must be hostile, have positive health and pass the follow range
                // check; neutral characters are not added here even though OnHit reacts to them.
                if (RPGUtils.AreCharactersEnemies(m_character, detectedCharacter) && detectedCharacter.Health > 0 && IsOpponentInFollowRange(detectedCharacter, wanderAnchor, maxFollowDistance)) {
                    m_detectedOpponents.Add(detectedCharacter);
                }
            }
        }
                
        foreach (var currentEnemy in m_combatController) {
            var enemyCharacter = currentEnemy.GetComponent<Character>();
            bool unregisterEnemy = false;
        
            if ((enemyCharacter != null && enemyCharacter.Health <= 0) || m_detectedOpponents.Count == 0) {
                unregisterEnemy = true;
            }
            else {
                // Assumes removal until a matching detected opponent is found.
                unregisterEnemy = true;
                
                foreach(var detectedOpponent in m_detectedOpponents) {
                    if (detectedOpponent == currentEnemy) {
                        unregisterEnemy = false;
                        break;
                    }
                }
            }
            
            if (unregisterEnemy) {
                m_enemiesToUnregister.Enqueue(currentEnemy);
            }
        }  

        foreach (var detectedOpponent in m_detectedOpponents) {
            OnRegisterOpponent(detectedOpponent);
        }
        
        while(m_enemiesToUnregister.Count > 0) {
            // Removals run after registrations and drain the queue, leaving it empty for the next
            // pass.
            OnUnregisterOpponent(m_enemiesToUnregister.Dequeue());
        }
        
        if (currentTarget != null && m_combatController.CurrentTarget == null) {
            // Triggers an investigation of where the previous target stood when the controller no
            // longer has a current target.
            OnInvestigateArea(currentTarget.transform.position);
        }                
    }    
    
    public override void OnHit(Character attacker)
    {
        if (!IsDead && (RPGUtils.AreCharactersEnemies(attacker, m_character) || RPGUtils.AreCharactersNeutral(attacker, m_character))) {
            if (IsInCombat) {
                OnRegisterOpponent(attacker);
                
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
