/*
 * Shows the dismount button only while the player rides a horse that isn't swimming. Start sets
 * the first visibility and subscribes to the player's mount events. Mounting adds handlers for the
 * loaded horse's swim events and dismounting removes them, so swimming hides the button and
 * leaving the water shows it again. OnDestroy removes every subscription.
 */
namespace Beldavik.UI.Mobile
{
    using UnityEngine;

    /// <summary>
    /// UI script for the dismount button.
    /// </summary>
    public class DismountButton : MonoBehaviour
    {
        private void Start()
        {
            var player = PlayerController.GetInstance();
            // These player events are unsubscribed in OnDestroy.
            player.HorseMounted += HandleHorseMounted;
            player.HorseDismounted += HandleHorseDismounted;

            if (HorseManager.LoadedHorse != null)
            {
                // With a horse loaded, the button is visible only when riding and out of the
                // water; swim events are followed only while riding, as HandleHorseMounted would
                // set them up.
                gameObject.SetActive(player.IsRiding && !HorseManager.LoadedHorse.IsSwimming);

                if (player.IsRiding)
                {
                    HorseManager.LoadedHorse.SwimStarted += HandleHorseSwimStart;
                    HorseManager.LoadedHorse.SwimEnded += HandleHorseSwimEnd;
                }
            }
            else
            {
                // With no horse loaded, visibility follows IsRiding alone and no swim events are
                // watched.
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

            if (HorseManager.LoadedHorse != null)
            {
                // Removing a handler that was never added leaves a C# event unchanged, so this
                // runs even when the player was not riding.
                HorseManager.LoadedHorse.SwimStarted -= HandleHorseSwimStart;
                HorseManager.LoadedHorse.SwimEnded -= HandleHorseSwimEnd;
            }
        }

        private void HandleHorseMounted()
        {
            var horse = HorseManager.LoadedHorse;
            horse.SwimStarted += HandleHorseSwimStart;
            horse.SwimEnded += HandleHorseSwimEnd;

            // Mounting a horse that is already in the water keeps the button hidden until
            // SwimEnded fires.
            gameObject.SetActive(!horse.IsSwimming);
        }

        private void HandleHorseDismounted()
        {
            var horse = HorseManager.LoadedHorse;
            horse.SwimStarted -= HandleHorseSwimStart;
            horse.SwimEnded -= HandleHorseSwimEnd;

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
        /// Dismount button callback.
        /// </summary>
        public void Dismount()
        {
            MobileInputAdapter.DismountHorse();
        }
    }
}
