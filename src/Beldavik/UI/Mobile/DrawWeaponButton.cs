namespace Beldavik.UI.Mobile
{
    using UnityEngine;

    /// <summary>
    /// UI script for the draw weapon button.
    /// </summary>
    public class DrawWeaponButton : MonoBehaviour
    {
        /// <summary>
        /// Button callback.
        /// </summary>
        public void SheatheWeapon()
        {
            MobileInputAdapter.SheatheWeapon();
        }
    }
}
