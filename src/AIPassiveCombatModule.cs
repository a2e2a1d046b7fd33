/*
 * Keeps RAIN working memory and the CombatController in step for a character that does not attack
 * and only tracks, flees from or panics at others. AIInit caches the character and its combat
 * controller and seeds the pursuer keys. Pre refreshes the pursuer distance and the panic flag
 * each update. OnHit and OnValidateOpponents register opponents in both directions, and
 * OnValidateOpponents also drops stale ones and picks a pursuer. OnDead detaches the character
 * from every enemy and switches off its perception, collision and hitboxes.
 */
using UnityEngine;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Entities.Aspects;
using Path = RAIN.Motion.Path;
using RAIN.Serialization;
using RAIN.Memory;
using System.Collections.Generic;
using System.IO;
using RootMotion.FinalIK;

[RAINSerializableClass]
[RAINElement("AIPassiveCombatModule")]
public class AIPassiveCombatModule : CustomAIElement
{
	private CombatController	m_combatController;
	private Character			m_character;
	/// <summary>
	/// Absolute time on TimeManager's clock until which the character stays panicked; 0 means not
	/// panicked after init.
	/// </summary>
	private float				m_panickEndTime;

	/// <summary>
	/// Scratch queue that collects opponents during the validation loop; it is emptied at the end
	/// of every OnValidateOpponents call.
	/// </summary>
	private Queue<Character>	m_opponentsToUnregister 	= new Queue<Character>();
	private List<Character>		m_detectedOpponents			= new List<Character>();

	private bool IsDead
	{
		get { return m_character.Health <= 0; }
	}

	private bool IsFleeing
	{
		get { return AI.WorkingMemory.GetItem<bool>("isFleeing"); }
	}

	private bool IsPanicked
	{
		get { return AI.WorkingMemory.GetItem<bool>("isPanicked"); }
		set { AI.WorkingMemory.SetItem<bool>("isPanicked", value); }
	}

	private float PanickDuration
	{
		get { return AI.WorkingMemory.GetItem<float>("panickedDuration"); }
		set { AI.WorkingMemory.SetItem<float>("panickedDuration", value); }
	}

	public override void AIInit()
	{
		base.AIInit();

		m_combatController = AI.Body.GetComponent<CombatController>();
		m_character = AI.Body.GetComponent<Character>();

		AI.WorkingMemory.SetItem<GameObject>	("pursuer",					null);
		AI.WorkingMemory.SetItem<float>			("distanceToPursuer",		float.PositiveInfinity);

		m_panickEndTime = 0.0f;
	}

	public override void Pre()
	{
		base.Pre();
		
		// The distance stays infinite while there is no pursuer, so distance checks in the
		// behaviour never pass without one.
		GameObject pursuer = AI.WorkingMemory.GetItem<GameObject>("pursuer");
		if (pursuer != null)
			AI.WorkingMemory.SetItem<float>("distanceToPursuer", CalculateDistanceToTarget(AI.Body.transform.position, pursuer.transform.position));
		else
			AI.WorkingMemory.SetItem<float>("distanceToPursuer",	float.PositiveInfinity);

		// The panic flag is recomputed from the stored end time each update, so it clears itself.
		// For example, panicking at time 10 with a duration of 3 keeps it true until 13.
		IsPanicked	= TimeManager.time < m_panickEndTime;
	}

	public void OnHit(Character attacker)
	{
		// Neutral attackers also become opponents once they hit this character, and the attacker
		// overwrites any earlier pursuer.
		if (RPGUtils.AreCharactersEnemies(m_character, attacker) || RPGUtils.AreCharactersNeutral(m_character, attacker))
		{
			OnRegisterOpponent(attacker);
			AI.WorkingMemory.SetItem<GameObject>("pursuer", attacker.gameObject);
		}
	}

