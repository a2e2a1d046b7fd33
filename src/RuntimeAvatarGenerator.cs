/*
 * Builds a UMA character from an AvatarRecipe at runtime: Start takes the shared UMA generator,
 * hides the marker's box and generates. A UMADynamicAvatar is created as a child only when none
 * exists yet, seeded with the race and copied humanoid DNA, and its created and updated callbacks
 * are forwarded to this component's events. GenerateCharacterRecipe then turns the recipe's worn
 * pieces and template parts into UMA slots whose overlays go into lists shared by source slot, and
 * Show starts the build.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using Beldavik.Customization;
using CrazyMinnow.SALSA.UMA;

public class RuntimeAvatarGenerator : MonoBehaviour
{
	[SerializeField]
	private AvatarRecipe m_recipe;
	[SerializeField]
	private CM_UmaSync m_salsaUmaSync;
	
	private UMA.UMAGeneratorBase m_umaGenerator;
	private UMADynamicAvatar m_umaDynamicAvatar;
	
	public event UnityAction CharacterCreated;
	public event UnityAction CharacterUpdated;
	
	void Start()
	{
		//Fetch UMA generator
		AvatarGeneratorContext context = AvatarGeneratorContext.GetInstance();
		m_umaGenerator = context.UMAGenerator;
		
		//Don't draw it
		CharacterMarker characterMarker = GetComponent<CharacterMarker>();
		if (characterMarker != null)
			characterMarker.DrawGizmo = false;

		GenerateAvatar();
	}
	
	/// <summary>
	/// Builds the recipe on an avatar that already exists, such as a player class's model: the
	/// scene's generator, its race and humanoid DNA, then its slot list as for a generated avatar,
	/// and shows it. The component is switched off, so its Start does not build the avatar a
	/// second time.
	/// </summary>
	public void GenerateAvatar(UMADynamicAvatar umaDynamicAvatar, AvatarRecipe recipe)
	{
		enabled = false;
		m_recipe = recipe;
		m_umaGenerator = AvatarGeneratorContext.GetInstance().UMAGenerator;
		m_umaDynamicAvatar = umaDynamicAvatar;
		m_umaDynamicAvatar.umaGenerator = m_umaGenerator;
		m_umaDynamicAvatar.Initialize();
		m_umaDynamicAvatar.umaData.umaGenerator = m_umaGenerator;
		// Unlike CreateDynamicAvatar, this path wires no CharacterCreated or CharacterUpdated
		// forwarding and adds recipe.humanoidDNA itself rather than a copied DNA object.
		m_umaDynamicAvatar.umaData.umaRecipe.SetRace(recipe.avatarTemplate.race);
		m_umaDynamicAvatar.umaData.umaRecipe.AddDna(recipe.humanoidDNA);
		GenerateAvatar();
	}
	
	private void GenerateAvatar()
	{
		// An avatar set by the public overload is reused, so only a fresh generation creates one.
		if (m_umaDynamicAvatar == null) {
			CreateDynamicAvatar(m_umaGenerator);
		}
		GenerateCharacterRecipe(m_umaDynamicAvatar.umaData.umaRecipe);
		m_umaDynamicAvatar.Show();
	}
	
	private void CreateDynamicAvatar(UMA.UMAGeneratorBase umaGenerator)
	{
		GameObject avatarGameObject = null;
		if (m_recipe.prefab != null) {
			avatarGameObject = GameObject.Instantiate(m_recipe.prefab);
		} 
		else {
			avatarGameObject = new GameObject("avatar");
		}
		//Rename anyway so we know it was generated.
		avatarGameObject.name = "avatar";
		// With worldPositionStays false, the prefab keeps its local pose relative to this object
		// instead of keeping its world placement.
		avatarGameObject.transform.SetParent(transform, false);
		
		//Instantiate it with a DynamicAvatar component.
		m_umaDynamicAvatar = avatarGameObject.AddComponent<UMADynamicAvatar>();
		m_umaDynamicAvatar.umaGenerator = umaGenerator;
		m_umaDynamicAvatar.Initialize();
		if (m_recipe.animatorController != null) {
			m_umaDynamicAvatar.animationController = m_recipe.animatorController;
		}
		
		var umaData = m_umaDynamicAvatar.umaData;
		umaData.umaGenerator = umaGenerator;

		//Map events
		umaData.OnCharacterCreated += (data) => {
			if (CharacterCreated != null) {
				CharacterCreated();
			}
		};
		umaData.OnCharacterUpdated += (data) => {
			if (CharacterUpdated != null) {
				CharacterUpdated();
			}
		};
		// The sync component is optional; when it is set, it is pointed at the new avatar and
		// called once the character is created.
		if (m_salsaUmaSync != null) {
			m_salsaUmaSync.umaDynamicAvatar = m_umaDynamicAvatar;
			umaData.OnCharacterCreated += (data) => {
				m_salsaUmaSync.CharacterCreated();
			};
		}
		
		//Setup DNA
		var humanoidDNA = new UMA.UMADnaHumanoid();
		// The values are copied index by index into a new DNA object rather than handing the
		// recipe's own DNA object to UMA.
		for (int i = 0; i < m_recipe.humanoidDNA.Count; i++) {
			humanoidDNA.SetValue(i, m_recipe.humanoidDNA.GetValue(i));
		}

		//Initial data injection, set race and humanoid DNA.
		var umaRecipe = umaData.umaRecipe;
		umaRecipe.SetRace(m_recipe.avatarTemplate.race);
		umaRecipe.AddDna(humanoidDNA);
	}

	private void GenerateCharacterRecipe(UMA.UMAData.UMARecipe umaRecipe)
	{
		//SlotDataAssets to apply in this recipe.
		List<UMA.SlotData> umaSlotDataList = new List<UMA.SlotData>();
		// The lookup is keyed by AvatarSlot, so every slot that inherits overlays from the same
		// source slot is handed the same list object and their overlays accumulate in it.
		Dictionary<AvatarSlot, List<UMA.OverlayData>> umaOverlayDataLookup = new Dictionary<AvatarSlot, List<UMA.OverlayData>>();

		//Extract default skin.
		List<UMA.OverlayData> skinOverlayDataList = new List<UMA.OverlayData>();
		// A body type overlay replaces the template's skin overlays; either way the list is stored
		// under the template skin slot, so slots inheriting from the skin start from it.
		if (m_recipe.bodyType.umaOverlay != null) {
			InstantiateOverlays(skinOverlayDataList, m_recipe.bodyType);
		} else {
			InstantiateOverlays(skinOverlayDataList, m_recipe.avatarTemplate.skin.overlays);
		}
		umaOverlayDataLookup.Add(m_recipe.avatarTemplate.skin, skinOverlayDataList);
		
		//Initial slot data injection
		if (m_recipe.torso == null) {
			RegisterSlotData(m_recipe.avatarTemplate.torso, umaSlotDataList, umaOverlayDataLookup);
		}
		if (m_recipe.hands == null) {
			RegisterSlotData(m_recipe.avatarTemplate.hands, umaSlotDataList, umaOverlayDataLookup);
		}
		if (m_recipe.legs == null) {
			RegisterSlotData(m_recipe.avatarTemplate.legs, umaSlotDataList, umaOverlayDataLookup);
		}
		if (m_recipe.feet == null) {
			RegisterSlotData(m_recipe.avatarTemplate.feet, umaSlotDataList, umaOverlayDataLookup);
		}
		
		RegisterSlotData(m_recipe.torso, umaSlotDataList, umaOverlayDataLookup);
		RegisterSlotData(m_recipe.hands, umaSlotDataList, umaOverlayDataLookup);
		RegisterSlotData(m_recipe.legs, umaSlotDataList, umaOverlayDataLookup);
		RegisterSlotData(m_recipe.feet, umaSlotDataList, umaOverlayDataLookup);
		// The chosen face type replaces the head's own overlays; eyebrows, beard, hair and face
		// markings likewise pass the recipe's choice as an override.
		RegisterSlotData(m_recipe.avatarTemplate.head, umaSlotDataList, umaOverlayDataLookup, m_recipe.faceType);
		
		RegisterSlotData(m_recipe.avatarTemplate.eyes, umaSlotDataList, umaOverlayDataLookup);
		RegisterSlotData(m_recipe.avatarTemplate.innerMouth, umaSlotDataList, umaOverlayDataLookup);
		RegisterSlotData(m_recipe.avatarTemplate.eyebrows, umaSlotDataList, umaOverlayDataLookup, m_recipe.eyebrows);
		
		RegisterSlotData(m_recipe.beard.stubbleSlot, umaSlotDataList, umaOverlayDataLookup, m_recipe.beard.stubbleOverlay);
		RegisterSlotData(m_recipe.beard.hairSlot, umaSlotDataList, umaOverlayDataLookup, m_recipe.beard.hairOverlay);
		
		//Hair is special.
		if (m_recipe.helmet == null) {
			RegisterSlotData(m_recipe.hair.stubbleSlot, umaSlotDataList, umaOverlayDataLookup, m_recipe.hair.stubbleOverlay);
			RegisterSlotData(m_recipe.hair.hairSlot, umaSlotDataList, umaOverlayDataLookup, m_recipe.hair.hairOverlay);
		} else {
			RegisterSlotData(m_recipe.hair.stubbleSlot, umaSlotDataList, umaOverlayDataLookup, m_recipe.hair.stubbleOverlay);
		}

		RegisterSlotData(m_recipe.avatarTemplate.faceMarking, umaSlotDataList, umaOverlayDataLookup, m_recipe.faceMarkings);
		RegisterSlotData(m_recipe.helmet, umaSlotDataList, umaOverlayDataLookup);
		RegisterSlotData(m_recipe.shoulders, umaSlotDataList, umaOverlayDataLookup);
		
		//SlotData with special underwear needs.
		if (m_recipe.torso == null || m_recipe.legs == null) {
			RegisterSlotData(m_recipe.avatarTemplate.underwear, umaSlotDataList, umaOverlayDataLookup);
		}
		
		//Additional stuffs.
		if (m_recipe.accessories != null) {
			foreach (AvatarSlot accessory in m_recipe.accessories) {
				RegisterSlotData(accessory, umaSlotDataList, umaOverlayDataLookup);
			}
		}
		
		//Terminate by assigning new UMA slot datas.
		umaRecipe.slotDataList = umaSlotDataList.ToArray();
	}

	private void RegisterSlotData(AvatarSlot avatarSlotData, List<UMA.SlotData> umaSlotDataList, Dictionary<AvatarSlot, List<UMA.OverlayData>> umaOverlayDataLookup, AvatarOverlay overrideOverlayData = null)
	{
		if (avatarSlotData == null) return;
		
		// A slot with a mesh gets a copy of its slot data. The first slot to inherit from a source
		// seeds a list with that source's own overlays and stores it under the source's key, and
		// later slots reuse that list.
		if (avatarSlotData.umaSlotData != null) {
			var umaSlotData = new UMA.SlotData(avatarSlotData.umaSlotData);
		
			List<UMA.OverlayData> umaOverlayDataList = null;
			if (avatarSlotData.inheritOverlaysFrom != null && umaOverlayDataLookup.ContainsKey(avatarSlotData.inheritOverlaysFrom)) {
				umaOverlayDataList = umaOverlayDataLookup[avatarSlotData.inheritOverlaysFrom];
			} else {
				umaOverlayDataList = new List<UMA.OverlayData>();
				if (avatarSlotData.inheritOverlaysFrom != null) {
					InstantiateOverlays(umaOverlayDataList, avatarSlotData.inheritOverlaysFrom.overlays);
					umaOverlayDataLookup.Add(avatarSlotData.inheritOverlaysFrom, umaOverlayDataList);
				} else {
					// A slot with no inherit source stores its new list under its own key, so
					// slots that inherit from it later find it.
					umaOverlayDataLookup.Add(avatarSlotData, umaOverlayDataList);
				}
			}
			
			// Inherited overlays stay in the list, and the override is appended in place of the
			// slot's own overlays.
			if (overrideOverlayData != null) {
				InstantiateOverlays(umaOverlayDataList, overrideOverlayData);
			} else {
				InstantiateOverlays(umaOverlayDataList, avatarSlotData.overlays);
			}
			umaSlotData.SetOverlayList(umaOverlayDataList);
			umaSlotDataList.Add(umaSlotData);
		} else {
			// A slot without a mesh only adds overlays to a source list that is already
			// registered; if that source is not yet in the lookup, it adds nothing.
			List<UMA.OverlayData> umaOverlayDataList = null;
			if (avatarSlotData.inheritOverlaysFrom != null && umaOverlayDataLookup.ContainsKey(avatarSlotData.inheritOverlaysFrom)) {
				umaOverlayDataList = umaOverlayDataLookup[avatarSlotData.inheritOverlaysFrom];
				
				if (overrideOverlayData != null) {
					InstantiateOverlays(umaOverlayDataList, overrideOverlayData);
				} else {
					InstantiateOverlays(umaOverlayDataList, avatarSlotData.overlays);
				}
			}
		}
		
		// Dependencies are registered after the slot, recursively and without an override,
		// whichever branch ran above.
		foreach (AvatarSlot dependency in avatarSlotData.dependencies) {
			RegisterSlotData(dependency, umaSlotDataList, umaOverlayDataLookup);
		}
	}

	private void InstantiateOverlays(List<UMA.OverlayData> overlayList, params AvatarOverlay[] overlayData)
	{
		foreach (AvatarOverlay instance in overlayData) {
			
			// Entries without a UMA overlay asset are skipped, so empty choices add no overlay.
			if (instance.umaOverlay == null) continue;
			UMA.OverlayData umaOverlayData = new UMA.OverlayData(instance.umaOverlay);
			
			// Only Color-type overlays take the recipe's color; all others are set to white.
			if (instance.overlayType == AvatarOverlay.OverlayType.Color) {
				umaOverlayData.colorData.color = instance.color;
			} else {
				umaOverlayData.colorData.color = Color.white;
			}
			
			overlayList.Add(umaOverlayData);
		}
	}
}
