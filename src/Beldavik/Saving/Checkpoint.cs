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
        /// The whole object is deactivated for the cooldown, so no trigger fires in that time. The
        /// coroutine keeps running while the object is inactive only if nothing stops it; this is
        /// Unity behaviour to keep in mind.
        /// </summary>
        IEnumerator WaitCooldown()
        {
            gameObject.SetActive(false);
            yield return new WaitForSeconds(m_cooldown);
            gameObject.SetActive(true);
        }
    }
}