	public void OnValidateOpponents()
	{
		if (IsDead)
			return;

		IList<RAINAspect> detectedCharacters = AI.WorkingMemory.GetItem<IList<RAINAspect>>("detectedCharacters");

		m_detectedOpponents.Clear();
		if (detectedCharacters != null)
		{
			foreach (RAINAspect aspect in detectedCharacters)
			{
				if (aspect == null || aspect.Entity.Form == null)
					continue;

				Character other = aspect.Entity.Form.GetComponent<Character>();

				// Neutral characters only count as opponents while this character is fleeing or
				// panicked; dead ones never count.
				if ((RPGUtils.AreCharactersEnemies(m_character, other) || (RPGUtils.AreCharactersNeutral(m_character, other) && (IsFleeing || IsPanicked))) && other.Health > 0)
					m_detectedOpponents.Add(other);
			}
		}

		// An opponent is dropped if it is dead, if nothing at all was detected, or if it is not in
		// the freshly detected list.
		foreach (Character opponent in m_combatController)
		{
			Character opponentCharacter	= opponent.GetComponent<Character>();
			bool unregister				= false;
			if ((opponentCharacter != null && opponentCharacter.Health <= 0) || m_detectedOpponents.Count == 0)
				unregister = true;
			else
			{
				unregister = true;
				foreach (Character detectedOpponent in m_detectedOpponents)
				{
					if (detectedOpponent == opponent)
					{
						unregister = false;
						break;
					}
				}
			}

			if (unregister)
				m_opponentsToUnregister.Enqueue(opponent);
		}

		// Unregistering waits until after this loop, so the controller being enumerated above is
		// not changed while the loop runs.
		foreach (Character opponent in m_detectedOpponents)
			OnRegisterOpponent(opponent);

		while (m_opponentsToUnregister.Count > 0)
			OnUnregisterOpponent(m_opponentsToUnregister.Dequeue());

		GameObject pursuer = AI.WorkingMemory.GetItem<GameObject>("pursuer");
		// With no pursuer set, the controller's current target becomes the pursuer, but only while
		// at least one enemy is still registered.
		if (pursuer == null && m_combatController.EnemyCount > 0)
		{
			pursuer = m_combatController.CurrentTarget.gameObject;
			AI.WorkingMemory.SetItem<GameObject>("pursuer", pursuer);
		}
	}

	private void OnRegisterOpponent(Character opponent)
	{
		// The opponent's controller gets the mirrored registration only when this controller's
		// call returns true, which keeps the pair registered on both sides.
		if (m_combatController.OnRegisterEnemy(opponent))
		{
			CombatController opponentCombatController = opponent.GetComponent<CombatController>();
			if (opponentCombatController != null)
				opponentCombatController.OnRegisterEnemy(m_character);
		}
	}

	private void OnUnregisterOpponent(Character opponent)
	{
		if (m_combatController.OnUnregisterEnemy(opponent))
		{
			CombatController opponentCombatController = opponent.GetComponent<CombatController>();
			if (opponentCombatController != null)
				opponentCombatController.OnUnregisterEnemy(m_character);
		}
	}

	public void OnBeginPanicking()
	{
		IsPanicked			= true;
		// PanickDuration is read from working memory and is not seeded here, so it must be set
		// elsewhere before panicking has any length.
		m_panickEndTime		= TimeManager.time + PanickDuration;
	}

	public void ClearPursuer()
	{
		AI.WorkingMemory.SetItem<GameObject>("pursuer",				null);
	}

	public void OnDead()
	{
		// This character is removed from each enemy's controller, while its own controller list is
		// left as it is.
		foreach (Character enemy in m_combatController)
		{
			CombatController enemyCombatController = enemy.GetComponent<CombatController>();
			if (enemyCombatController != null)
				enemyCombatController.OnUnregisterEnemy(m_character);
		}

		EntityRig rig = AI.Body.GetComponentInChildren<EntityRig>();
		if (rig != null)
			rig.Entity.IsActive = false;

		CharacterController charController = AI.Body.GetComponent<CharacterController>();
		if (charController != null)
			charController.enabled = false;
			
		CharacterHitbox[] hitBoxes = AI.Body.GetComponentsInChildren<CharacterHitbox>();
		foreach (CharacterHitbox hitBox in hitBoxes)
			hitBox.gameObject.SetActive(false);

		// Layer 0 and the Untagged tag go with turning off the rig entity, the controller and the
		// hitboxes when the character dies.
		AI.Body.layer	= 0; // Default layer
		AI.Body.tag		= "Untagged";
	}

	private float CalculateDistanceToTarget(Vector3 self, Vector3 target)
	{
		// Height is ignored, giving horizontal distance. For example, self (0,0,0) and target
		// (3,5,4) give 5.
		target.y = self.y;
		return Vector3.Distance(self, target);
	}
}
