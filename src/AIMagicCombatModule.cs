/*
 * Drives the shared combat behaviour of a spellcasting AI by linking the combat controller, the
 * animator, aim IK and the behaviour tree's working memory. AIInit seeds the memory keys. Each Pre
 * call refreshes those keys from the current opponent, scales the aim IK weight and fires the
 * stance triggers. Hits and assistance requests either register an opponent or start an
 * investigation, and OnDead clears triggers and combat state.
 */
using UnityEngine;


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


[RAINSerializableClass, RAINElement("AIMagicCombatModule(Abstract)")]
public class AIMagicCombatModule : AICombatModule
{
    //--------------------------------------------------------------------------------------------
    // Fields
    //--------------------------------------------------------------------------------------------
    protected AimIK   m_aimIK = null;
    
    //--------------------------------------------------------------------------------------------
    // Properties
    //--------------------------------------------------------------------------------------------     
    public AnimationCurve AimStrengthByDistance
    {
        get;
        set;
    }    

    //--------------------------------------------------------------------------------------------
    // Aspects
    //--------------------------------------------------------------------------------------------          
    protected bool GoToLastKnowPosition
    {
        // Kept in working memory rather than in a field so the behaviour tree and this module
        // share one flag; Pre copies it into the controller's IsAlerted every tick.
        get
        {
            return this.AI.WorkingMemory.GetItem<bool>("goToLastKnowPosition");
        }

        set
        {
            this.AI.WorkingMemory.SetItem<bool>("goToLastKnowPosition", value);
        }
    }

    
    //--------------------------------------------------------------------------------------------
    // AIModule
    //--------------------------------------------------------------------------------------------
    public override void AIInit()
    {
        base.AIInit();
               
        IsInCombat          = false;        
        // With no curve assigned, Pre applies the animator's aim weight unscaled.
        AimStrengthByDistance = null;
        
        // Seeds the keys the behaviour tree reads before the first Pre; an infinite distance
        // places no opponent within any finite range, and the last known position starts at the
        // AI's own position.
        this.AI.WorkingMemory.SetItem<bool>("isDodging", false);
        this.AI.WorkingMemory.SetItem<bool>("isHit", false);        
        this.AI.WorkingMemory.SetItem<float>("distanceToOpponent", float.PositiveInfinity);
        this.AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", this.AI.Body.transform.position);  
        this.AI.WorkingMemory.SetItem<int>("opponentHealth", 0);
        this.AI.WorkingMemory.SetItem<bool>("isActiveTarget", false);        
    }
        
    //--------------------------------------------------------------------------------------------
    // CombatModule
    //--------------------------------------------------------------------------------------------  
    protected override void HandleCombatStarted()
    {    
        if (!IsDead) {
            if (m_aimIK == null) {
                m_aimIK = this.AI.Body.GetComponentInChildren<AimIK>();
            }
            
            // Asks the squad for help against the current opponent when the body carries a
            // SquadMember; a dead character neither caches aim IK nor calls for help.
            var squadMember = this.AI.Body.GetComponent<SquadMember>();
            
            if(squadMember != null) {
                squadMember.RequestAssistance(m_opponent);
            }
        }
    }
        
    protected override void HandleTargetChanged()
    {
        base.HandleTargetChanged();        
        this.AI.WorkingMemory.SetItem<GameObject>("opponent", m_opponent);
    }
    
