/*
 * Shows the gallop toggle only while the player rides a horse that isn't swimming, and forwards
 * taps as a HorseSpeedToggle press through MobileInputAdapter. Start sets the first state and
 * subscribes to the player's mount events; mounting adds handlers for the horse's swim events and
 * dismounting removes them. The handlers still run while the button is inactive, which is what
 * lets SwimEnded show it again.
 */
namespace Beldavik.UI.Mobile
{
    using UnityEngine;

    /// <summary>
    /// UI script for the galloping button.
    /// </summary>
    public class GallopingButton : MonoBehaviour
    {
        private void Start()
        {
            var player = PlayerController.GetInstance();
            // These player events are unsubscribed in OnDestroy.
            player.HorseMounted += HandleHorseMounted;
            player.HorseDismounted += HandleHorseDismounted;

            if (HorseManager.LoadedHorse != null)
            {
                // First state is riding and not swimming; swim handlers are added only while
                // riding, the same as HandleHorseMounted adds them.
                gameObject.SetActive(player.IsRiding && !HorseManager.LoadedHorse.IsSwimming);

                if (player.IsRiding)
                {
                    HorseManager.LoadedHorse.SwimStarted += HandleHorseSwimStart;
                    HorseManager.LoadedHorse.SwimEnded += HandleHorseSwimEnd;
                }
            }
            else
            {
                gameObject.SetActive(player.IsRiding);
            }
        }

        /// <summary>
        /// The player and the horse outlive this button (e.g. over a scene change), so its handlers
        /// are removed from both.
        /// </summary>
        private void OnDestroy()
        {
            var player = PlayerController.GetInstance();
            if (player != null)
            {
                player.HorseMounted -= HandleHorseMounted;
                player.HorseDismounted -= HandleHorseDismounted;
            }

            // Both unsubscriptions run whatever the riding state, because removing a handler that
            // was never added is a no-op on a C# event.
            if (HorseManager.LoadedHorse != null)
            {
                HorseManager.LoadedHorse.SwimStarted -= HandleHorseSwimStart;
                HorseManager.LoadedHorse.SwimEnded -= HandleHorseSwimEnd;
            }
        }

        private void HandleHorseMounted()
        {
            var horse = HorseManager.LoadedHorse;
            horse.SwimStarted += HandleHorseSwimStart;
            horse.SwimEnded += HandleHorseSwimEnd;

            gameObject.SetActive(!horse.IsSwimming);
        }

        private void HandleHorseDismounted()
        {
            var horse = HorseManager.LoadedHorse;
            horse.SwimStarted -= HandleHorseSwimStart;
            horse.SwimEnded -= HandleHorseSwimEnd;

            // Dismounting always hides the button, whatever the swim state.
            gameObject.SetActive(false);
        }

        private void HandleHorseSwimStart()
        {
            gameObject.SetActive(false);
        }

        private void HandleHorseSwimEnd()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Galloping button callback.
        /// </summary>
        public void ToggleGalloping()
        {
            // Each tap is a single press, which MobileInputAdapter clears on its next Update.
            MobileInputAdapter.HorseGalloping();
        }
    }
}
