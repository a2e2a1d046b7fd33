using UMA;
using UnityEngine;

namespace Beldavik.Customization
{
    /// <summary>
    /// A piece of an avatar (body part, hair, armour): a UMA slot with its overlays. A slot without
    /// a UMA slot only adds its overlays to the slot it inherits from. Slots that inherit overlays
    /// from the same slot share one overlay list.
    /// </summary>
    public class AvatarSlot : ScriptableObject
    {
        public SlotDataAsset umaSlotData;
        public AvatarSlot inheritOverlaysFrom;
        public AvatarOverlay[] overlays;
        /// <summary>
        /// Slots added along with this one.
        /// </summary>
        public AvatarSlot[] dependencies;

        [SerializeField]
        private string m_resourcePath;

        /// <summary>
        /// The Resources path of this asset, under which a saved look loads it again.
        /// </summary>
        public string ResourcePath
        {
            get { return m_resourcePath; }
        }
    }
}
