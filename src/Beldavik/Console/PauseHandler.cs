using UnityEngine;
using Beldavik.UI;

namespace Beldavik.Console
{
    /// <summary>
    /// Pause handler for Beldavik console.
    /// </summary>
    public class PauseHandler : MonoBehaviour, IPauseHandler
    {
        /// <summary>
        /// Pause and unpause must alternate: a second pause in a row stores 0 here, and unpause
        /// then restores 0.
        /// </summary>
        private float m_oldTimescale;

        private void Start()
        {
            // Set in Start, so the console has no handler from this object before Start runs.
            DebugConsole.PauseHandler = this;
        }

        #region IPauseHandler implementation

        /// <summary>
        /// Called when debug console is being set to pause.
        /// </summary>
        public void OnDebugConsolePause()
        {
            // Stop game from running
            m_oldTimescale = Time.timeScale;
            // Update still runs at timescale 0; only scaled time and physics stop.
            Time.timeScale = 0.0f;

            // Get main player
            PlayerController playerController = PlayerController.GetInstance();

            // Get main UI
            UIInterface playerUi = UIInterface.Instance;

            // The player and the UI may each be missing and are handled separately; the timescale
            // changes either way.
            if (playerController != null)
            {
                // Get player character camera
                SimpleRpgCamera playerCamera = playerController.Camera.GetComponent<SimpleRpgCamera>();
                if (playerCamera != null)
                {
                    // The camera has its own control flag, so it is locked apart from the player.
                    playerCamera.IsControllable = false;
                }

                // Set player controllable to false
                playerController.SetControllable(false);
            }

            if (playerUi != null)
            {
                // Set player UI to inactive
                playerUi.VisibleSelf = false;
            }
        }

        /// <summary>
        /// Called when debug console is being set to unpause.
        /// </summary>
        public void OnDebugConsoleUnpause()
        {
            // Resume game
            Time.timeScale = m_oldTimescale;

            // Get main player
            PlayerController playerController = PlayerController.GetInstance();

            // Get main UI
            UIInterface playerUi = UIInterface.Instance;

            // Control is always turned back on, even if the player had no control before the
            // pause.
            if (playerController != null)
            {
                // Get player character camera
                SimpleRpgCamera playerCamera = playerController.Camera.GetComponent<SimpleRpgCamera>();
                if (playerCamera != null)
                {
                    playerCamera.IsControllable = true;
                }

                // Set player controllable to true
                playerController.SetControllable(true);
            }

            if (playerUi != null)
            {
                // Set player UI to active
                playerUi.VisibleSelf = true;
            }
        }

        #endregion
    }
}
