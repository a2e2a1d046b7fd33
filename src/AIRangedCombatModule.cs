/*
 * Ranged combat behaviour built on AICombatModule that copies opponent and animation state into
 * RAIN working memory on every Pre and drives aim IK and the stance triggers from it. Hits and
 * assistance requests from enemy or neutral characters either register the source as an opponent
 * when already in combat, or send the character to investigate where the source was. OnDead clears
 * the triggers and memory flags so the behaviour tree stops acting on combat.
 */
using UnityEngine;
using RAIN.Core;
using RAIN.Entities.Aspects;
using Path = RAIN.Motion.Path;
using RAIN.Serialization;
using RAIN.Memory;
using System.IO;
using RootMotion.FinalIK;

[RAINSerializableClass]
[RAINElement("AIRangedCombatModule(Abstract)")]
public class AIRangedCombatModule : AICombatModule
{
	protected AimIK		m_aimIK;

	/// <summary>
	/// Optional curve mapping opponent distance to an aim weight multiplier; AIInit resets it to
	/// null, so it must be assigned after init to take effect.
	/// </summary>
	public AnimationCurve AimStrengthByDistance { get; set; }

	protected bool GoToLastKnowPosition
	{
		get { return AI.WorkingMemory.GetItem<bool>("goToLastKnowPosition"); }
		set { AI.WorkingMemory.SetItem<bool>("goToLastKnowPosition", value); }
	}

	public override void AIInit()
	{
		base.AIInit();

		// The working memory keys seeded below mean that no opponent is present.
		IsInCombat				= false;
		AimStrengthByDistance	= null;

		AI.WorkingMemory.SetItem<bool>		("isDodging",					false);
		AI.WorkingMemory.SetItem<bool>		("isHit",						false);
		AI.WorkingMemory.SetItem<float>		("distanceToOpponent",			float.PositiveInfinity);
		AI.WorkingMemory.SetItem<Vector3>	("lastKnownOpponentPosition",	AI.Body.transform.position);
		AI.WorkingMemory.SetItem<int>		("opponentHealth",				0);
		AI.WorkingMemory.SetItem<bool>		("isActiveTarget",				false);
	}

	protected override void HandleCombatStarted()
	{
		if (IsDead)
			return;

		if (m_aimIK == null)
			m_aimIK = AI.Body.GetComponentInChildren<AimIK>();

		SquadMember squadMember = AI.Body.GetComponent<SquadMember>();
		// Squad members are asked for help against the opponent each time combat starts, unless
		// this character is already dead.
		if (squadMember != null)
			squadMember.RequestAssistance(m_opponent);
	}

	protected override void HandleTargetChanged()
	{
		base.HandleTargetChanged();
		
		AI.WorkingMemory.SetItem<GameObject>("opponent", m_opponent);
	}