    public override void Pre()
    {
        base.Pre();        
        
        // Copied every tick, so the alert stays on as long as goToLastKnowPosition stays true in
        // memory.
        m_combatController.IsAlerted = GoToLastKnowPosition;
        IsInCombat = m_combatController.IsInCombat;
        
        if (m_opponent != null) {
            
            Vector3 flankingSlotPosition = this.AI.WorkingMemory.GetItem<Vector3>("flankingSlotPosition");
            
            this.AI.WorkingMemory.SetItem<float>("distanceToOpponent", CalculateDistanceToTarget(this.AI.Body.transform.position, m_opponent.transform.position));
            this.AI.WorkingMemory.SetItem<float>("distanceToFlankingSlot", CalculateDistanceToTarget(this.AI.Body.transform.position, flankingSlotPosition));
            this.AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", m_opponent.transform.position);  
            this.AI.WorkingMemory.SetItem<int>("opponentHealth", m_opponentCharacter.Health);
            
            if (m_opponentCombatController != null) {                
                // True when the opponent targets this character or fights only one enemy; an
                // opponent without a combat controller is always treated as targeting this AI.
                this.AI.WorkingMemory.SetItem<bool>("isActiveTarget", m_opponentCombatController.CurrentTarget == m_character || m_opponentCombatController.EnemyCount == 1);
            }
            else {
                this.AI.WorkingMemory.SetItem<bool>("isActiveTarget", true);
            }
            
            this.AI.WorkingMemory.SetItem<bool>("isFacingOpponent", CheckIfFacingOpponent());
        }
        else {
            // Without an opponent, the distance, health and active-target keys return to their
            // AIInit defaults and facing reads false.
            this.AI.WorkingMemory.SetItem<float>("distanceToOpponent", float.PositiveInfinity);
            this.AI.WorkingMemory.SetItem<int>("opponentHealth", 0);
            this.AI.WorkingMemory.SetItem<bool>("isActiveTarget", false);
            this.AI.WorkingMemory.SetItem<bool>("isFacingOpponent", false);
        }
                
        // Dodge and hit flags are read from the animator each tick and read false when there is no
        // animator.
        this.AI.WorkingMemory.SetItem<bool>("isDodging", m_animator != null ? m_animator.GetBool("IsDodging") : false);
        this.AI.WorkingMemory.SetItem<bool>("isHit", m_animator != null ? m_animator.GetBool("IsHit") : false);

        if (m_aimIK != null && m_animator != null) {
            // The weight is the animator's AimIKWeight scaled by the curve at the current
            // distance, e.g. 0.8 times a curve value of 0.5 gives 0.4; without a curve or opponent
            // the factor stays 1.
            float strength = 1f;
            
            if (AimStrengthByDistance != null && m_opponent != null) {
                float distanceToOpponent = CalculateDistanceToTarget(this.AI.Body.transform.position, m_opponent.transform.position);
                strength *= AimStrengthByDistance.Evaluate(distanceToOpponent);
            }
            
            m_aimIK.solver.IKPositionWeight = m_animator.GetFloat("AimIKWeight") * strength;
        }
                
        if (m_animator != null) {
            // EnterExploration fires only when the controller reports no combat, the stance is
            // still combat and no investigation is pending; otherwise it is reset so a stale
            // trigger cannot fire later.
            if (!IsInCombat && IsInCombatStance && !GoToLastKnowPosition)
            {            
                m_animator.SetTrigger("EnterExploration");
            }
            else
            {
                m_animator.ResetTrigger("EnterExploration");
            }
            
            // EnterCombat fires while combat is on but the stance is not yet combat, and is reset
            // on every other tick.
            if (IsInCombat && !IsInCombatStance)
            {            
                m_animator.SetTrigger("EnterCombat");
            }
            else
            {
                m_animator.ResetTrigger("EnterCombat");
            }
        }
    }
    
    private bool CheckIfFacingOpponent()
    {
        // A non-negative dot product puts the opponent within 90 degrees of the body's forward, so
        // an opponent exactly to the side counts as facing; Pre calls this only when m_opponent is
        // set.
        Vector3 targetDirection = m_opponent.transform.position - this.AI.Body.transform.position;
        return Vector3.Dot(targetDirection, this.AI.Body.transform.forward) >= 0;
    }
    
    public override void OnHit(Character attacker)
    {
        // Unlike the enemy subclasses, this version never changes the current target; it only
        // registers the attacker or investigates.
        if (!IsDead && (RPGUtils.AreCharactersEnemies(attacker, m_character) || RPGUtils.AreCharactersNeutral(attacker, m_character))) {
            if (IsInCombat) {
                OnRegisterOpponent(attacker);
            }
            else {
                OnInvestigateArea(attacker.transform.position);
            }
        }
    }     
        
    public override void OnAssistanceRequested(GameObject opponent)
    {
        var character = opponent.GetComponent<Character>();
        
        if (!IsDead && (RPGUtils.AreCharactersEnemies(character, m_character) || RPGUtils.AreCharactersNeutral(character, m_character))) {
            if (IsInCombat) {
                OnRegisterOpponent(character);
            }
            else {
                OnInvestigateArea(opponent.transform.position);
            }
        }
    }
        
    protected void OnInvestigateArea(Vector3 area)
    {
        // Raises the alert directly and through the memory flag, which Pre keeps copying into
        // IsAlerted; the investigated point replaces the last known opponent position.
        m_combatController.IsAlerted = true;
        GoToLastKnowPosition = true;
        this.AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", area);
    }
    
    public override void OnDead()
    {   
        base.OnDead();
        
        // Resets every trigger this module uses so none fires after death, then clears the alert
        // flag, combat state and remembered opponent.
        if (m_animator != null) {
            m_animator.ResetTrigger("Dodge");
            m_animator.ResetTrigger("Hit");
            m_animator.ResetTrigger("EnterExploration");
            m_animator.ResetTrigger("EnterCombat");
        }
        
        GoToLastKnowPosition = false;
        IsInCombat = false;
        this.AI.WorkingMemory.SetItem<GameObject>("opponent", null);
    }   
}
