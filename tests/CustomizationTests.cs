/*
 * Drives the character-creation screen, the run-time avatar generator, class looks loaded from
 * saves, and the lip-sync and jaw helpers through a simulated engine, with each test building its
 * objects by hand and then stepping frames. OpenScreen wires a UICharacterCreationScreen to
 * sliders, buttons, a tab, a touch pad and a preview camera by setting its private fields through
 * Inspector.Set. It also registers prefabs, slots and overlays with Resources under the paths that
 * the screen and saved looks load them by. Template, Slot, Overlay and Hair build UMA assets whose
 * names encode gender and part, so assertions can read a built recipe back as a string of slot
 * names.
 */
using System.Collections.Generic;
using System.Linq;
using Beldavik.Customization;
using Beldavik.Saving;
using Beldavik.UI;
using CrazyMinnow.SALSA;
using CrazyMinnow.SALSA.UMA;
using DarkTonic.MasterAudio;
using UMA;
using UMA.Assets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static ControllerTests;

/// <summary>Issue 12: character creation, avatars built at run time, saved looks, lip-sync.</summary>
public class CustomizationTests
{
    /// <summary>
    /// One simulated frame in seconds; the drag test's expected yaw assumes each stepped frame
    /// advances time by exactly this amount.
    /// </summary>
    const float Dt = 1f / 30f;

    /// <summary>
    /// Runs before every test: Engine.Reset drops objects and registrations left by earlier tests,
    /// and clearing playerStorage means no test starts with saved customizations.
    /// </summary>
    public CustomizationTests()
    {
        Engine.Reset();
        SaveSystem.Session.playerStorage = null;
    }