	public override void Pre()
	{
		base.Pre();
		
		// The alerted state follows the investigate flag on every update, so it lasts only while
		// GoToLastKnowPosition stays set by OnInvestigateArea.
		m_combatController.IsAlerted	= GoToLastKnowPosition;
		IsInCombat						= m_combatController.IsInCombat;
		if (m_opponent != null)
		{
			Vector3 flankingSlotPosition	= AI.WorkingMemory.GetItem<Vector3>("flankingSlotPosition");

			AI.WorkingMemory.SetItem<float>		("distanceToOpponent",			CalculateDistanceToTarget(AI.Body.transform.position, m_opponent.transform.position));
			AI.WorkingMemory.SetItem<float>		("distanceToFlankingSlot",		CalculateDistanceToTarget(AI.Body.transform.position, flankingSlotPosition));
			AI.WorkingMemory.SetItem<Vector3>	("lastKnownOpponentPosition",	m_opponent.transform.position);
			AI.WorkingMemory.SetItem<int>		("opponentHealth",				m_opponentCharacter.Health);
			
			if (m_opponentCombatController != null)
				AI.WorkingMemory.SetItem<bool>	("isActiveTarget", m_opponentCombatController.CurrentTarget == m_character || m_opponentCombatController.EnemyCount == 1);
			else
				AI.WorkingMemory.SetItem<bool>	("isActiveTarget", true);

			AI.WorkingMemory.SetItem<bool>		("isFacingOpponent", CheckIfFacingOpponent());
		}
		else
		{
			AI.WorkingMemory.SetItem<float>		("distanceToOpponent",		float.PositiveInfinity);
			AI.WorkingMemory.SetItem<int>		("opponentHealth",			0);
			AI.WorkingMemory.SetItem<bool>		("isActiveTarget",			false);
			AI.WorkingMemory.SetItem<bool>		("isFacingOpponent",		false);
		}

		AI.WorkingMemory.SetItem<bool>		("isDodging",					m_animator != null ? m_animator.GetBool("IsDodging") : false);
		AI.WorkingMemory.SetItem<bool>		("isHit",						m_animator != null ? m_animator.GetBool("IsHit") : false);

		if (m_aimIK != null && m_animator != null)
		{
			float strength = 1.0f;

			if (AimStrengthByDistance != null && m_opponent != null)
			{
				float opponentDistance	= Vector3.Distance(AI.Body.transform.position, m_opponent.transform.position);
				strength *= AimStrengthByDistance.Evaluate(opponentDistance);
			}

			// The target weight is the animator's AimIKWeight times the distance strength. The
			// weight can change by at most 8 per second, so going from 0 to 1 takes 0.125 s.
			m_aimIK.solver.IKPositionWeight = Mathf.MoveTowards(m_aimIK.solver.IKPositionWeight, m_animator.GetFloat("AimIKWeight") * strength, 8.0f * TimeManager.deltaTime);
		}

		if (m_animator != null)
		{
			// Unity triggers stay set until they are consumed, so each trigger is reset whenever
			// its condition fails. Otherwise a stale stance change would fire later.
			if (!IsInCombat && IsInCombatStance && !GoToLastKnowPosition)
			{
				m_animator.SetTrigger("EnterExploration");
			}
			else
			{
				m_animator.ResetTrigger("EnterExploration");
			}

			if (IsInCombat && !IsInCombatStance)
				m_animator.SetTrigger("EnterCombat");
			else
				m_animator.ResetTrigger("EnterCombat");
		}
	}

	private bool CheckIfFacingOpponent()
	{
		Vector3 direction = m_opponent.transform.position - AI.Body.transform.position;
		// A dot product of zero or more counts as facing, so an opponent exactly to the side
		// (forward (0,0,1), offset (1,0,0)) still counts.
		return Vector3.Dot(direction, AI.Body.transform.forward) >= 0.0f;
	}

	/// <summary>
	/// This override does not call the base OnHit.
	/// </summary>
	public override void OnHit(Character attacker)
	{
		if (IsDead)
			return;

		if (RPGUtils.AreCharactersEnemies(attacker, m_character) || RPGUtils.AreCharactersNeutral(attacker, m_character))
		{
			if (IsInCombat)
				OnRegisterOpponent(attacker);
			else
				OnInvestigateArea(attacker.transform.position);
		}
	}

	public override void OnAssistanceRequested(GameObject opponent)
	{
		Character character = opponent.GetComponent<Character>();

		if (IsDead)
			return;

		if (RPGUtils.AreCharactersEnemies(character, m_character) || RPGUtils.AreCharactersNeutral(character, m_character))
		{
			if (IsInCombat)
				OnRegisterOpponent(character);
			else
				OnInvestigateArea(opponent.transform.position);
		}
	}

	/// <summary>
	/// Marks the character as alerted and stores the area as the last known position, which later
	/// updates keep using while no opponent is set.
	/// </summary>
	protected void OnInvestigateArea(Vector3 area)
	{
		m_combatController.IsAlerted		= true;
		GoToLastKnowPosition				= true;
		AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition",	area);
	}

	public override void OnDead()
	{
		base.OnDead();

		if (m_animator != null)
		{
			// Pending triggers are cleared so that no dodge, hit or stance transition plays after
			// death.
			m_animator.ResetTrigger("Dodge");
			m_animator.ResetTrigger("Hit");
			m_animator.ResetTrigger("EnterExploration");
			m_animator.ResetTrigger("EnterCombat");
		}

		// Disable everything
		GoToLastKnowPosition	= false;
		IsInCombat				= false;
		AI.WorkingMemory.SetItem<GameObject>("opponent", null);
	}
}
