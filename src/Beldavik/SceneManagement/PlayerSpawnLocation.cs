using System.Collections;
using Beldavik.Saving;
using UnityEngine;

namespace Beldavik.SceneManagement
{
    /// <summary>
    /// A place in a scene where the player starts after a fast travel, found by its ID. Before the
    /// scene load the map stores the wanted ID in the save system's TempState under
    /// "DesiredSpawnLocation"; the location with that ID takes the request when the new scene
    /// starts and puts the player there, facing its way.
    /// </summary>
    public class PlayerSpawnLocation : MonoBehaviour
    {
        private const string DesiredSpawnLocationKey = "DesiredSpawnLocation";

        [SerializeField]
        private string m_id;

        private IEnumerator Start()
        {
            if (string.IsNullOrEmpty(m_id) || SaveSystem.TempState.Get<string>(DesiredSpawnLocationKey, null) != m_id)
                yield break;

            // Taken at once, so that the request is used only once.
            SaveSystem.TempState.Delete(DesiredSpawnLocationKey);

            // The player is placed once it has restored what the save system keeps of it, so that
            // nothing of the restore moves it back.
            PlayerController player = PlayerController.GetInstance();
            while (player == null || !player.IsFullyInitialized)
            {
                yield return null;
                player = PlayerController.GetInstance();
            }

            player.transform.position = transform.position;
            player.transform.rotation = transform.rotation;
            Debug.Log("Player spawned at " + m_id);
        }
    }
}