    /// <summary>
    /// Creates a UI-style object with a RectTransform and parents it with local values kept; a
    /// child made under an inactive root stays inactive in the hierarchy until the root is
    /// activated, which OpenScreen relies on to wire fields before the screen wakes.
    /// </summary>
    static GameObject Go(string name, Component parent = null, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The UMA asset is named name and registered under Overlays/name, and m_resourcePath is set to
    /// the same path, so a saved look holding that path loads back this asset (the Finish test
    /// expects Overlays/MBody0).
    /// </summary>
    static AvatarOverlay Overlay(string name)
    {
        var overlay = new AvatarOverlay { umaOverlay = ScriptableObject.CreateInstance<OverlayDataAsset>() };
        Resources.Register("Overlays/" + (overlay.umaOverlay.name = name), overlay.umaOverlay);
        Inspector.Set(overlay, "m_resourcePath", "Overlays/" + name);
        return overlay;
    }

    /// <summary>
    /// Numbered overlays, e.g. Overlays("MBody", 2) gives MBody0 and MBody1.
    /// </summary>
    static AvatarOverlay[] Overlays(string name, int n) => Enumerable.Range(0, n).Select(i => Overlay(name + i)).ToArray();

    /// <summary>
    /// Registers the slot under Slots/name; with mesh false it gets no SlotDataAsset, as for a
    /// template's skin, which only carries overlays for the slots that inherit from it.
    /// </summary>
    static AvatarSlot Slot(string name, AvatarSlot inherit = null, bool mesh = true)
    {
        var slot = ScriptableObject.CreateInstance<AvatarSlot>();
        if (mesh) (slot.umaSlotData = ScriptableObject.CreateInstance<SlotDataAsset>()).name = name;
        slot.inheritOverlaysFrom = inherit;
        Inspector.Set(slot, "m_resourcePath", "Slots/" + name);
        Resources.Register("Slots/" + name, slot);
        return slot;
    }

    /// <summary>
    /// A hair or beard choice: mesh and overlay are named name and the stubble pair nameStubble,
    /// which is why built recipes list both, e.g. MHair1Stubble MHair1.
    /// </summary>
    static AvatarHair Hair(string name) => new AvatarHair { hairSlot = Slot(name), hairOverlay = Overlay(name), stubbleSlot = Slot(name + "Stubble"), stubbleOverlay = Overlay(name + "Stubble") };

    /// <summary>
    /// Builds a template for race g ("M" or "F"), whose part slots are named g plus the part, e.g.
    /// Mtorso. Torso, hands, legs and feet inherit the skin's overlay gSkin, so a torso with no
    /// body type chosen wears MSkin. The height DNA is 0.6 for males and 0.4 for females, the
    /// values that the slider and look assertions expect.
    /// </summary>
    static AvatarTemplate Template(string g)
    {
        var t = ScriptableObject.CreateInstance<AvatarTemplate>();
        (t.race = ScriptableObject.CreateInstance<RaceData>()).name = g;
        (t.skin = Slot(g + "Skin", null, false)).overlays = new[] { Overlay(g + "Skin") };
        string[] parts = { "torso", "hands", "legs", "feet", "underwear", "head", "eyes" };
        // Each part is set by reflection on the public field of the same name, so every entry must
        // match a field of AvatarTemplate; the first four inherit the skin.
        for (int i = 0; i < parts.Length; i++) typeof(AvatarTemplate).GetField(parts[i]).SetValue(t, Slot(g + parts[i], i < 4 ? t.skin : null));
        t.dna.humanoidDNA.height = g == "M" ? 0.6f : 0.4f;
        return t;
    }

    /// <summary>
    /// Objects built by OpenScreen and shared by the helpers and assertions of one test.
    /// </summary>
    UICharacterCreationScreen ui;
    /// <summary>
    /// OpenScreen fills each public field of this holder with a Slider, in the order of the
    /// holder's fields.
    /// </summary>
    CharacterCreationSliders sliders = new CharacterCreationSliders();
    Button[] buttons;
    PlayerClassTab tab;
    Transform avatars, cam;
    Transform[] points;
    CharacterPreviewTouchPad pad;

    /// <summary>
    /// Finds a class's avatar among the children of the avatar position by its name, avatar_ plus
    /// the lower-case class.
    /// </summary>
    UMADynamicAvatar Avatar(string c) => avatars.Find("avatar_" + c).GetComponent<UMADynamicAvatar>();
    /// <summary>
    /// Whether Next, Previous and Finish are active, in that order.
    /// </summary>
    bool[] Shown() => buttons.Select(b => b.gameObject.activeSelf).ToArray();

    /// <summary>The screen as its scene holds it, after its first frame.</summary>
    void OpenScreen(int femaleBodies = 2)
    {
        // The root starts inactive so every private field can be set before the screen's component
        // wakes on activation.
        var root = Go("Creation", null, false);
        ui = root.AddComponent<UICharacterCreationScreen>();
        var fields = typeof(CharacterCreationSliders).GetFields();
        for (int i = 0; i < fields.Length; i++)
        {
            var slider = Go("Slider", Go(fields[i].Name, root.transform).transform).AddComponent<Slider>();
            // The first nine sliders report body changes, which rebuild the avatar; the rest
            // report DNA changes, which only edit the recipe's DNA, as the noseSize check shows.
            // Each slider sits under a row named after its field, and that row is what gets
            // hidden.
            UnityEngine.Events.UnityAction changed = i < 9 ? ui.OnBodyChanged : ui.OnDNAChanged;
            slider.onValueChanged.AddListener(_ => changed());
            fields[i].SetValue(sliders, slider);
        }
        // The tab is added while inactive, so it wakes only after its Text child exists.
        var tabObject = Go("WarriorTab", root.transform, false);
        Go("Text", tabObject.transform).AddComponent<Text>();
        tab = tabObject.AddComponent<PlayerClassTab>();
        tabObject.SetActive(true);
        // Previous gets no listener, so tests only move forward with Next and return through the
        // tab.
        buttons = new[] { "Next", "Previous", "Finish" }.Select(n => Go(n, root.transform).AddComponent<Button>()).ToArray();
        buttons[0].onClick.AddListener(ui.ShowNextPlayerClass);
        buttons[2].onClick.AddListener(ui.OnCharacterCreationFinished);
        ((RectTransform)(pad = Go("Pad", root.transform).AddComponent<CharacterPreviewTouchPad>()).transform).sizeDelta = new Vector2(200f, 200f);
        var camera = Go("Camera").AddComponent<CharacterPreviewCamera>();
        cam = camera.transform;
        // Three preview points at height 1.5: far at z -5, close at z -2 and very close at z -1.
        points = new[] { -5f, -2f, -1f }.Select(z => { var t = Go("Point").transform; t.position = new Vector3(0f, 1.5f, z); return t; }).ToArray();
        var set = new Dictionary<string, object> { ["m_firstGameScene"] = "World", ["m_mainMenuScene"] = "Menu", ["m_previewCamera"] = camera,
            ["m_avatarPosition"] = avatars = Go("Avatars").transform, ["m_nextPlayerClassButton"] = buttons[0], ["m_previousPlayerClassButton"] = buttons[1],
            ["m_finishButton"] = buttons[2], ["m_touchPad"] = pad, ["m_sliders"] = sliders, ["m_tabs"] = new[] { tab } };
        // Per gender, a prefab registered under Avatars/M or Avatars/F, a template and a
        // customization set are added; females get femaleBodies body types, three hairs and no
        // beards, males two of each.
        foreach (string g in new[] { "male", "female" })
        {
            string G = g == "male" ? "M" : "F";
            // The assignment stores the prefab in set and yields it, so the same object is both
            // registered and given to the screen.
            Resources.Register("Avatars/" + G, (GameObject)(set["m_" + g + "AvatarPrefab"] = new GameObject(G)));
            set["m_" + g + "AvatarTemplate"] = Template(G);
            // One face overlay serves as face type, marking and eyebrow, so a saved face marking
            // reads MFace0.
            var face = Overlays(G + "Face", 1);
            set["m_" + g + "Customization"] = new CharacterCustomizationSet
            {
                bodyTypes = Overlays(G + "Body", G == "M" ? 2 : femaleBodies), faceTypes = face, faceMarkings = face, eyebrows = face,
                hairTypes = Enumerable.Range(0, G == "M" ? 2 : 3).Select(i => Hair(G + "Hair" + i)).ToArray(),
                beardTypes = G == "M" ? new[] { Hair("Beard0"), Hair("Beard1") } : new AvatarHair[0],
                bodyTones = new[] { Color.white }, hairColors = new[] { Color.black, Color.red }, beardColors = new[] { Color.gray, Color.yellow }
            };
            Inspector.Set(camera, "m_" + g + "Preview", new CharacterPreviewCamera.PreviewSet { far = points[0], close = points[1], veryClose = points[2] });
        }
        // All fields go in while the root is inactive; activation then wakes the screen, and one
        // frame lets it build its first avatars.
        foreach (var field in set) Inspector.Set(ui, field.Key, field.Value);
        root.SetActive(true);
        Steps(1);
    }

    /// <summary>
    /// Names of a built recipe's slot assets in recipe order, separated by spaces.
    /// </summary>
    static string Slots(UMADynamicAvatar avatar) => string.Join(" ", avatar.umaData.umaRecipe.slotDataList.Select(slot => slot.asset.name));

    /// <summary>
    /// First overlay of the recipe slot with this name; First throws if the recipe has no such
    /// slot.
    /// </summary>
    static OverlayData OverlayOf(UMADynamicAvatar avatar, string slot) => avatar.umaData.umaRecipe.slotDataList.First(x => x.asset.name == slot).GetOverlay(0);

    [Fact]
    public void TheScreenShowsOneClassAtATimeAndEachKeepsItsChoices()
    {
        OpenScreen();
        Assert.True(Avatar("warrior").gameObject.activeSelf && !Avatar("ranger").gameObject.activeSelf && !Avatar("mage").gameObject.activeSelf);
        Assert.Equal(new[] { true, false, false }, Shown());
        // The warrior's hair choice must survive switching away and back.
        sliders.hairType.value = 1;

        // Next shows the ranger with fresh sliders; a second Next reaches the last class, hiding
        // Next and showing Finish.
        buttons[0].onClick.Invoke();
        Assert.True(Avatar("ranger").gameObject.activeSelf && !Avatar("warrior").gameObject.activeSelf);
        Assert.Equal(new[] { true, true, false }, Shown());
        Assert.Equal(0f, sliders.hairType.value);
        buttons[0].onClick.Invoke();
        Assert.Equal(new[] { false, true, true }, Shown());

        // The tab brings back the warrior with its hairType of 1.
        tab.OnPointerDown(null);
        Assert.True(Avatar("warrior").gameObject.activeSelf);
        Assert.Equal(1f, sliders.hairType.value);
    }

    [Fact]
    public void GenderAndAppearanceSlidersRebuildTheAvatarAndBodySlidersOnlyItsDna()
    {
        OpenScreen();
        UMADynamicAvatar male = Avatar("warrior");
        // The hair slider picks MHair1 and the color slider the second hair color, red.
        sliders.hairType.value = sliders.hairColor.value = 1;
        Assert.Equal(Color.red, OverlayOf(male, "MHair1").colorData.color);
        Assert.Equal("MBody0", OverlayOf(male, "Mtorso").asset.name);
        // Keeping the array proves that a DNA slider edits the recipe without a rebuild.
        SlotData[] slots = male.umaData.umaRecipe.slotDataList;
        sliders.noseSize.value = 0.8f;
        Assert.Same(slots, male.umaData.umaRecipe.slotDataList);
        Assert.Equal(0.8f, male.umaData.umaRecipe.GetDna<UMADnaHumanoid>().noseSize);

        // Switching gender destroys the old avatar and builds a female one; sliders reset to the
        // female set: hair 0 of max 2 (three hairs), height 0.4 from the F template, and the beard
        // row hidden.
        ui.OnGenderChanged((int)PlayerGender.Female);
        Steps(1);
        Assert.True(male == null);
        Assert.Equal("F", Avatar("warrior").umaData.umaRecipe.raceData.name);
        Assert.Equal(new[] { 0f, 2f, 0.4f }, new[] { sliders.hairType.value, sliders.hairType.maxValue, sliders.height.value });
        Assert.False(sliders.beardType.transform.parent.gameObject.activeSelf);
    }

    [Fact]
    public void ABodyTypeRowHiddenForOneChoiceShowsAgainForMore()
    {
        // With one female body type the body row hides, and it shows again for the male's two.
        OpenScreen(femaleBodies: 1);
        GameObject row = sliders.bodyType.transform.parent.gameObject;
        ui.OnGenderChanged((int)PlayerGender.Female);
        Steps(1);
        Assert.False(row.activeSelf);
        ui.OnGenderChanged((int)PlayerGender.Male);
        Steps(1);
        Assert.True(row.activeSelf);
    }

    [Fact]
    public void ThePreviewFramesBodyOrFaceAndDraggingTurnsTheAvatars()
    {
        OpenScreen();
        // Face mode puts the camera 60 percent of the way from very close (z -1) to close (z -2),
        // at z -1.6; body mode uses the far point.
        ui.SetCharacterPreviewMode(false);
        Assert.Equal(Vector3.Lerp(points[2].position, points[1].position, 0.6f), cam.position);
        ui.SetCharacterPreviewMode(true);
        Assert.Equal(points[0].position, cam.position);

        // A 15-pixel drag to the right turns all three avatars; after one frame the yaw is -15 ×
        // Dt = -0.5, read back as 359.5, and releasing the pad stops further turning.
        pad.OnPointerDown(new PointerEventData(null) { position = new Vector2(10f, 0f) });
        pad.OnDrag(new PointerEventData(null) { position = new Vector2(25f, 4f) });
        Steps(1);
        pad.OnPointerUp(null);
        Steps(1);
        Assert.All(new[] { "warrior", "ranger", "mage" }, c => Assert.Equal(360f - 15f * Dt, Avatar(c).transform.eulerAngles.y, 3));
    }

    [Fact]
    public void FinishStoresEachClassLookWhichLoadsBackAndQuitGoesToTheMenu()
    {
        // Both scenes are registered with empty loaders, so loading one only changes the active
        // scene name.
        SceneManager.Register("World", () => { });
        SceneManager.Register("Menu", () => { });
        OpenScreen();
        // Warrior: male with Beard1 in yellow; then Next, the ranger turns female with default
        // FHair0, Next again leaves the mage male, and Finish saves all three.
        sliders.beardType.value = sliders.beardColor.value = 1;
        buttons[0].onClick.Invoke();
        ui.OnGenderChanged((int)PlayerGender.Female);
        buttons[0].onClick.Invoke();
        buttons[2].onClick.Invoke();
        Steps(3);

        // Saved looks are keyed by class and hold resource paths, which PlayerCustomization
        // resolves back to the registered overlays.
        var looks = SaveSystem.Session.playerStorage.customizations;
        CustomizationSaveData warrior = looks[PlayerClassType.Warrior];
        Assert.Equal(new[] { PlayerGender.Male, PlayerGender.Female, PlayerGender.Male }, looks.Values.Select(l => l.gender));
        Assert.Equal("Overlays/MBody0 Slots/Beard1 Slots/FHair0", warrior.bodyTextureResource + " " + warrior.beardMeshResource + " " + looks[PlayerClassType.Ranger].hairMeshResource);
        Assert.Equal("World", SceneManager.GetActiveScene().name);
        var look = new PlayerCustomization(warrior);
        Assert.Equal("MBody0 MFace0 Beard1", look.bodyType[0].umaOverlay.name + " " + look.faceMarkings[0].umaOverlay.name + " " + look.beardOverlay[0].umaOverlay.name);
        Assert.Equal(Color.yellow, look.beardOverlay[0].color);

        // A second screen's Quit loads the menu scene instead.
        OpenScreen();
        ui.OnCharacterCreationQuit();
        Steps(3);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ARecipeBuildsItsAvatarAndRaisesCreatedThenUpdated()
    {
        Go("Context").AddComponent<AvatarGeneratorContext>();
        var recipe = ScriptableObject.CreateInstance<AvatarRecipe>();
        recipe.avatarTemplate = Template("M");
        recipe.hair = Hair("Hair");
        recipe.helmet = Slot("Helmet");
        recipe.legs = Slot("Trousers");
        // The NPC stays inactive until its generator, sync component and Salsa3D are in place and
        // both events are subscribed.
        var npc = Go("Npc", null, false);
        var generator = npc.AddComponent<RuntimeAvatarGenerator>();
        Inspector.Set(generator, "m_recipe", recipe);
        Inspector.Set(generator, "m_salsaUmaSync", npc.AddComponent<CM_UmaSync>());
        npc.AddComponent<Salsa3D>();
        string events = "";
        generator.CharacterCreated += () => events += "created ";
        generator.CharacterUpdated += () => events += "updated";
        npc.SetActive(true);
        Steps(2);

        var avatar = npc.GetComponentInChildren<UMADynamicAvatar>();
        // Recipe legs replace the template legs, the helmet is added, and the hair shows only its
        // stubble slot, as the expected list gives.
        Assert.Equal("Mtorso Mhands Mfeet Trousers Mhead Meyes HairStubble Helmet Munderwear", Slots(avatar));
        Assert.NotNull(npc.GetComponent<CM_UmaSync>().salsa3D);
        // Dirtying the built avatar triggers a rebuild that raises CharacterUpdated after
        // CharacterCreated.
        avatar.umaData.Dirty(true, false, false);
        Steps(1);
        Assert.Equal("created updated", events);
    }

    /// <summary>The game scene's avatar context, holding the player's templates.</summary>
    static void Context(Component parent = null)
    {
        // The context gets a generator and both templates, which players' classes build from.
        var context = Go("Context", parent).AddComponent<AvatarGeneratorContext>();
        Inspector.Set(context, "m_umaGenerator", context.gameObject.AddComponent<UMAGeneratorBase>());
        Inspector.Set(context, "m_maleAvatarTemplate", Template("M"));
        Inspector.Set(context, "m_femaleAvatarTemplate", Template("F"));
    }

    /// <summary>What a class's avatar wears: race, slots and height.</summary>
    static string Look(PlayerClass pc) => pc.umaDynamicAvatar.umaData.umaRecipe.raceData.name + " " + Slots(pc.umaDynamicAvatar) + " " + pc.umaDynamicAvatar.umaData.umaRecipe.GetDna<UMADnaHumanoid>().height;

    [Fact]
    public void EachClassWearsItsFinishedLookAndKeepsItOverAQuickSaveAndLoad()
    {
        // A fresh temporary data folder keeps this test's quick save apart from other runs.
        System.Environment.SetEnvironmentVariable("GAME_DATA_PATH", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "look-tests-" + System.Guid.NewGuid().ToString("N")));
        SceneManager.Register("World", () => { });
        OpenScreen();
        // Warrior: hair MHair1 in red, beard Beard1, height 0.8; the ranger is skipped and the
        // mage turns female.
        sliders.hairType.value = sliders.hairColor.value = sliders.beardType.value = 1;
        sliders.height.value = 0.8f;
        buttons[0].onClick.Invoke();
        buttons[0].onClick.Invoke();
        ui.OnGenderChanged((int)PlayerGender.Female);
        buttons[2].onClick.Invoke();
        Steps(3);

        // Builds a context and a player whose classes wear the finished looks; it runs once before
        // and once after a quick save and load.
        void WearTheirLooks()
        {
            Context();
            PlayerClassManager classes = PlayerTests.Player().GetComponent<PlayerClassManager>();
            // Each look ends with the height DNA: 0.8 from the saved slider, 0.4 the female
            // template's default.
            Assert.Equal("M Mtorso Mhands Mlegs Mfeet Mhead Meyes Beard1Stubble Beard1 MHair1Stubble MHair1 Munderwear 0.8", Look(classes.Warrior));
            Assert.Equal(Color.red, OverlayOf(classes.Warrior.umaDynamicAvatar, "MHair1").colorData.color);
            Assert.Equal("F Ftorso Fhands Flegs Ffeet Fhead Feyes FHair0Stubble FHair0 Funderwear 0.4", Look(classes.Mage));
        }
        WearTheirLooks();
        SaveSystem.QuickSave();
        SaveSystem.QuickLoad();
        Steps(3);
        WearTheirLooks();
    }

    [Fact]
    public void AClassWithNoSavedLookWearsTheMaleTemplatesDefaultWithTheContextsGeneratorWhateverTheWakeOrder()
    {
        var errors = new List<string>();
        // Any warning, error or exception logged while the scene wakes fails the test.
        Application.logMessageReceived += (message, stack, type) => { if (type != LogType.Log) errors.Add(message); };
        // Unity wakes a scene's objects in no set order: here the player wakes before the context.
        GameObject scene = Go("Scene", active: false);
        PlayerClassManager classes = PlayerTests.Player(withHud: true, parent: scene.transform).GetComponent<PlayerClassManager>();
        // Both objects sit under an inactive root, so they wake together when it activates.
        Context(scene.transform);
        scene.SetActive(true);
        Steps(3);
        PlayerClass ranger = classes.Ranger;
        // With no saved look: male template, no hair or beard, height 0.6, and the torso wearing
        // the inherited MSkin.
        Assert.Equal("M Mtorso Mhands Mlegs Mfeet Mhead Meyes Munderwear 0.6", Look(ranger));
        Assert.Same(scene.GetComponentInChildren<AvatarGeneratorContext>().UMAGenerator, ranger.umaDynamicAvatar.umaGenerator);
        Assert.Same(ranger.umaDynamicAvatar.umaGenerator, ranger.umaDynamicAvatar.umaData.umaGenerator);
        Assert.Equal("MSkin", OverlayOf(ranger.umaDynamicAvatar, "Mtorso").asset.name);
        Assert.Empty(errors);
    }

    [Fact]
    public void TheBodiesHideWhileTheCameraIsWithinItsFadeDistance()
    {
        Context();
        PlayerHumanoidController player = PlayerTests.Player();
        // The fade helper hides the current body while the camera distance is 0.5, keeps the newly
        // current class hidden after ChangeClass, and shows it again at 4.
        player.gameObject.AddComponent<PlayerFadeHelper>();
        var camera = player.Camera.GetComponent<SimpleRpgCamera>();
        camera.distance = 0.5f;
        Steps(1);
        Assert.False(player.CurrentClass.umaDynamicAvatar.umaData.myRenderer.enabled);

        player.GetComponent<PlayerClassManager>().ChangeClass(PlayerClassType.Mage);
        Steps(2);
        Assert.False(player.CurrentClass.umaDynamicAvatar.umaData.myRenderer.enabled);
        camera.distance = 4f;
        Steps(1);
        Assert.True(player.CurrentClass.umaDynamicAvatar.umaData.myRenderer.enabled);
    }

    [Fact]
    public void JawFixEyelashTintAndLipSync()
    {
        // The jaw override resets the jaw bone each frame to its configured local position and
        // rotation, undoing the moved value.
        var fix = Go("Head").AddComponent<UMAJawOverrideFix>();
        fix.jawBone = Go("Jaw", fix).transform;
        fix.localPosition = Vector3.up;
        fix.eulerAngles = new Vector3(20f, 0f, 0f);
        fix.jawBone.localPosition = Vector3.one;
        Steps(1);
        Assert.Equal(Vector3.up, fix.jawBone.localPosition);
        Assert.Equal(Quaternion.Euler(20f, 0f, 0f), fix.jawBone.localRotation);

        // An eyelash slot whose only overlay is red; the atlas event copies that color to the
        // material.
        var lashes = new SlotData(null);
        lashes.SetOverlayList(new List<OverlayData> { new OverlayData(null) { colorData = { color = Color.red } } });
        var material = new Material(Shader.Find("Standard"));
        fix.gameObject.AddComponent<FemaleEyelash_EventScript>().SlotAtlasEvent(null, lashes, material, new Rect());
        Assert.Equal(Color.red, material.color);

        // The voice variation's clip moves to Salsa's audio source, which plays it, while the
        // variation itself is muted to volume 0.
        var voice = Go("Voice 1").AddComponent<SoundGroupVariation>();
        voice.VarAudio.clip = new AudioClip();
        var salsa = fix.gameObject.AddComponent<Salsa3D>();
        fix.gameObject.AddComponent<CM_UmaSync>().CharacterCreated();
        fix.gameObject.AddComponent<SalsaLipSyncBridge>().Play(voice);
        Assert.Same(voice.VarAudio.clip, salsa.audioSrc.clip);
        Assert.True(salsa.audioSrc.isPlaying);
        Assert.Equal(0f, voice.VarAudio.volume);
    }
}
