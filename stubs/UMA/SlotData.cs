// Stands for UMA.SlotData of the UMA avatar builder: one slot of a recipe, made from a slot asset, with its overlays.
using System.Collections.Generic;

namespace UMA
{
    public class SlotData
    {
        List<OverlayData> m_overlays = new List<OverlayData>();

        public SlotData(SlotDataAsset asset)
        {
            this.asset = asset;
        }

        public SlotDataAsset asset;

        public void SetOverlayList(List<OverlayData> overlayList)
        {
            m_overlays = overlayList;
        }

        /// <summary>The overlay at that index, or null.</summary>
        public OverlayData GetOverlay(int index)
        {
            return index >= 0 && index < m_overlays.Count ? m_overlays[index] : null;
        }
    }
}
