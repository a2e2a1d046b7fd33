/*
 * Each frame turns off root motion on the first child Animator, searching again until one appears.
 */
using UnityEngine;

public class DisableRootMotionTest : MonoBehaviour
{
	private Animator m_animator;
    
    void Update()
	{
		if (m_animator == null)
		{
			m_animator = GetComponentInChildren<Animator>();
		}
		if (m_animator != null)
		{
			m_animator.applyRootMotion = false;
		}
	}
}
