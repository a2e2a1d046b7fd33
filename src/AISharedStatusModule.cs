/*
 * Mirrors the character's health, stamina, their maxima and the animator's stun and knockdown
 * flags into RAIN working memory at init and on each update. It also blocks energy regeneration
 * during block or hit reactions. Without an animator, every animation flag reads false.
 */
using UnityEngine;
using RAIN.Serialization;
using RAIN.Core;
using RAIN.Memory;

[RAINSerializableClass]
[RAINElement("AISharedStatusModule")]
public class AISharedStatusModule : CustomAIElement, IRequireRuntimeAnimator
{
	private Animator	m_animator;
	private Character	m_character;

	public override void AIInit()
	{
		base.AIInit();

		m_animator		= AI.Body.GetComponentInChildren<Animator>();
		m_character		= AI.Body.GetComponent<Character>();

		AI.WorkingMemory.SetItem<int>		("health",			m_character.Health);
		AI.WorkingMemory.SetItem<int>		("stamina",			m_character.Energy);
		AI.WorkingMemory.SetItem<int>		("maxHealth",		m_character.Stats.MaxHealth);
		AI.WorkingMemory.SetItem<int>		("maxStamina",		m_character.Stats.MaxEnergy);
		// isDead is only seeded here and is never updated by this module's Pre.
		AI.WorkingMemory.SetItem<bool>		("isDead",			false);
		AI.WorkingMemory.SetItem<bool>		("isStunned",		false);
		AI.WorkingMemory.SetItem<bool>		("isKnockedDown",	false);
	}

	public override void Pre()
	{
		base.Pre();

		bool	isBlocking		= m_animator != null ? m_animator.GetBool("IsBlocking")		: false;
		bool	isHit			= m_animator != null ? m_animator.GetBool("IsHit")			: false;
		bool	isStunned		= m_animator != null ? m_animator.GetBool("IsStunned")		: false;
		bool	isKnockedDown	= m_animator != null ? m_animator.GetBool("IsKnockedDown") 	: false;

		// Energy regenerates only while the character is neither blocking nor reacting to a hit,
		// and with no animator regeneration stays allowed.
		m_character.AllowEnergyRegen = !isBlocking && !isHit;

		AI.WorkingMemory.SetItem<int>	("health",			m_character.Health);
		AI.WorkingMemory.SetItem<int>	("stamina",			m_character.Energy);
		AI.WorkingMemory.SetItem<int>	("maxHealth",		m_character.Stats.MaxHealth);
		AI.WorkingMemory.SetItem<int>	("maxStamina",		m_character.Stats.MaxEnergy);
		AI.WorkingMemory.SetItem<bool>	("isStunned",		isStunned);
		AI.WorkingMemory.SetItem<bool>	("isKnockedDown",	isKnockedDown);
	}

	public void SetAnimator(Animator animator)
	{
		m_animator = animator;
	}
}
