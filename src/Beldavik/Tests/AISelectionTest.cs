/*
 * An interactable that, when used, activates m_aiRoot and hides itself, and nothing here turns it
 * back on. A "Player"-tagged collider entering its trigger registers it with the player controller
 * and shows the prompt titled m_title. Leaving the trigger or interacting unregisters it, and the
 * prompt is hidden only when unregistering succeeds.
 */
using UnityEngine;
using Beldavik.UI;

namespace Beldavik.Tests
{
	public class AISelectionTest : MonoBehaviour, IIntractableItem
	{
		[SerializeField]
		private string m_title;

		[SerializeField]
		private GameObject m_aiRoot;

		private PlayerController m_playerController;
		private UIInterface m_uiInterface;

		private void Start()
		{
			m_playerController = PlayerController.GetInstance();
			m_uiInterface = UIInterface.Instance;
		}

		public void Interact()
		{
			m_aiRoot.SetActive(true);
			gameObject.SetActive(false);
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
	}
}
