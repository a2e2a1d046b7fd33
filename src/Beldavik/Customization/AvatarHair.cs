using System;

namespace Beldavik.Customization
{
    /// <summary>
    /// A hair or beard choice: the mesh with its overlay and the stubble drawn on the skin under
    /// it (kept when a helmet hides the hair).
    /// </summary>
    [Serializable]
    public class AvatarHair
    {
        public AvatarSlot hairSlot;
        public AvatarOverlay hairOverlay;
        public AvatarSlot stubbleSlot;
        public AvatarOverlay stubbleOverlay;
    }
}
