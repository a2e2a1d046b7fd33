/*
 * Stores the spawn position and rotation in working memory and, each update, turns the animator's
 * movement axes into a quantized InputMagnitude. SetAnimator lets a runtime animator replace the
 * one found at init.
 */
using UnityEngine;
using RAIN.Serialization;
using RAIN.Core;
using RAIN.Memory;

[RAINElement("AISharedMovementModule")]
[RAINSerializableClass]
public class AISharedMovementModule : CustomAIElement, IRequireRuntimeAnimator
{
	private Animator m_animator;

	public override void AIInit()
	{
		base.AIInit();

		m_animator = AI.Body.GetComponentInChildren<Animator>();

		AI.WorkingMemory.SetItem<Vector3>	("startPosition",	AI.Body.transform.position);
		AI.WorkingMemory.SetItem<Vector3>	("startRotation",	AI.Body.transform.eulerAngles);
	}

	public override void Pre()
	{
		base.Pre();

		if (m_animator != null)
		{
			// Normalize movement direction
			float vertical		= m_animator.GetFloat("MoveVertical");
			float horizontal	= m_animator.GetFloat("MoveHorizontal");

			// Each axis snaps to -1, 0 or 1 with a 0.1 dead zone, so the magnitude is 0, 1 or
			// about 1.414. For example, vertical 0.5 and horizontal -0.05 give 1.
			vertical	= Mathf.Abs(vertical) > 0.1f 	? Mathf.Sign(vertical) 		: 0.0f;
			horizontal	= Mathf.Abs(horizontal) > 0.1f	? Mathf.Sign(horizontal) 	: 0.0f;

			m_animator.SetFloat("InputMagnitude", Mathf.Sqrt(horizontal * horizontal + vertical * vertical));
		}
	}

	public void SetAnimator(Animator animator)
	{
		m_animator = animator;
	}
}
