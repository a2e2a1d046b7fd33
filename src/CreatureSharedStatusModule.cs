/*
 * Copies the Character's health and energy stats and the animator's hit and stun flags into
 * working memory each tick, and blocks energy regeneration while the hit flag is set.
 */
using RAIN.Core;
using RAIN.Entities;
using RAIN.Serialization;
using UnityEngine;

[RAINSerializableClass]
[RAINElement("CreatureSharedStatusModule")]
public class CreatureSharedStatusModule : CustomAIElement
{
	private Animator m_animator;
	private Character m_character;

	public override void AIInit()
	{	
		base.AIInit();

		m_animator = AI.Body.GetComponentInChildren<Animator>();
		m_character = AI.Body.GetComponent<Character>();

		AI.WorkingMemory.SetItem<int>("health", m_character.Health);
		// Energy is published under the stamina keys.
		AI.WorkingMemory.SetItem<int>("stamina", m_character.Energy);
		AI.WorkingMemory.SetItem<int>("maxHealth", m_character.Stats.MaxHealth);
		AI.WorkingMemory.SetItem<int>("maxStamina", m_character.Stats.MaxEnergy);
		AI.WorkingMemory.SetItem<bool>("isDead", false);
		AI.WorkingMemory.SetItem<bool>("isStunned", false);
    }
	
	public override void Pre()
	{
		base.Pre();

		// Handle energy regeneration
		bool isHit = m_animator != null ? m_animator.GetBool("IsHit") : false;
		bool isStunned = m_animator != null ? m_animator.GetBool("IsStunned") : false;
		// Without an Animator isHit is false, so regeneration stays allowed; while IsHit is set,
		// energy does not regenerate.
		m_character.AllowEnergyRegen = !isHit;
		
		// Update Blackboard
		AI.WorkingMemory.SetItem<int>("health", m_character.Health);
		// Uses float division and then truncates: health 37 of 120 gives 30.83, which is stored as
		// 30.
		AI.WorkingMemory.SetItem<int>("healthPercentage", (int)(((float)m_character.Health / m_character.Stats.MaxHealth) * 100));
		AI.WorkingMemory.SetItem<int>("stamina", m_character.Energy);
		AI.WorkingMemory.SetItem<int>("maxHealth", m_character.Stats.MaxHealth);
		AI.WorkingMemory.SetItem<int>("maxStamina", m_character.Stats.MaxEnergy);
		AI.WorkingMemory.SetItem<bool>("isStunned", isStunned);
	}
}
