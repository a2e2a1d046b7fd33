// Issue 12's scene, the first one: the character creation screen as its scene file holds it, with the avatar assets
// (templates, slots, overlays: blank placeholders) registered under their Resources paths. Paths for the click
// command: Creation/Next and Creation/Previous switch class (Creation/<Class>Tab too), Creation/Finish stores the
// three looks and loads the Main scene, Creation/Quit goes back to the main menu (not in the example). The gender
// comes from a control sending an int: `send Creation OnGenderChanged 1` makes the shown class female. Which class
// is shown is logged, and the looks in the session when the Main scene loads. A slider is dragged by setting its
// value: `send Creation/hairType/Slider set_value 2.0` (with a decimal point). The Main scene's player wears the looks
// on the same templates.
using System.Linq;
using Beldavik.Customization;
using Beldavik.Saving;
using Beldavik.UI;
using UMA;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class CustomizationScene
{
    public const string Name = "CharacterCreation";

    public static void Build()
    {
        var root = Ui<RectTransform>("Creation", null, false).gameObject;
        var screen = root.AddComponent<UICharacterCreationScreen>();

        // The sliders, each under its own labelled row; the index sliders change the pieces, the others the DNA.
        var sliders = new CharacterCreationSliders();
        var fields = typeof(CharacterCreationSliders).GetFields();
        for (int i = 0; i < fields.Length; i++)
        {
            Slider slider = Ui<Slider>("Slider", Ui<RectTransform>(fields[i].Name, root.transform));
            slider.wholeNumbers = i < 9;
            if (i < 9) slider.onValueChanged.AddListener(value => screen.OnBodyChanged());
            else slider.onValueChanged.AddListener(value => screen.OnDNAChanged());
            fields[i].SetValue(sliders, slider);
        }

        PlayerClassType[] types = { PlayerClassType.Warrior, PlayerClassType.Ranger, PlayerClassType.Mage };
        var tabs = new PlayerClassTab[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            var tab = Ui<RectTransform>(types[i] + "Tab", root.transform);
            Ui<Text>("Text", tab).text = types[i].ToString();
            tabs[i] = tab.gameObject.AddComponent<PlayerClassTab>();
            Inspector.Set(tabs[i], "m_content", types[i]);
            tabs[i].Clicked += t => Debug.Log("Character creation: " + t.Content + " tab");
        }

        Button next = Ui<Button>("Next", root.transform), previous = Ui<Button>("Previous", root.transform), finish = Ui<Button>("Finish", root.transform);
        next.onClick.AddListener(screen.ShowNextPlayerClass);
        previous.onClick.AddListener(screen.ShowPreviousPlayerClass);
        finish.onClick.AddListener(screen.OnCharacterCreationFinished);
        Ui<Button>("Quit", root.transform).onClick.AddListener(screen.OnCharacterCreationQuit);
        var pad = Ui<CharacterPreviewTouchPad>("TouchPad", root.transform);
        ((RectTransform)pad.transform).sizeDelta = new Vector2(400f, 600f);

        var camera = new GameObject("PreviewCamera");
        camera.AddComponent<Camera>();
        var preview = camera.AddComponent<CharacterPreviewCamera>();
        Inspector.Set(preview, "m_malePreview", PreviewSet("Male", 1.8f));
        Inspector.Set(preview, "m_femalePreview", PreviewSet("Female", 1.65f));

        Inspector.Set(screen, "m_firstGameScene", "Main");
        Inspector.Set(screen, "m_mainMenuScene", "MainMenu");
        Inspector.Set(screen, "m_previewCamera", preview);
        Inspector.Set(screen, "m_avatarPosition", new GameObject("AvatarPosition").transform);
        Inspector.Set(screen, "m_maleAvatarPrefab", Prefab("Prefabs/MaleAvatar"));
        Inspector.Set(screen, "m_femaleAvatarPrefab", Prefab("Prefabs/FemaleAvatar"));
        Inspector.Set(screen, "m_maleAvatarTemplate", Template("Male"));
        Inspector.Set(screen, "m_femaleAvatarTemplate", Template("Female"));
        Inspector.Set(screen, "m_umaGenerator", new GameObject("UMAGenerator").AddComponent<UMAGeneratorBase>());
        Inspector.Set(screen, "m_nextPlayerClassButton", next);
        Inspector.Set(screen, "m_previousPlayerClassButton", previous);
        Inspector.Set(screen, "m_finishButton", finish);
        Inspector.Set(screen, "m_touchPad", pad);
        Inspector.Set(screen, "m_sliders", sliders);
        Inspector.Set(screen, "m_tabs", tabs);
        Inspector.Set(screen, "m_maleCustomization", Customization("Male", 4, 3));
        Inspector.Set(screen, "m_femaleCustomization", Customization("Female", 5, 0));

        foreach (Button button in new[] { next, previous })
            button.onClick.AddListener(() => Debug.Log("Character creation: " + Shown() + " shown"));
        SceneManager.sceneLoaded += ReportLooks;

        root.SetActive(true);
        Debug.Log("Character creation ready: " + types.Length + " classes, " + fields.Length + " sliders");
    }

    /// <summary>The class whose avatar is visible.</summary>
    static string Shown()
    {
        var avatars = GameObject.Find("AvatarPosition");
        Transform shown = avatars != null ? avatars.transform.Cast<Transform>().FirstOrDefault(t => t.gameObject.activeSelf) : null;
        return shown != null ? shown.name : "none";
    }

    /// <summary>What Finish left in the session, once the game scene is there.</summary>
    static void ReportLooks(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "Main" || SaveSystem.Session.playerStorage == null) return;
        SceneManager.sceneLoaded -= ReportLooks;
        foreach (var look in SaveSystem.Session.playerStorage.customizations)
            Debug.Log("Saved look of the " + look.Key + ": " + look.Value.gender + ", body " + look.Value.bodyTextureResource
                + ", hair " + look.Value.hairMeshResource + ", beard " + (look.Value.beardMeshResource ?? "none") + ", height " + look.Value.height);
    }

    static CharacterPreviewCamera.PreviewSet PreviewSet(string gender, float eyes)
    {
        Transform Point(string name, float y, float z)
        {
            var point = new GameObject(gender + name).transform;
            point.position = new Vector3(0f, y, z);
            return point;
        }
        return new CharacterPreviewCamera.PreviewSet { far = Point("Far", 1f, -4f), close = Point("Close", eyes, -1.5f), veryClose = Point("VeryClose", eyes * 0.9f, -0.8f) };
    }

    /// <summary>The race, default proportions, skin and bare body of one gender.</summary>
    internal static AvatarTemplate Template(string gender)
    {
        var template = ScriptableObject.CreateInstance<AvatarTemplate>();
        template.name = gender + "Template";
        template.race = ScriptableObject.CreateInstance<RaceData>();
        template.race.name = "Human" + gender;
        template.dna.humanoidDNA.height = gender == "Male" ? 0.55f : 0.45f;
        template.skin = Slot(gender + "Skin", null, false, Overlay(gender + "SkinTexture"));
        template.torso = Slot(gender + "Torso", template.skin);
        template.hands = Slot(gender + "Hands", template.skin);
        template.legs = Slot(gender + "Legs", template.skin);
        template.feet = Slot(gender + "Feet", template.skin);
        template.underwear = Slot(gender + "Underwear", null, true, Overlay(gender + "UnderwearTexture"));
        template.head = Slot(gender + "Head", null, true, Overlay(gender + "HeadTexture"));
        template.eyes = Slot(gender + "Eyes", null, true, Overlay(gender + "EyesTexture"));
        template.innerMouth = Slot(gender + "InnerMouth", null, true, Overlay(gender + "InnerMouthTexture"));
        template.eyebrows = Slot(gender + "Eyebrows", null, true, Overlay(gender + "EyebrowsTexture"));
        template.faceMarking = Slot(gender + "FaceMarking", template.head, false);
        return template;
    }

    /// <summary>The pieces and palettes offered for one gender, and its armour (none: the bare body shows).</summary>
    static CharacterCustomizationSet Customization(string gender, int hairs, int beards)
    {
        return new CharacterCustomizationSet
        {
            bodyTypes = Overlays(gender + "Body", 2),
            faceTypes = Overlays(gender + "Face", 3),
            faceMarkings = Overlays(gender + "FaceMarking", 2),
            eyebrows = Overlays(gender + "Eyebrows", 2),
            hairTypes = Enumerable.Range(0, hairs).Select(i => Hair(gender + "Hair" + i)).ToArray(),
            beardTypes = Enumerable.Range(0, beards).Select(i => Hair(gender + "Beard" + i)).ToArray(),
            bodyTones = new[] { new Color(1f, 0.87f, 0.77f), new Color(0.78f, 0.58f, 0.44f), new Color(0.45f, 0.3f, 0.2f) },
            hairColors = new[] { Color.black, new Color(0.45f, 0.3f, 0.15f), new Color(0.9f, 0.8f, 0.5f) },
            beardColors = new[] { Color.black, new Color(0.45f, 0.3f, 0.15f), Color.gray },
        };
    }

    static AvatarHair Hair(string name)
    {
        return new AvatarHair { hairSlot = Slot(name, null, true), hairOverlay = Overlay(name + "Texture"), stubbleSlot = Slot(name + "Stubble", null, true), stubbleOverlay = Overlay(name + "StubbleTexture") };
    }

    static AvatarOverlay[] Overlays(string name, int count)
    {
        return Enumerable.Range(0, count).Select(i => Overlay(name + i + "Texture")).ToArray();
    }

    /// <summary>A blank UMA overlay asset under Resources/UMA/Overlays, and the game's overlay that names it.</summary>
    static AvatarOverlay Overlay(string name)
    {
        string path = "UMA/Overlays/" + name;
        var asset = ScriptableObject.CreateInstance<OverlayDataAsset>();
        asset.name = name;
        Resources.Register(path, asset);
        var overlay = new AvatarOverlay { umaOverlay = asset };
        Inspector.Set(overlay, "m_resourcePath", path);
        return overlay;
    }

    /// <summary>A slot asset under Resources/Avatar/Slots, with a blank UMA slot when it has a mesh.</summary>
    static AvatarSlot Slot(string name, AvatarSlot inheritOverlaysFrom, bool mesh = true, params AvatarOverlay[] overlays)
    {
        string path = "Avatar/Slots/" + name;
        var slot = ScriptableObject.CreateInstance<AvatarSlot>();
        slot.name = name;
        if (mesh)
        {
            slot.umaSlotData = ScriptableObject.CreateInstance<SlotDataAsset>();
            slot.umaSlotData.name = name;
        }
        slot.inheritOverlaysFrom = inheritOverlaysFrom;
        slot.overlays = overlays;
        Inspector.Set(slot, "m_resourcePath", path);
        Resources.Register(path, slot);
        return slot;
    }

    static GameObject Prefab(string path)
    {
        var prefab = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        Resources.Register(path, prefab);
        return prefab;
    }

    /// <summary>A new UI object (with a RectTransform) holding one component, so that its fields are set before Awake runs.</summary>
    static T Ui<T>(string name, Component parent, bool active = true) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return typeof(T) == typeof(RectTransform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }
}
