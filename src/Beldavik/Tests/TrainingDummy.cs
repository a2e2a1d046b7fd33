/*
 * A practice target that registers itself with the player's combat controller while the player is
 * in sight, and plays stun, slow-down and knock-down reactions on its animator. When its health is
 * depleted it moves to the Default layer and becomes Untagged. After m_resurectDelay seconds it
 * returns to the Enemy layer and tag, its start pose and full health, and registers again if the
 * player is still in sight. m_isPlayerInSight carries the sight state across death and
 * resurrection.
 */
using UnityEngine;
using System.Collections;

namespace Beldavik.Tests
{
	public class TrainingDummy : MonoBehaviour, IStatusEffectHandler
	{
		[SerializeField]
		private Animator m_animator;

		[SerializeField]
		private Character m_character;

		[SerializeField]
		private Renderer m_renderer;

		[SerializeField]
		private Material m_normalMaterial;

		[SerializeField]
		private Material m_combatMaterial;

		[SerializeField]
		private float m_resurectDelay;

		private Character m_playerCharacter;
		private CombatController m_playerCombatController;
		private Vector3 m_startPosition;
		private Quaternion m_startRotation;
		/// <summary>
		/// Kept up to date even while dead, so resurrection registers again only if the player is
		/// still within sight.
		/// </summary>
		private bool m_isPlayerInSight;

		private void Awake()
		{
			PlayerController player = PlayerController.GetInstance();
			m_startPosition = transform.position;
			m_startRotation = transform.rotation;
			m_isPlayerInSight = false;
			m_playerCombatController = player.GetComponent<CombatController>();
			m_playerCharacter = player.GetComponent<Character>();
			m_character.HealthDepleted += (Character obj) => 
			{
				OnDead();
			};
		}

		public void OnPlayerInSight()
		{
			m_isPlayerInSight = true;
			m_playerCombatController.OnRegisterEnemy(m_character);
		}

		public void OnPlayerOutOfSight()
		{
			m_isPlayerInSight = false;
			m_playerCombatController.OnUnregisterEnemy(m_character);
		}

		private void OnIsPlayerTarget()
		{
			m_renderer.sharedMaterial = m_combatMaterial;
		}

		private void OnIsNotPlayerTarget()
		{
			m_renderer.sharedMaterial = m_normalMaterial;
		}

		private void OnDead()
		{
			gameObject.layer = LayerMask.NameToLayer("Default");
			gameObject.tag = "Untagged";
			m_animator.SetTrigger("Die");
			m_renderer.sharedMaterial = m_normalMaterial;
			m_playerCombatController.OnUnregisterEnemy(m_character);
			StartCoroutine(Resurect());
		}

		private IEnumerator Resurect()
		{
			yield return new WaitForSeconds(m_resurectDelay);
			gameObject.layer = LayerMask.NameToLayer("Enemy");
			gameObject.tag = "Enemy";
			// KnockDown is cleared here because OnKnockDownEnd leaves it set while health is zero.
			m_animator.SetBool("KnockDown", false);
			m_animator.SetTrigger("Resurect");
			transform.position = m_startPosition;
			transform.rotation = m_startRotation;
			if (m_isPlayerInSight)
			{
				m_playerCombatController.OnRegisterEnemy(m_character);
			}
			Character character = GetComponent<Character>();
			character.Heal(character.Stats.MaxHealth);
		}

		public bool OnStunBegin(Character attacker)
		{
			m_animator.SetBool("IsStunned", true);
			return true;
		}
		public void OnStunEnd()
		{
			m_animator.SetBool("IsStunned", false);
		}

		public bool OnSlowDownBegin(Character attacker, int percentage)
		{
			// Example: percentage 30 gives speed 0.7; 150 clamps to 0 and freezes the animator;
			// -20 clamps to full speed 1.0.
			m_animator.speed = Mathf.Clamp(100f - percentage, 0f, 100f) / 100f;
			return true;
		}
		public void OnSlowDownEnd()
		{
			m_animator.speed = 1;
		}

		public bool OnKnockDownBegin(Character attacker, Vector3 awayFrom)
		{
			m_animator.SetBool("KnockDown", true);
			return true;
		}

		public void OnKnockDownEnd()
		{
			if (m_character.Health > 0)
			{
				m_animator.SetBool("KnockDown", false);
			}
		}

		[ContextMenu("Damage Player")]
		private void DamagePlayer()
		{
			if (Application.isPlaying && m_playerCharacter != null)
			{
				// Deals a quarter of the player's max health, e.g. 100 gives 25.
				m_playerCharacter.TakeDamage(m_character, m_playerCharacter.Stats.MaxHealth / 4);
			}
		}

		[ContextMenu("Commit Suicide")]
		private void CommitSuicide()
		{
			if (Application.isPlaying)
			{
				// Deals full max health with no attacker, to try death and resurrection from the
				// editor context menu.
				m_character.TakeDamage(null, m_character.Stats.MaxHealth);
			}
		}
	}
}
