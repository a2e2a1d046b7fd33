using UnityEngine;
using System.Collections;

namespace Beldavik.Saving
{
    /// <summary>
    /// Saves once whenever a Player-tagged collider enters the trigger.
    /// </summary>
    [RequireComponent(typeof(Collider))]
    public class Checkpoint : MonoBehaviour
    {
        [SerializeField] private bool m_hasCooldown = true;
        [Tooltip("Cooldown in seconds.")]
        [SerializeField] private float m_cooldown = 10f;

        void OnTriggerEnter(Collider other)
        {
            if (other.tag == "Player")
            {
                SaveSystem.SaveCheckpoint();

                if (m_hasCooldown)
                {
                    StartCoroutine(WaitCooldown());
                }
            }
        }

        /// <summary>
        /// The trigger collider is switched off for the cooldown, so no trigger fires in that time;
        /// the object stays active, so the coroutine runs on and switches it back on.
        /// </summary>
        IEnumerator WaitCooldown()
        {
            GetComponent<Collider>().enabled = false;
            yield return new WaitForSeconds(m_cooldown);
            GetComponent<Collider>().enabled = true;
        }
    }
}
