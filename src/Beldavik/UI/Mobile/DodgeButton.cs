namespace Beldavik.UI.Mobile
{
    using UnityEngine;

    /// <summary>
    /// UI script for the dodge button.
    /// </summary>
    public class DodgeButton : MonoBehaviour
    {
        /// <summary>
        /// Dodge button callback.
        /// </summary>
        public void Dodge()
        {
            MobileInputAdapter.Dodge();
        }
    }
}
