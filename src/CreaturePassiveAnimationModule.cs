/*
 * Links the creature's Animator and RAIN working memory: Pre copies the animator's IsHit flag into
 * memory, Post derives ShouldMove from MoveInput, and the hit and stun handlers set animator
 * parameters directly.
 */
using RAIN.Core;
using RAIN.Entities;
using RAIN.Serialization;
using UnityEngine;


[RAINSerializableClass]
[RAINElement("CreaturePassiveAnimationModule")]
public class CreaturePassiveAnimationModule : CustomAIElement
{
    private Animator m_animator;
	
	public override void AIInit()
	{	
		base.AIInit();
        m_animator = AI.Body.GetComponentInChildren<Animator>();
	}
	
	public override void Pre()
	{
		base.Pre ();

        AI.WorkingMemory.SetItem<bool>("isHit", m_animator.GetBool("IsHit"));
	}

    public override void Post()
    {
        base.Post();

        // Update the animator.
        float moveInput = m_animator.GetFloat("MoveInput");
        // Compares the magnitude with 0.2: MoveInput -0.3 sets ShouldMove true, while 0.1 sets it
        // false.
        m_animator.SetBool("ShouldMove", Mathf.Abs(moveInput) > 0.2f);
    }

    public void OnHit(AttackHitInfo hitInfo)
    {
        // Only hits that can stagger fire the Hit trigger.
        if (hitInfo.canStagger)
        {
            m_animator.SetTrigger("Hit");
        }
    }

    public void OnStunBegin()
    {
        m_animator.SetBool("IsStunned", true);
    }

    public void OnStunEnd()
    {
        m_animator.SetBool("IsStunned", false);
    }

    public void OnKnockDownBegin()
    {
    }

    public void OnKnockDownEnd()
    {
    }
}
