/*
 * Hides the player's warrior, ranger and mage models whenever the follow camera is no farther than
 * its fade distance. It also lets other code add or remove an item's renderers from the camera's
 * fade set. References are looked up once in Start, so RegisterItem and UnregisterItem do nothing
 * before Start has run.
 */
using UnityEngine;
using UMA;

[RequireComponent(typeof(PlayerController))]
public class PlayerFadeHelper : MonoBehaviour {

    private SimpleRpgCamera m_rpgCamera;

    private PlayerClass m_warrior;
    private PlayerClass m_ranger;
    private PlayerClass m_mage;



    private void Start() {
        var playerController = GetComponent<PlayerController>();
        var playerClassManager = GetComponent<PlayerClassManager>();

        m_rpgCamera = playerController.Camera.GetComponent<SimpleRpgCamera>();
        m_warrior = playerClassManager.GetPlayerClass(PlayerClassType.Warrior);
        m_ranger = playerClassManager.GetPlayerClass(PlayerClassType.Ranger);
        m_mage = playerClassManager.GetPlayerClass(PlayerClassType.Mage);
    }

    private void Update() {
        // All three class models are updated each frame, not only the active one. A model is
        // skipped while its UMA data is dirty. Example: distance 1.5 with fadeDistance 2 hides the
        // model, and distance 3 shows it.
        if (!m_warrior.umaDynamicAvatar.umaData.dirty) {
            m_warrior.umaDynamicAvatar.umaData.myRenderer.enabled = m_rpgCamera.distance > m_rpgCamera.fadeDistance;
        }
        if (!m_ranger.umaDynamicAvatar.umaData.dirty) {
            m_ranger.umaDynamicAvatar.umaData.myRenderer.enabled = m_rpgCamera.distance > m_rpgCamera.fadeDistance;
        }
        if (!m_mage.umaDynamicAvatar.umaData.dirty) {
            m_mage.umaDynamicAvatar.umaData.myRenderer.enabled = m_rpgCamera.distance > m_rpgCamera.fadeDistance;
        }
    }

    public void RegisterItem(GameObject item) {
        if (m_rpgCamera != null) {
            // Passing true includes renderers on inactive children, so parts switched on later
            // fade too.
            var renderers = item.GetComponentsInChildren<Renderer>(true);
            foreach (var it in renderers) {
                m_rpgCamera.AddObjectToFade(it);
            }
        }
    }

    public void UnregisterItem(GameObject item) {
        if (m_rpgCamera != null) {
            var renderers = item.GetComponentsInChildren<Renderer>(true);
            foreach (var it in renderers) {
                m_rpgCamera.RemoveObjectToFade(it);
            }
        }
    }
}
