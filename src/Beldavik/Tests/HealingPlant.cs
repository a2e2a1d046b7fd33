/*
 * A one-shot interactable. The first Interact invokes m_onHarvest, marks the plant harvested,
 * disables its collider, and drops the player's interaction target and prompt; later calls do
 * nothing. Before that, a "Player"-tagged collider entering the trigger registers the plant and
 * shows a "Harvest" prompt, and leaving unregisters it.
 */
using UnityEngine;
using UnityEngine.Events;
using Beldavik.UI;

namespace Beldavik.Tests
{
    [RequireComponent(typeof(Collider))]
    public class HealingPlant : MonoBehaviour, IIntractableItem
    {
        [SerializeField]
        private UnityEvent m_onHarvest;

        private PlayerController m_playerController;
        private UIInterface m_uiInterface;
        private bool m_harvested;

        private void Start()
        {
            m_playerController = PlayerController.GetInstance();
            m_uiInterface = UIInterface.Instance;
            m_harvested = false;
        }

        public void Interact()
        {
            if (!m_harvested)
            {
                m_onHarvest.Invoke();
                m_harvested = true;
                // Disabling the collider stops further trigger events, so the harvested plant
                // can't be registered again.
                GetComponent<Collider>().enabled = false;
                if (m_playerController.UnregisterInteractionTarget(this))
                {
                    m_uiInterface.HideInteractPrompt();
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.tag == "Player")
            {
                if(m_playerController.CanInteract && !m_harvested && m_playerController.RegisterInteractionTarget(this))
                {
                    m_uiInterface.ShowInteractPrompt();
                    m_uiInterface.SetInteractMessage("Harvest");
                }
            }
        }

        void OnTriggerExit(Collider other)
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
