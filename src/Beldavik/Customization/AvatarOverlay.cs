using System;
using UMA;
using UnityEngine;

namespace Beldavik.Customization
{
    /// <summary>
    /// One UMA overlay (a texture layer of a slot) as the game picks it: either shown with its own
    /// texture colours or tinted with a colour.
    /// </summary>
    [Serializable]
    public class AvatarOverlay
    {
        public enum OverlayType
        {
            Color,
            Texture
        }

        public OverlayDataAsset umaOverlay;
        public OverlayType overlayType;
        public Color color = Color.white;

        [SerializeField]
        private string m_resourcePath;

        /// <summary>
        /// The Resources path of the UMA overlay asset, under which a saved look loads it again.
        /// </summary>
        public string ResourcePath
        {
            get { return m_resourcePath; }
        }

        /// <summary>
        /// A copy that can be tinted without changing the shared original; null for null.
        /// </summary>
        public static AvatarOverlay Copy(AvatarOverlay overlay)
        {
            return overlay != null ? (AvatarOverlay)overlay.MemberwiseClone() : null;
        }
    }
}
