/*
 * Holds one character's appearance: overlay arrays for skin, face, markings and eyebrows, mesh
 * slots with overlays for hair, beard and their stubble, and float weights for body and face
 * shape. The parameterless constructor sets neutral defaults, while the other rebuilds the same
 * state from saved customization data by loading each named resource through Resources.Load and
 * tinting it with a saved color. A blank or unresolvable path leaves the matching field null, so
 * any code reading a slot or overlay must allow for null.
 */
using UnityEngine;
using UMA;
using Beldavik.Customization;

public class PlayerCustomization {
	// avatar overlays
	public Beldavik.Customization.AvatarOverlay[] bodyType;
	public Beldavik.Customization.AvatarOverlay[] faceType;
	public Beldavik.Customization.AvatarOverlay[] faceMarkings;
	public Beldavik.Customization.AvatarOverlay[] eyebrows;

	// beard and hair
	public Beldavik.Customization.AvatarSlot beardSlot;
	public Beldavik.Customization.AvatarSlot beardStubbleSlot;
	/// <summary>
	/// When loaded from save data, each overlay array is either null or holds exactly one overlay.
	/// </summary>
	public Beldavik.Customization.AvatarOverlay[] beardOverlay;
	public Beldavik.Customization.AvatarOverlay[] beardStubbleOverlay;
	public Beldavik.Customization.AvatarSlot hairSlot;
	public Beldavik.Customization.AvatarSlot hairStubbleSlot;
	public Beldavik.Customization.AvatarOverlay[] hairOverlay;
	public Beldavik.Customization.AvatarOverlay[] hairStubbleOverlay;

	// body/face weights
	public float breastSize;
	/// <summary>
	/// Weights default to 0.5 and are copied from save data without any range check.
	/// </summary>
	public float upperWeight;
	public float lowerWeight;
	public float waist;
	public float noseSize;
	public float noseInclination;

	public float jawSize;
	public float mouthSize;
	public float height;

	/// <summary>
	/// Starts with no overlays or slots at all, and every weight at 0.5.
	/// </summary>
	public PlayerCustomization() {
		// default values
		bodyType = null;
		faceType = null;
		faceMarkings = null;
		eyebrows = null;
		hairSlot = null;
		hairOverlay = null;
		hairStubbleSlot = null;
		hairStubbleOverlay = null;
		beardSlot = null;
		beardOverlay = null;
		beardStubbleSlot = null;
		beardStubbleOverlay = null;

		breastSize = 0.5f;
		upperWeight = 0.5f;
		lowerWeight = 0.5f;
		waist = 0.5f;
		noseSize = 0.5f;
		noseInclination = 0.5f;
		jawSize = 0.5f;
		mouthSize = 0.5f;
		height = 0.5f;
	}

	public PlayerCustomization(Beldavik.Saving.CustomizationSaveData saveData) {
		this.bodyType = this.LoadAvatarOverlayData(saveData.bodyTextureResource, AvatarOverlay.OverlayType.Color, saveData.bodyTone);
		// The face overlay is tinted with bodyTone, the same color as the body.
		this.faceType = this.LoadAvatarOverlayData(saveData.faceTextureResource, AvatarOverlay.OverlayType.Color, saveData.bodyTone);
		// Face markings use the Texture type with Color.white instead of a saved color.
		this.faceMarkings = this.LoadAvatarOverlayData(saveData.faceMarkingsResource, AvatarOverlay.OverlayType.Texture, Color.white);
		this.eyebrows = this.LoadAvatarOverlayData(saveData.eyebrowTextureResource, AvatarOverlay.OverlayType.Color, saveData.eyebrowsColor);
		this.hairSlot = this.LoadAvatarSlotData(saveData.hairMeshResource);
		this.hairOverlay = this.LoadAvatarOverlayData(saveData.hairTextureResource, AvatarOverlay.OverlayType.Color, saveData.hairColor);
		this.hairStubbleSlot = this.LoadAvatarSlotData(saveData.hairStubbleMeshResource);
		// Hair stubble reuses hairColor, just as beard stubble further down reuses beardColor.
		this.hairStubbleOverlay = this.LoadAvatarOverlayData(saveData.hairStubbleTextureResource, AvatarOverlay.OverlayType.Color, saveData.hairColor);
		this.beardSlot = this.LoadAvatarSlotData(saveData.beardMeshResource);
		this.beardOverlay = this.LoadAvatarOverlayData(saveData.beardTextureResource, AvatarOverlay.OverlayType.Color, saveData.beardColor);
		this.beardStubbleSlot = this.LoadAvatarSlotData(saveData.beardStubbleMeshResource);
		this.beardStubbleOverlay = this.LoadAvatarOverlayData(saveData.beardStubbleTextureResource, AvatarOverlay.OverlayType.Color, saveData.beardColor);

		this.breastSize = saveData.breastSize;
		this.upperWeight = saveData.upperBodyWeight;
		this.lowerWeight = saveData.lowerBodyWeight;
		this.waist = saveData.waistSize;
		this.noseSize = saveData.noseSize;
		this.noseInclination = saveData.noseInclination;
		this.jawSize = saveData.jawSize;
		this.mouthSize = saveData.mouthSize;
		this.height = saveData.height;
	}

	/// <summary>
	/// Returns null for a null or empty path, or when Resources.Load finds no OverlayDataAsset
	/// there. Otherwise it wraps the asset, its type and its color in a one-element array, so an
	/// empty bodyTextureResource gives bodyType == null.
	/// </summary>
	private AvatarOverlay[] LoadAvatarOverlayData(string umaOverlayPath, AvatarOverlay.OverlayType overlayType, Color color) {
		if(string.IsNullOrEmpty(umaOverlayPath)) {
			return null;
		}

		OverlayDataAsset umaOverlay = Resources.Load<OverlayDataAsset>(umaOverlayPath);
		if(umaOverlay == null) {
			return null;
		}

		AvatarOverlay avatarOverlay = new AvatarOverlay();
		avatarOverlay.umaOverlay = umaOverlay;
		avatarOverlay.overlayType = overlayType;
		avatarOverlay.color = color;

		return new AvatarOverlay[] { avatarOverlay };
	}

	private AvatarSlot LoadAvatarSlotData(string umaSlotDataPath) {
		if(string.IsNullOrEmpty(umaSlotDataPath)) {
			return null;
		}

		// Resources.Load returns null when nothing of type AvatarSlot exists at the path, so that
		// case also yields null.
		return Resources.Load<AvatarSlot>(umaSlotDataPath);
	}
}
