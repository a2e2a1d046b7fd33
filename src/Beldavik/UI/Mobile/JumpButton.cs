namespace Beldavik.UI.Mobile
{
    using UnityEngine;

    /// <summary>
    /// UI script for the jump button.
    /// </summary>
    public class JumpButton : MonoBehaviour
    {
        private void Start()
        {
            var player = PlayerController.GetInstance();
            // Jump is offered only for humanoid player controllers. Other controllers hide the
            // button.
            gameObject.SetActive(player is PlayerHumanoidController);
        }

        /// <summary>
        /// Jump button callback.
        /// </summary>
        public void Jump()
        {
            // One-shot jump press. Update clears it on the next frame.
            MobileInputAdapter.Jump();
        }
    }
}
