using RAIN.Serialization;
using UnityEngine;

/// <summary>
/// Drives the dragon's animator as a creature's: movement, staggering hits and stun; on death it plays the death
/// and marks the AI dead in working memory.
/// </summary>
[RAINSerializableClass]
[RAINElement("DragonAnimationModule")]
public class DragonAnimationModule : CreaturePassiveAnimationModule
{
    private Animator m_animator;

    public override void AIInit()
    {
        base.AIInit();
        m_animator = AI.Body.GetComponentInChildren<Animator>();
    }

    public void OnDead()
    {
        // A pending hit reaction must not play over the death.
        m_animator.ResetTrigger("Hit");
        m_animator.SetTrigger("Die");
        AI.WorkingMemory.SetItem<bool>("isDead", true);
    }
}
