// Stands for UMA.OverlayData of the UMA avatar builder: one overlay of a slot, made from an overlay asset, with its colour.
namespace UMA
{
    public class OverlayData
    {
        public OverlayData(OverlayDataAsset asset)
        {
            this.asset = asset;
        }

        public OverlayDataAsset asset;

        public OverlayColorData colorData = new OverlayColorData();
    }
}
