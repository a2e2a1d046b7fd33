/*
 * Character creation screen that keeps a separate parameter set and UMA avatar for each of the
 * warrior, ranger and mage classes and shows one class at a time. Slider handlers write into the
 * shown class's parameters, then rebuild either the avatar's recipe (look choices) or only its DNA
 * (shape values). A gender change destroys and recreates that class's avatar.
 * GenerateCharacterRecipe turns the customization set, base template and indices into UMA slots
 * and overlays, sharing overlay lists through inheritOverlaysFrom. Finishing saves all three
 * classes and loads the first game scene.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using UMA;

using Beldavik.SceneManagement;
using Beldavik.Customization;
using Beldavik.Saving;

namespace Beldavik.UI
{

	public class UICharacterCreationScreen: MonoBehaviour
	{
		// Scene variables
		[Header("Scenes")]
		[SerializeField] string m_firstGameScene;
		[SerializeField] string m_mainMenuScene;

		// Camera variables
		[Header("Camera Setup")]
		[SerializeField] CharacterPreviewCamera m_previewCamera;
		[SerializeField] Transform m_avatarPosition;
		[SerializeField] GameObject m_maleAvatarPrefab;
		[SerializeField] GameObject m_femaleAvatarPrefab;

		// UMA variables
		[Header("Avatar Setup")]
		[SerializeField] AvatarTemplate m_maleAvatarTemplate;
		[SerializeField] AvatarTemplate m_femaleAvatarTemplate;
		[SerializeField] RuntimeAnimatorController m_animatorController;
		[SerializeField] UMAGeneratorBase m_umaGenerator;

		// UI variables
		[Header("UI")]
		[SerializeField] Button m_nextPlayerClassButton;
		[SerializeField] Button m_previousPlayerClassButton;
		[SerializeField] Button m_finishButton;
		[SerializeField] CharacterPreviewTouchPad m_touchPad;
		[SerializeField] CharacterCreationSliders m_sliders;
		[SerializeField] PlayerClassTab[] m_tabs;

		// Customization variables
		[Header("Customization")]
		[SerializeField] CharacterCustomizationSet m_maleCustomization;
		[SerializeField] CharacterCustomizationSet m_femaleCustomization;

		CharacterCreationParameters m_warriorParameters;
		CharacterCreationParameters m_rangerParameters;
		CharacterCreationParameters m_mageParameters;

		UMADynamicAvatar m_warriorAvatar;
		UMADynamicAvatar m_rangerAvatar;
		UMADynamicAvatar m_mageAvatar;

		/// <summary>
		/// The class currently shown; the lookup helpers, GenerateCharacterRecipe and UpdatePreview
		/// all read it.
		/// </summary>
		PlayerClassType m_playerClass;
		bool m_fullBodyPreview = true;
		/// <summary>
		/// False while the screen writes slider ranges and values itself. The three change handlers
		/// return at once during that time, so those writes neither alter parameters nor rebuild
		/// avatars.
		/// </summary>
		bool m_allowExternalUpdates = true;

		/// <summary>
		/// Every class starts as Male with default parameters. The avatars are created inactive,
		/// and ShowPlayerClass activates only the warrior. Tabs are subscribed last, after the
		/// first class is shown.
		/// </summary>
		void Start ()
		{
			m_warriorParameters = new CharacterCreationParameters (m_maleAvatarTemplate, m_femaleAvatarTemplate);
			m_rangerParameters = new CharacterCreationParameters (m_maleAvatarTemplate, m_femaleAvatarTemplate);
			m_mageParameters = new CharacterCreationParameters (m_maleAvatarTemplate, m_femaleAvatarTemplate);

			m_warriorAvatar = CreateDynamicAvatar ("avatar_warrior", m_warriorParameters.gender);
			m_warriorAvatar.gameObject.SetActive (false);

			m_rangerAvatar = CreateDynamicAvatar ("avatar_ranger", m_rangerParameters.gender);
			m_rangerAvatar.gameObject.SetActive (false);

			m_mageAvatar = CreateDynamicAvatar ("avatar_mage", m_mageParameters.gender);
			m_mageAvatar.gameObject.SetActive (false);

			// Each call loads race and DNA from the given parameters, while the slot and overlay
			// choices built inside come from whatever m_playerClass holds at the time.
			UpdateAvatarBody (m_warriorAvatar, m_warriorParameters, true);
			UpdateAvatarBody (m_rangerAvatar, m_rangerParameters, true);
			UpdateAvatarBody (m_mageAvatar, m_mageParameters, true);

			ShowPlayerClass (PlayerClassType.Warrior);

			foreach (PlayerClassTab tab in m_tabs)
			{
				tab.Clicked += HandlePlayerClassTabClicked;
				tab.Interactable = true;
			}
		}

		/// <summary>
		/// Removes the tab handlers added in Start.
		/// </summary>
		void OnDestroy ()
		{
			foreach (PlayerClassTab tab in m_tabs)
				tab.Clicked -= HandlePlayerClassTabClicked;
		}

		/// <summary>
		/// Turns all three avatars, hidden ones included, by the touch pad's horizontal Delta times
		/// unscaled frame time, so switching class keeps the same facing. For example, Delta.x 90
		/// over a 0.02 s frame lowers the y angle by 1.8 degrees.
		/// </summary>
		void Update ()
		{
			m_warriorAvatar.transform.eulerAngles -= Vector3.up * m_touchPad.Delta.x * TimeManager.unscaledDeltaTime;
			m_rangerAvatar.transform.eulerAngles -= Vector3.up * m_touchPad.Delta.x * TimeManager.unscaledDeltaTime;
			m_mageAvatar.transform.eulerAngles -= Vector3.up * m_touchPad.Delta.x * TimeManager.unscaledDeltaTime;
		}

		/// <summary>
		/// gender is a PlayerGender value cast to int; nothing happens when it equals the current
		/// one. Reset runs first because the customization set and slider ranges depend on the new
		/// gender, and the beard rows show only for Male. The avatar is then recreated from the
		/// other prefab and rebuilt with race, which also replaces the DNA values it was seeded
		/// with.
		/// </summary>
		public void OnGenderChanged (int gender)
		{
			if (!m_allowExternalUpdates)
				return;

			CharacterCreationParameters parameters = GetParametersForPlayerClass (m_playerClass);
			if ((int)parameters.gender != gender)
			{
				parameters.Reset ((PlayerGender)gender);
				m_allowExternalUpdates = false;

				UpdateSliderRanges (GetCustomizationSetForPlayerClass (m_playerClass));
				UpdateSliderValues (parameters);

				m_sliders.beardType.transform.parent.gameObject.SetActive (parameters.gender == PlayerGender.Male);
				m_sliders.beardColor.transform.parent.gameObject.SetActive (parameters.gender == PlayerGender.Male);

				m_allowExternalUpdates = true;

				UpdateAvatarGender (m_playerClass, parameters.gender);
				UpdatePreview ();
				UpdateAvatarBody (GetAvatarForPlayerClass (m_playerClass), parameters, true);
			}
		}

		/// <summary>
		/// Copies the index sliders into the parameters, truncating each float to int (2.9 becomes
		/// 2). It then rebuilds the recipe without reloading race or DNA.
		/// </summary>
		public void OnBodyChanged ()
		{
			if (!m_allowExternalUpdates)
				return;

			CharacterCreationParameters parameters = GetParametersForPlayerClass (m_playerClass);
			parameters.bodyType = (int)m_sliders.bodyType.value;
			parameters.bodyTone = (int)m_sliders.bodyTone.value;
			parameters.faceType = (int)m_sliders.faceType.value;
			parameters.eyebrows = (int)m_sliders.eyebrows.value;
			parameters.hairType = (int)m_sliders.hairType.value;
			parameters.hairColor = (int)m_sliders.hairColor.value;
			parameters.beardType = (int)m_sliders.beardType.value;
			parameters.beardColor = (int)m_sliders.beardColor.value;
			parameters.faceMarkings = (int)m_sliders.faceMarkings.value;

			UpdateAvatarBody (GetAvatarForPlayerClass (m_playerClass), parameters, false);
		}

		/// <summary>
		/// Copies the shape sliders as floats and updates only the DNA, leaving slots and overlays
		/// as they are.
		/// </summary>
		public void OnDNAChanged ()
		{
			if (!m_allowExternalUpdates)
				return;

			CharacterCreationParameters parameters = GetParametersForPlayerClass (m_playerClass);
			parameters.breastSize = m_sliders.breastSize.value;
			parameters.upperWeight = m_sliders.upperWeight.value;
			parameters.lowerWeight = m_sliders.lowerWeight.value;
			parameters.waist = m_sliders.waist.value;
			parameters.noseSize = m_sliders.noseSize.value;
			parameters.noseInclination = m_sliders.noseInclination.value;
			parameters.jawSize = m_sliders.jawSize.value;
			parameters.mouthSize = m_sliders.mouthSize.value;
			parameters.height = m_sliders.height.value;

			UpdateAvatarDNA (GetAvatarForPlayerClass (m_playerClass), parameters);
			// The close-up framing follows the height.
			UpdatePreview ();
		}

		/// <summary>
		/// Saves all three classes, including any never opened, which keep their starting defaults,
		/// then loads m_firstGameScene.
		/// </summary>
		public void OnCharacterCreationFinished ()
		{
			SaveCharacterCustomization (PlayerClassType.Warrior, m_warriorParameters);
			SaveCharacterCustomization (PlayerClassType.Ranger, m_rangerParameters);
			SaveCharacterCustomization (PlayerClassType.Mage, m_mageParameters);

			SceneManager.LoadSceneAsync (m_firstGameScene);
		}

		public void OnCharacterCreationQuit ()
		{
			// Sceneloader - navigate to main screen
			SceneManager.LoadSceneAsync (m_mainMenuScene);
		}

		public void SetCharacterPreviewMode (bool fullBody)
		{
			m_fullBodyPreview = fullBody;
			UpdatePreview ();
		}

		/// <summary>
		/// Steps warrior to ranger to mage with no wrap-around; at either end the call does
		/// nothing.
		/// </summary>
		public void ShowNextPlayerClass ()
		{
			if (m_playerClass == PlayerClassType.Warrior)
				ShowPlayerClass (PlayerClassType.Ranger);
			else if (m_playerClass == PlayerClassType.Ranger)
				ShowPlayerClass (PlayerClassType.Mage);
		}

		public void ShowPreviousPlayerClass ()
		{
			if (m_playerClass == PlayerClassType.Mage)
				ShowPlayerClass (PlayerClassType.Ranger);
			else if (m_playerClass == PlayerClassType.Ranger)
				ShowPlayerClass (PlayerClassType.Warrior);
		}

		/// <summary>
		/// Hides the previously shown avatar before m_playerClass changes, since SetAvatarActive
		/// goes by class. Slider ranges are set before values so a value is not clamped to the
		/// previous set's range, because Slider clamps its value to minValue..maxValue.
		/// m_playerClass is assigned after the sliders and before UpdatePreview, which reads it.
		/// </summary>
		void ShowPlayerClass (PlayerClassType playerClass)
		{
			SetAvatarActive (m_playerClass, false);

			SetAvatarActive (playerClass, true);
			CharacterCreationParameters parameters = GetParametersForPlayerClass (playerClass);

			m_allowExternalUpdates = false;
			UpdateSliderRanges (GetCustomizationSetForPlayerClass (playerClass));
			UpdateSliderValues (parameters);
			m_sliders.beardType.transform.parent.gameObject.SetActive (parameters.gender == PlayerGender.Male);
			m_sliders.beardColor.transform.parent.gameObject.SetActive (parameters.gender == PlayerGender.Male);
			m_allowExternalUpdates = true;

			m_playerClass = playerClass;

			UpdatePreview ();

			foreach (PlayerClassTab tab in m_tabs)
				tab.OnContentChanged (m_playerClass);

			// The finish button appears only on the mage, and next or previous is hidden at the
			// ends of the sequence.
			switch (playerClass)
			{
				case PlayerClassType.Warrior:
					m_nextPlayerClassButton.gameObject.SetActive (true);
					m_previousPlayerClassButton.gameObject.SetActive (false);
					m_finishButton.gameObject.SetActive (false);
					break;
				case PlayerClassType.Ranger:
					m_nextPlayerClassButton.gameObject.SetActive (true);
					m_previousPlayerClassButton.gameObject.SetActive (true);
					m_finishButton.gameObject.SetActive (false);
					break;
				case PlayerClassType.Mage:
					m_nextPlayerClassButton.gameObject.SetActive (false);
					m_previousPlayerClassButton.gameObject.SetActive (true);
					m_finishButton.gameObject.SetActive (true);
					break;
			}
		}

		/// <summary>
		/// Creates the avatar under m_avatarPosition, keeping its local placement
		/// (worldPositionStays false). Generator and animator controller are set before Initialize.
		/// A fresh humanoid DNA, seeded from the male template's values whatever the gender, is
		/// added to the recipe so later GetDna&lt;UMADnaHumanoid&gt; calls find one.
		/// </summary>
		UMADynamicAvatar CreateDynamicAvatar (string name, PlayerGender gender)
		{
			GameObject prefab = gender == PlayerGender.Male ? m_maleAvatarPrefab : m_femaleAvatarPrefab;
			GameObject g = Instantiate (prefab);
			g.transform.SetParent (m_avatarPosition, false);
			g.name = name;

			UMADynamicAvatar umaDynamicAvatar = g.AddComponent<UMADynamicAvatar> ();
			umaDynamicAvatar.umaGenerator = m_umaGenerator;
			umaDynamicAvatar.animationController = m_animatorController;
			umaDynamicAvatar.Initialize ();

			UMAData umaData = umaDynamicAvatar.umaData;
			umaData.umaGenerator = m_umaGenerator;

			UMADnaHumanoid characterDna = new UMADnaHumanoid ();
			for (int i = 0; i < characterDna.Count; ++i)
				characterDna.SetValue (i, m_maleAvatarTemplate.dna.humanoidDNA.GetValue (i));

			UMAData.UMARecipe umaRecipe = umaData.umaRecipe;
			umaRecipe.AddDna (characterDna);

			return umaDynamicAvatar;
		}

		/// <summary>
		/// Destroys the old avatar object and stores the new one in the same field. The new avatar
		/// needs UpdateAvatarBody before it shows the chosen race and look.
		/// </summary>
		void UpdateAvatarGender (PlayerClassType playerClass, PlayerGender gender)
		{
			switch (playerClass)
			{
				case PlayerClassType.Warrior:
					Destroy (m_warriorAvatar.gameObject);
					m_warriorAvatar = CreateDynamicAvatar ("avatar_warrior", gender);
					break;
				case PlayerClassType.Ranger:
					Destroy (m_rangerAvatar.gameObject);
					m_rangerAvatar = CreateDynamicAvatar ("avatar_ranger", gender);
					break;
				case PlayerClassType.Mage:
					Destroy (m_mageAvatar.gameObject);
					m_mageAvatar = CreateDynamicAvatar ("avatar_mage", gender);
					break;
			}
		}

		/// <summary>
		/// With updateRace, the race comes from the parameters' gender template, and every DNA
		/// value is reloaded from that template before the nine chosen shape values overwrite it.
		/// The slot list is then regenerated from the matching template, and Show displays the
		/// result.
		/// </summary>
		void UpdateAvatarBody (UMADynamicAvatar umaDynamicAvatar, CharacterCreationParameters parameters, bool updateRace)
		{
			UMAData umaData = umaDynamicAvatar.umaData;
			UMAData.UMARecipe umaRecipe = umaData.umaRecipe;

			if (updateRace)
			{
				umaRecipe.SetRace (parameters.avatarTemplate.race);

				UMADnaHumanoid characterDna = umaRecipe.GetDna<UMADnaHumanoid> ();
				for (int i = 0; i < characterDna.Count; ++i)
					characterDna.SetValue (i, parameters.avatarDNA.humanoidDNA.GetValue (i));

				characterDna.breastSize = parameters.breastSize;
				characterDna.upperWeight = parameters.upperWeight;
				characterDna.lowerWeight = parameters.lowerWeight;
				characterDna.waist = parameters.waist;
				characterDna.noseSize = parameters.noseSize;
				characterDna.noseInclination = parameters.noseInclination;
				characterDna.jawsSize = parameters.jawSize;
				characterDna.mouthSize = parameters.mouthSize;
				characterDna.height = parameters.height;
			}

			GenerateCharacterRecipe (umaRecipe, parameters.gender == PlayerGender.Female ? m_femaleAvatarTemplate : m_maleAvatarTemplate);
			umaDynamicAvatar.Show ();
		}

		/// <summary>
		/// Reloads all template DNA values, overrides the nine chosen ones, then calls Dirty(true,
		/// false, false), which flags DNA as changed but not textures or meshes.
		/// </summary>
		void UpdateAvatarDNA (UMADynamicAvatar umaDynamicAvatar, CharacterCreationParameters parameters)
		{
			UMAData umaData = umaDynamicAvatar.umaData;
			UMAData.UMARecipe umaRecipe = umaData.umaRecipe;
			
			UMADnaHumanoid characterDna = umaRecipe.GetDna<UMADnaHumanoid> ();
			for (int i = 0; i < characterDna.Count; ++i)
				characterDna.SetValue (i, parameters.avatarDNA.humanoidDNA.GetValue (i));
			
			characterDna.breastSize = parameters.breastSize;
			characterDna.upperWeight = parameters.upperWeight;
			characterDna.lowerWeight = parameters.lowerWeight;
			characterDna.waist = parameters.waist;
			characterDna.noseSize = parameters.noseSize;
			characterDna.noseInclination = parameters.noseInclination;
			characterDna.jawsSize = parameters.jawSize;
			characterDna.mouthSize = parameters.mouthSize;
			characterDna.height = parameters.height;
			umaData.Dirty (true, false, false);
		}

		/// <summary>
		/// Builds the whole slot list from scratch. The body overlays go into the lookup first,
		/// keyed by the template's skin slot, so any slot inheriting from skin finds the body
		/// texture. The customization set and indices come from m_playerClass. The order of the
		/// RegisterSlotData calls sets the order of slotDataList and of overlays appended to shared
		/// lists.
		/// </summary>
		void GenerateCharacterRecipe (UMAData.UMARecipe umaRecipe, AvatarTemplate umaAvatarBaseSet)
		{
			List<SlotData> slotDataList = new List<SlotData> ();
			Dictionary<AvatarSlot, List<OverlayData>> overlayDataLookup = new Dictionary<AvatarSlot, List<OverlayData>> ();

			CharacterCustomizationSet customizationSet = GetCustomizationSetForPlayerClass (m_playerClass);
			CharacterCreationParameters parameters = GetParametersForPlayerClass (m_playerClass);

			List<OverlayData> bodyOverlays = new List<OverlayData> ();
			// Without a valid body type, the template's skin overlays are used instead. They are
			// recolored on copies with the body tone, or white when the tone index is out of
			// range.
			AvatarOverlay bodyTextureOverlay = customizationSet.GetBodyType (parameters.bodyType, parameters.bodyTone);
			if (bodyTextureOverlay != null)
				InstantiateOverlays (bodyOverlays, bodyTextureOverlay);
			else
			{
				Color bodyToneColor = customizationSet.GetBodyTone (parameters.bodyTone, Color.white);
				InstantiateOverlays (bodyOverlays, ChangeOverlayColor (umaAvatarBaseSet.skin.overlays, bodyToneColor, true));
			}
			overlayDataLookup.Add (umaAvatarBaseSet.skin, bodyOverlays);

			AvatarSlot hairMeshSlot;
			AvatarOverlay hairMeshOverlay;
			customizationSet.GetHair (parameters.hairType, parameters.hairColor, out hairMeshSlot, out hairMeshOverlay);

			AvatarSlot hairStubbleMeshSlot;
			AvatarOverlay hairStubbleMeshOverlay;
			customizationSet.GetHairStubble (parameters.hairType, parameters.hairColor, out hairStubbleMeshSlot, out hairStubbleMeshOverlay);

			AvatarSlot beardMeshSlot;
			AvatarOverlay beardMeshOverlay;
			customizationSet.GetBeard (parameters.beardType, parameters.beardColor, out beardMeshSlot, out beardMeshOverlay);

			AvatarSlot beardStubbleMeshSlot;
			AvatarOverlay beardStubbleMeshOverlay;
			customizationSet.GetBeardStubble (parameters.beardType, parameters.beardColor, out beardStubbleMeshSlot, out beardStubbleMeshOverlay);

			AvatarOverlay faceOverlay = customizationSet.GetFaceType (parameters.faceType, parameters.bodyTone);
			AvatarOverlay eyebrowsOverlay = customizationSet.GetEyebrows (parameters.eyebrows);
			AvatarOverlay faceMarkingsOverlay = customizationSet.GetFaceMarking (parameters.faceMarkings);

			// Each armor part falls back to the base template's bare body part when the set has
			// none. Shoulder pads have no fallback, and RegisterSlotData skips a null one.
			AvatarSlot torsoSlot = customizationSet.torso != null ? customizationSet.torso : umaAvatarBaseSet.torso;
			AvatarSlot glovesSlot = customizationSet.gloves != null ? customizationSet.gloves : umaAvatarBaseSet.hands;
			AvatarSlot bootsSlot = customizationSet.boots != null ? customizationSet.boots : umaAvatarBaseSet.feet;
			AvatarSlot trousersSlot = customizationSet.trousers != null ? customizationSet.trousers : umaAvatarBaseSet.legs;

			RegisterSlotData (slotDataList, overlayDataLookup, torsoSlot);
			RegisterSlotData (slotDataList, overlayDataLookup, glovesSlot);
			RegisterSlotData (slotDataList, overlayDataLookup, trousersSlot);
			RegisterSlotData (slotDataList, overlayDataLookup, bootsSlot);
			RegisterSlotData (slotDataList, overlayDataLookup, customizationSet.shoulderPads);

			// Hair, beard and stubble slots may be null from out-of-range indices;
			// RegisterSlotData then returns without adding anything.
			RegisterSlotData (slotDataList, overlayDataLookup, umaAvatarBaseSet.head, faceOverlay);
			RegisterSlotData (slotDataList, overlayDataLookup, hairStubbleMeshSlot, hairStubbleMeshOverlay);
			RegisterSlotData (slotDataList, overlayDataLookup, hairMeshSlot, hairMeshOverlay);
			RegisterSlotData (slotDataList, overlayDataLookup, beardStubbleMeshSlot, beardStubbleMeshOverlay);
			RegisterSlotData (slotDataList, overlayDataLookup, beardMeshSlot, beardMeshOverlay);
			RegisterSlotData (slotDataList, overlayDataLookup, umaAvatarBaseSet.eyebrows, eyebrowsOverlay);
			RegisterSlotData (slotDataList, overlayDataLookup, umaAvatarBaseSet.eyes);
			RegisterSlotData (slotDataList, overlayDataLookup, umaAvatarBaseSet.innerMouth);
			RegisterSlotData (slotDataList, overlayDataLookup, umaAvatarBaseSet.faceMarking, faceMarkingsOverlay);

			// Underwear has to be handled last.
			// Underwear display is dependant on what other clothing is selected.
			if (customizationSet.torso == null || customizationSet.trousers == null ||
				customizationSet.gloves == null || customizationSet.boots == null)
				RegisterSlotData (slotDataList, overlayDataLookup, umaAvatarBaseSet.underwear);

			// Replaces the recipe's slot array outright; nothing from the previous array is kept.
			umaRecipe.slotDataList = slotDataList.ToArray ();
		}

		/// <summary>
		/// A slot with an UMA mesh gets a new SlotData with a shared overlay list. A registered
		/// inheritOverlaysFrom source supplies its list; an unregistered source first gets a list
		/// of its own overlays and is registered; without a source, the slot registers its own
		/// list. The override, or the slot's own overlays, is then appended. A mesh-less slot adds
		/// no SlotData and only appends to an already registered source's list; otherwise it is
		/// ignored. One List instance is handed to every slot sharing a source.
		/// </summary>
		void RegisterSlotData (List<SlotData> slotDataList, Dictionary<AvatarSlot, List<OverlayData>> overlayDataLookup, AvatarSlot avatarSlotData, AvatarOverlay overlayOverride = null)
		{
			if (avatarSlotData == null)
				return;

			// Some UMA slots have overlays defined but do not represent any form of UMA mesh.
			// Their overlay data can be used by other slots.
			// This has the benefit of grouping custom overlays that can otherwise not be applied to a UMA slot
			// without having to add a separate UMA slot for each custom overlay.
			if (avatarSlotData.umaSlotData != null)
			{
				SlotData umaSlotData = new SlotData (avatarSlotData.umaSlotData);

				List<OverlayData> overlayDataList = null;
				if (avatarSlotData.inheritOverlaysFrom != null && overlayDataLookup.ContainsKey (avatarSlotData.inheritOverlaysFrom))
					overlayDataList = overlayDataLookup [avatarSlotData.inheritOverlaysFrom];
				else
				{
					overlayDataList = new List<OverlayData> ();

					if (avatarSlotData.inheritOverlaysFrom != null)
					{
						InstantiateOverlays (overlayDataList, avatarSlotData.inheritOverlaysFrom.overlays);
						overlayDataLookup.Add (avatarSlotData.inheritOverlaysFrom, overlayDataList);
					}
					else
						overlayDataLookup.Add (avatarSlotData, overlayDataList);
				}
				
				if (overlayOverride != null)
					InstantiateOverlays (overlayDataList, overlayOverride);
				else
					InstantiateOverlays (overlayDataList, avatarSlotData.overlays);

				umaSlotData.SetOverlayList (overlayDataList);
				slotDataList.Add (umaSlotData);
			}
			else
			{
				List<OverlayData> overlayDataList = null;
				if (avatarSlotData.inheritOverlaysFrom != null && overlayDataLookup.ContainsKey (avatarSlotData.inheritOverlaysFrom))
				{
					overlayDataList = overlayDataLookup [avatarSlotData.inheritOverlaysFrom];

					if (overlayOverride != null)
						InstantiateOverlays (overlayDataList, overlayOverride);
					else
						InstantiateOverlays (overlayDataList, avatarSlotData.overlays);
				}
			}
		}

		/// <summary>
		/// Skips null entries and ones without umaOverlay. Color-type overlays carry their color
		/// into the OverlayData, and any other type is set to white. params lets callers pass a
		/// single overlay or an array.
		/// </summary>
		void InstantiateOverlays (List<OverlayData> overlayList, params AvatarOverlay[] overlays)
		{
			foreach (AvatarOverlay overlay in overlays)
			{
				if (overlay == null || overlay.umaOverlay == null)
					continue;

				OverlayData overlayData = new OverlayData (overlay.umaOverlay);

				if (overlay.overlayType == AvatarOverlay.OverlayType.Color)
					overlayData.colorData.color = overlay.color;
				else
					overlayData.colorData.color = Color.white;

				overlayList.Add (overlayData);
			}
		}

		/// <summary>
		/// With keepOriginal, the recolor is done on what AvatarOverlay.Copy returns; otherwise the
		/// passed overlay itself is changed and returned.
		/// </summary>
		AvatarOverlay ChangeOverlayColor (AvatarOverlay overlay, Color color, bool keepOriginal)
		{
			if (overlay == null)
				return null;

			if (keepOriginal)
			{
				AvatarOverlay copiedOverlay = AvatarOverlay.Copy (overlay);
				copiedOverlay.overlayType = AvatarOverlay.OverlayType.Color;
				copiedOverlay.color = color;

				return copiedOverlay;
			}
			else
			{
				overlay.overlayType = AvatarOverlay.OverlayType.Color;
				overlay.color = color;
				return overlay;
			}
		}

		/// <summary>
		/// Array form: null gives an empty array. keepOriginals fills a new array with recolored
		/// copies; otherwise each element is recolored in place and the same array is returned.
		/// </summary>
		public AvatarOverlay[] ChangeOverlayColor (AvatarOverlay[] overlays, Color color, bool keepOriginals)
		{
			if (overlays == null)
				return new AvatarOverlay[] { };

			if (keepOriginals)
			{
				AvatarOverlay[] newOverlays = new AvatarOverlay[overlays.Length];

				for (int i = 0; i < newOverlays.Length; ++i)
				{
					newOverlays [i] = AvatarOverlay.Copy (overlays [i]);
					newOverlays [i].overlayType = AvatarOverlay.OverlayType.Color;
					newOverlays [i].color = color;
				}

				return newOverlays;
			}
			else
			{
				foreach (AvatarOverlay overlay in overlays)
				{
					overlay.overlayType = AvatarOverlay.OverlayType.Color;
					overlay.color = color;
				}

				return overlays;
			}
		}

		/// <summary>
		/// A click on the tab of the class already shown is ignored.
		/// </summary>
		void HandlePlayerClassTabClicked (PlayerClassTab tab)
		{
			if (tab.Content != m_playerClass)
				ShowPlayerClass (tab.Content);
		}

		/// <summary>
		/// Any class other than warrior or ranger maps to the mage; the two lookups below do the
		/// same.
		/// </summary>
		UMADynamicAvatar GetAvatarForPlayerClass (PlayerClassType playerClass)
		{
			if (playerClass == PlayerClassType.Warrior)
				return m_warriorAvatar;
			else if (playerClass == PlayerClassType.Ranger)
				return m_rangerAvatar;
			else
				return m_mageAvatar;
		}

		CharacterCreationParameters GetParametersForPlayerClass (PlayerClassType playerClass)
		{
			if (playerClass == PlayerClassType.Warrior)
				return m_warriorParameters;
			else if (playerClass == PlayerClassType.Ranger)
				return m_rangerParameters;
			else
				return m_mageParameters;
		}

		/// <summary>
		/// Picks the female set only when that class's gender is Female; every other value uses the
		/// male set.
		/// </summary>
		CharacterCustomizationSet GetCustomizationSetForPlayerClass (PlayerClassType playerClass)
		{
			if (playerClass == PlayerClassType.Warrior)
				return m_warriorParameters.gender == PlayerGender.Female ? m_femaleCustomization : m_maleCustomization;
			else if (playerClass == PlayerClassType.Ranger)
				return m_rangerParameters.gender == PlayerGender.Female ? m_femaleCustomization : m_maleCustomization;
			else
				return m_mageParameters.gender == PlayerGender.Female ? m_femaleCustomization : m_maleCustomization;
		}

		void SetAvatarActive (PlayerClassType playerClass, bool active)
		{
			if (playerClass == PlayerClassType.Warrior)
				m_warriorAvatar.gameObject.SetActive (active);
			else if (playerClass == PlayerClassType.Ranger)
				m_rangerAvatar.gameObject.SetActive (active);
			else
				m_mageAvatar.gameObject.SetActive (active);
		}

		/// <summary>
		/// Turns the height slider's value into a 0..1 fraction of its range. With range 0.4..0.6
		/// and value 0.55, (0.55 - 0.4) / 0.2 = 0.75, which places the close-up three quarters of
		/// the way from veryClose to close. The gender comes from the shown class's parameters.
		/// </summary>
		void UpdatePreview ()
		{
			if (m_playerClass == PlayerClassType.Warrior)
				m_previewCamera.SetPreview (m_warriorParameters.gender, m_fullBodyPreview, (m_sliders.height.value - m_sliders.height.minValue) / (m_sliders.height.maxValue - m_sliders.height.minValue));
			else if (m_playerClass == PlayerClassType.Ranger)
				m_previewCamera.SetPreview (m_rangerParameters.gender, m_fullBodyPreview, (m_sliders.height.value - m_sliders.height.minValue) / (m_sliders.height.maxValue - m_sliders.height.minValue));
			else
				m_previewCamera.SetPreview (m_mageParameters.gender, m_fullBodyPreview, (m_sliders.height.value - m_sliders.height.minValue) / (m_sliders.height.maxValue - m_sliders.height.minValue));
		}

		/// <summary>
		/// Each index slider spans 0 to the last array index, with a top of 0 when the array is
		/// empty; e.g. four body types give 0..3. Shape slider ranges are not touched here.
		/// </summary>
		void UpdateSliderRanges (CharacterCustomizationSet customizationSet)
		{
			m_sliders.bodyType.minValue = 0.0f;
			m_sliders.bodyType.maxValue = Mathf.Max (customizationSet.bodyTypes.Length - 1, 0);
			
			m_sliders.bodyTone.minValue = 0.0f;
			m_sliders.bodyTone.maxValue = Mathf.Max (customizationSet.bodyTones.Length - 1, 0);

			m_sliders.faceType.minValue = 0.0f;
			m_sliders.faceType.maxValue = Mathf.Max (customizationSet.faceTypes.Length - 1, 0);
			
			m_sliders.eyebrows.minValue = 0.0f;
			m_sliders.eyebrows.maxValue = Mathf.Max (customizationSet.eyebrows.Length - 1, 0);
			
			m_sliders.beardType.minValue = 0.0f;
			m_sliders.beardType.maxValue = Mathf.Max (customizationSet.beardTypes.Length - 1, 0);
			
			m_sliders.beardColor.minValue = 0.0f;
			m_sliders.beardColor.maxValue = Mathf.Max (customizationSet.beardColors.Length - 1, 0);
			
			m_sliders.hairColor.minValue = 0.0f;
			m_sliders.hairColor.maxValue = Mathf.Max (customizationSet.hairColors.Length - 1, 0);
			
			m_sliders.hairType.minValue = 0.0f;
			m_sliders.hairType.maxValue = Mathf.Max (customizationSet.hairTypes.Length - 1, 0);
			
			m_sliders.faceMarkings.minValue = 0.0f;
			m_sliders.faceMarkings.maxValue = Mathf.Max (customizationSet.faceMarkings.Length - 1, 0);

			// A slider with one choice or less is hidden, and shown again when there are more.
			m_sliders.bodyType.transform.parent.gameObject.SetActive (customizationSet.bodyTypes.Length > 1);
			
			m_sliders.faceType.transform.parent.gameObject.SetActive (customizationSet.faceTypes.Length > 1);
		}

		/// <summary>
		/// Copies every parameter into its slider; callers hold m_allowExternalUpdates false around
		/// this so the writes do not flow back.
		/// </summary>
		void UpdateSliderValues (CharacterCreationParameters parameters)
		{
			m_sliders.bodyType.value = parameters.bodyType;
			m_sliders.bodyTone.value = parameters.bodyTone;
			m_sliders.faceType.value = parameters.faceType;
			m_sliders.eyebrows.value = parameters.eyebrows;
			m_sliders.faceMarkings.value = parameters.faceMarkings;
			m_sliders.hairType.value = parameters.hairType;
			m_sliders.hairColor.value = parameters.hairColor;
			m_sliders.beardType.value = parameters.beardType;
			m_sliders.beardColor.value = parameters.beardColor;

			m_sliders.breastSize.value = parameters.breastSize;
			m_sliders.upperWeight.value = parameters.upperWeight;
			m_sliders.lowerWeight.value = parameters.lowerWeight;
			m_sliders.waist.value = parameters.waist;
			m_sliders.noseSize.value = parameters.noseSize;
			m_sliders.noseInclination.value = parameters.noseInclination;
			m_sliders.jawSize.value = parameters.jawSize;
			m_sliders.mouthSize.value = parameters.mouthSize;
			m_sliders.height.value = parameters.height;
		}

		/// <summary>
		/// Converts indices into resource paths using the set for the saved gender, saving null for
		/// a missing entry. Body tone defaults to white, and hair and beard colors to black. Hair
		/// and beard fields are filled only when the index found an entry. The record is stored in
		/// SaveSystem.Session under the class.
		/// </summary>
		void SaveCharacterCustomization (PlayerClassType playerClass, CharacterCreationParameters parameters)
		{
			CharacterCustomizationSet customizationSet = parameters.gender == PlayerGender.Female ? m_femaleCustomization : m_maleCustomization;

			AvatarOverlay bodyTypeOverlay = Utility.GetArrayElementAtOrDefault (customizationSet.bodyTypes, parameters.bodyType, null);
			AvatarOverlay faceTypeOverlay = Utility.GetArrayElementAtOrDefault (customizationSet.faceTypes, parameters.faceType, null);
			AvatarOverlay faceMarkingsOverlay = Utility.GetArrayElementAtOrDefault (customizationSet.faceMarkings, parameters.faceMarkings, null);
			AvatarOverlay eyebrowsOverlay = Utility.GetArrayElementAtOrDefault (customizationSet.eyebrows, parameters.eyebrows, null);
			AvatarHair hairOverlay = Utility.GetArrayElementAtOrDefault (customizationSet.hairTypes, parameters.hairType, null);
			AvatarHair beardOverlay = Utility.GetArrayElementAtOrDefault (customizationSet.beardTypes, parameters.beardType, null);

			// The eyebrow color is read from the stored eyebrows entry itself, with black when no
			// entry was found.
			Color eyebrowsColorOverlay = eyebrowsOverlay != null ? eyebrowsOverlay.color : Color.black;

			CustomizationSaveData customizationSaveData = new CustomizationSaveData ();
			customizationSaveData.gender = parameters.gender;
			customizationSaveData.bodyTextureResource = bodyTypeOverlay != null ? bodyTypeOverlay.ResourcePath : null;
			customizationSaveData.faceTextureResource = faceTypeOverlay != null ? faceTypeOverlay.ResourcePath : null;
			customizationSaveData.faceMarkingsResource = faceMarkingsOverlay != null ? faceMarkingsOverlay.ResourcePath : null;
			customizationSaveData.eyebrowTextureResource = eyebrowsOverlay != null ? eyebrowsOverlay.ResourcePath : null;
			customizationSaveData.eyebrowsColor = eyebrowsColorOverlay;
			customizationSaveData.bodyTone = customizationSet.GetBodyTone (parameters.bodyTone, Color.white);
			customizationSaveData.hairColor = customizationSet.GetHairColor (parameters.hairColor, Color.black);
			customizationSaveData.beardColor = customizationSet.GetBeardColor (parameters.beardColor, Color.black);

			if (hairOverlay != null)
			{
				customizationSaveData.hairMeshResource = hairOverlay.hairSlot != null ? hairOverlay.hairSlot.ResourcePath : null;
				customizationSaveData.hairTextureResource = hairOverlay.hairOverlay != null ? hairOverlay.hairOverlay.ResourcePath : null;
				customizationSaveData.hairStubbleMeshResource = hairOverlay.stubbleSlot != null ? hairOverlay.stubbleSlot.ResourcePath : null;
				customizationSaveData.hairStubbleTextureResource = hairOverlay.stubbleOverlay != null ? hairOverlay.stubbleOverlay.ResourcePath : null;
			}

			if (beardOverlay != null)
			{
				customizationSaveData.beardMeshResource = beardOverlay.hairSlot != null ? beardOverlay.hairSlot.ResourcePath : null;
				customizationSaveData.beardTextureResource = beardOverlay.hairOverlay != null ? beardOverlay.hairOverlay.ResourcePath : null;
				customizationSaveData.beardStubbleMeshResource = beardOverlay.stubbleSlot != null ? beardOverlay.stubbleSlot.ResourcePath : null;
				customizationSaveData.beardStubbleTextureResource = beardOverlay.stubbleOverlay != null ? beardOverlay.stubbleOverlay.ResourcePath : null;
			}

			customizationSaveData.breastSize = parameters.breastSize;
			customizationSaveData.upperBodyWeight = parameters.upperWeight;
			customizationSaveData.lowerBodyWeight = parameters.lowerWeight;
			customizationSaveData.waistSize = parameters.waist;
			customizationSaveData.noseSize = parameters.noseSize;
			customizationSaveData.noseInclination = parameters.noseInclination;
			customizationSaveData.jawSize = parameters.jawSize;
			customizationSaveData.mouthSize = parameters.mouthSize;
			customizationSaveData.height = parameters.height;

			SaveSystem.Session.SetCustomization (playerClass, customizationSaveData);
		}
	}

}
