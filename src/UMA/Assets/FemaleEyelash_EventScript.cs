/*
 * Tints the material with the color of the slot's first overlay, and leaves the material unchanged
 * when that overlay is null.
 */
using UnityEngine;
namespace UMA.Assets
{

	public class FemaleEyelash_EventScript : MonoBehaviour
	{
	
	    public void SlotAtlasEvent( UMAData umaData, SlotData slotData, Material material, Rect atlasRect )
	    {
	        OverlayData overlay = slotData.GetOverlay(0);
	        if(overlay != null)
	            material.color = overlay.colorData.color;
	    }
	}
}
