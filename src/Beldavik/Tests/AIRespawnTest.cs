/*
 * An interactable that, when the player uses it, hides itself and spawns a copy of each template,
 * then reappears once every spawned copy has reported depleted health. A "Player"-tagged collider
 * entering or leaving its trigger registers or unregisters it with the player controller and shows
 * or hides the interact prompt titled m_title. The counter of live copies links the spawn step to
 * the death step.
 */
using UnityEngine;
using Beldavik.UI;

namespace Beldavik.Tests
{
	public class AIRespawnTest : MonoBehaviour, IIntractableItem
	{
		[SerializeField]
		private string m_title;

		[SerializeField]
		private GameObject[] m_templates;

		private PlayerController m_playerController;
		private UIInterface m_uiInterface;
		/// <summary>
		/// Copies spawned and not yet dead; reaching zero re-enables this object.
		/// </summary>
		private int m_activeInstances;
		
		private void Start()
		{
			m_playerController = PlayerController.GetInstance();
			m_uiInterface = UIInterface.Instance;
			m_activeInstances = 0;
		}

		public void Interact()
		{
			gameObject.SetActive(false);
			foreach (GameObject template in m_templates)
			{
				Spawn(template);
			}
			if (m_playerController.UnregisterInteractionTarget(this))
			{
				m_uiInterface.HideInteractPrompt();
			}
		}

		public void OnTriggerEnter(Collider other)
		{
			if (other.tag == "Player")
			{
				if (m_playerController.CanInteract && m_playerController.RegisterInteractionTarget(this))
				{
					m_uiInterface.ShowInteractPrompt();
					m_uiInterface.SetInteractMessage(m_title);
				}
			}
		}

		public void OnTriggerExit(Collider other)
		{
			if (other.tag == "Player")
			{
				if (m_playerController.UnregisterInteractionTarget(this))
				{
					m_uiInterface.HideInteractPrompt();
				}
			}
		}

		private void Spawn(GameObject template)
		{
			GameObject instance = Instantiate(template);
			// The copy takes the template's own world pose, not this object's.
			instance.transform.position = template.transform.position;
			instance.transform.rotation = template.transform.rotation;
			instance.SetActive(true);
			Character character = instance.GetComponent<Character>();
			character.HealthDepleted += HandleInstanceDead;
			m_activeInstances++;
		}

		private void HandleInstanceDead(Character character)
		{
			// Unsubscribing keeps a copy from being counted down twice if its health is depleted
			// again.
			character.HealthDepleted -= HandleInstanceDead;
			m_activeInstances--;
			if (m_activeInstances == 0)
			{
				gameObject.SetActive(true);
			}
		}
	}
}
