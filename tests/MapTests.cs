/*
 * Drives the world map screen, fast travel and the streaming loading screen through their public
 * calls and button clicks, then checks sprites, icon placement, scales, time scale and the active
 * scene. The constructor resets engine and save state, turns fast travel on, records every log
 * message and registers three fast travel points, one of them locked. Dispose unpauses time.
 * BuildMap wires the screen and its dialog box field by field before switching them on, and Marker
 * places a map marker with its fields set before it wakes. Each test moves the player, opens or
 * toggles the map and compares the result against numbers traced by hand.
 */
using System.Collections.Generic;
using Beldavik.Saving;
using Beldavik.SceneManagement;
using Beldavik.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static HudTests;
using static ControllerTests;

/// <summary>Issue 10: the world and local maps, fast travel between scenes, the streaming loading screen.</summary>
public class MapTests : System.IDisposable
{
    /// <summary>
    /// One frame at 30 frames a second, the step used for every frame the tests run here.
    /// </summary>
    const float Dt = 1f / 30f;
    /// <summary>
    /// Every message Unity logs during a test, stored as "Type: message" so that a warning can be
    /// asserted by its exact text.
    /// </summary>
    readonly List<string> m_log = new List<string>();

    /// <summary>
    /// Opening the map pauses time, so this puts the time scale back even when a test ends with the
    /// map still open.
    /// </summary>
    public void Dispose() { TimeManager.UnPause(); }

    public MapTests()
    {
        Engine.Reset();
        SaveSystem.Session.playerStorage = null;
        SaveSystem.TempState.DeleteAll();
        // This static flag outlives a single test, so it is switched back on at the start of each
        // one.
        PlayerController.AllowFastTravel = true;
        Application.logMessageReceived += (message, stack, type) => m_log.Add(type + ": " + message);
        // Gate in Harbour is unlocked at map spot (100, 50), Cove in Harbour is locked, and Mill
        // in Main is in group 1; the tests expect only Gate on the world map and only Mill on a
        // local map of group 1.
        Resources.Register(FastTravelDatabase.ResourcePath, new TextAsset("<FastTravelPoints>"
            + "<FastTravelPoint sceneName='Harbour' spawnLocation='Gate' group='0' positionOnMap='100,50' unlocked='true'/>"
            + "<FastTravelPoint sceneName='Harbour' spawnLocation='Cove' group='0' positionOnMap='10,10' unlocked='false'/>"
            + "<FastTravelPoint sceneName='Main' spawnLocation='Mill' group='1' positionOnMap='30,40' unlocked='true'/>"
            + "</FastTravelPoints>"));
    }

    static Sprite MapSprite(float width, float height) { return new Sprite { rect = new Rect(0f, 0f, width, height) }; }

    /// <summary>Sets fields as the inspector holds them: name, value, name, value...</summary>
    static void Set(UnityEngine.Object target, params object[] fields)
    {
        // Reads the arguments in pairs, so an odd count throws on the last name, which has no
        // value.
        for (int i = 0; i < fields.Length; i += 2) Inspector.Set(target, (string)fields[i], fields[i + 1]);
    }

    /// <summary>
    /// Adds T to a fresh inactive object at the given position, so its fields are set before Awake
    /// runs on activation, as a scene load would have them.
    /// </summary>
    static T Marker<T>(Vector3 position, params object[] fields) where T : MapSceneMarker
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        go.transform.position = position;
        T marker = go.AddComponent<T>();
        Set(marker, fields);
        go.SetActive(true);
        return marker;
    }

    /// <summary>
    /// Handles on the map screen's parts, kept for the asserts; World is a 2048 by 1536 sprite that
    /// serves as the world map texture.
    /// </summary>
    class Map
    {
        public UIWorldMapScreen Screen; public ScrollRect Scroll; public Image Image; public RectTransform Icon, Points;
        public Sprite World = MapSprite(2048f, 1536f); public Text Message; public Button Ok, Accept;
        /// <summary>
        /// Looked up on every read, so it shows the points built by the latest Open or toggle.
        /// </summary>
        public UIFastTravelPoint[] Shown { get { return Points.GetComponentsInChildren<UIFastTravelPoint>(); } }
    }

    /// <summary>The map screen and its dialog box in a menu state machine; one frame runs its Start.</summary>
    static Map BuildMap()
    {
        var map = new Map();
        // Built inactive and switched on only at the end, once every field and its state list are
        // set.
        var menus = Ui<MenuStateMachine>("Menus", null, false);
        map.Screen = Ui<UIWorldMapScreen>("Map", menus);
        map.Screen.ID = "UIWorldMapScreen";
        map.Scroll = Ui<ScrollRect>("Scroll", map.Screen);
        map.Image = Ui<Image>("Image", map.Scroll);
        map.Icon = Ui<RectTransform>("PlayerIcon", map.Image);
        map.Points = Ui<RectTransform>("Points", map.Image);
        // The template is a Button carrying a UIFastTravelPoint, kept outside the point root, so
        // every shown point can be clicked.
        var template = Ui<Button>("Point", null, false).gameObject.AddComponent<UIFastTravelPoint>();
        var dialog = Ui<UIDialogBox>("Dialog", menus, false);
        Set(dialog, "m_message", map.Message = Ui<Text>("Message", dialog), "m_okButton", map.Ok = Ui<Button>("OK", dialog),
            "m_acceptButton", map.Accept = Ui<Button>("Accept", dialog), "m_declineButton", Ui<Button>("Decline", dialog));
        Set(map.Screen, "m_menuStateMachine", menus, "m_dialogBox", dialog, "m_scrollView", map.Scroll, "m_playerIcon", map.Icon, "m_mapImage", map.Image,
            "m_worldMapTexture", map.World, "m_fastTravelPointTemplate", template.gameObject, "m_fastTravelPointRoot", map.Points);
        // The screen is the machine's only state; the dialog box is reached through the screen's
        // m_dialogBox field.
        Inspector.Set(menus, "m_states", new MenuState[] { map.Screen });
        menus.gameObject.SetActive(true);
        Engine.Step(Dt);
        return map;
    }

    // Job 1
    [Fact]
    public void WorldMapButtonOpensThePausedMapOnTheLocalMapIfAnyAndCloseUnpauses()
    {
        PlayerTests.Player(withHud: true);
        Map map = BuildMap();

        // The WorldMap button opens the map screen and sets the time scale to 0 while it is open.
        Press("WorldMap");
        Assert.True(map.Screen.IsOpen);
        Assert.Equal(0f, Time.timeScale);
        Assert.Same(map.World, map.Image.sprite); // no marker in the scene
        map.Screen.Close();
        Assert.Equal(1f, Time.timeScale);

        // A marker added after the first open is found on the next Open, and the image takes the
        // local sprite's size of 512 by 256.
        Sprite local = MapSprite(512f, 256f);
        Marker<StandardMapMarker>(Vector3.zero, "m_localMapTexture", local);
        map.Screen.Open();
        Assert.Same(local, map.Image.sprite);
        Assert.Equal(new Vector2(512f, 256f), map.Image.rectTransform.sizeDelta);
    }

    // Job 2
    [Fact]
    public void PlayerArrowStandsAtThePlayersPlaceAndHeadingAndASecondMarkerIsWarnedAbout()
    {
        var player = PlayerTests.Player(withHud: true);
        Map map = BuildMap();
        // The marker stands at x 4, z 2, maps to pixel (100, 200) on its local map and to (600,
        // 900) on the world map, at 2 pixels a metre.
        Marker<StandardMapMarker>(new Vector3(4f, 0f, 2f), "m_localMapTexture", MapSprite(512f, 512f),
            "m_positionOnLocalMap", new Vector2(100f, 200f), "m_positionOnWorldMap", new Vector2(600f, 900f), "m_pixelsPerMeter", 2f);
        player.transform.position = new Vector3(14f, 0f, 7f);
        player.transform.rotation = Quaternion.Euler(0f, 90f, 0f);

        map.Screen.Open();
        // 10 m east and 5 m north of the marker at 2 px/m: 20 px right of and 10 px above its spot (100, -200).
        Assert.True(new Vector2(120f, -190f) == map.Icon.anchoredPosition);
        // A yaw of 90 degrees becomes a roll of -90 degrees on the icon, so the heading turns
        // clockwise on screen.
        Assert.True(Quaternion.Euler(0f, 0f, -90f) == map.Icon.rotation);
        map.Screen.ToggleLocalMap();
        // On the world map this marker puts the icon on its world spot, (600, 900) with y negated,
        // and adds no metre offset.
        Assert.True(new Vector2(600f, -900f) == map.Icon.anchoredPosition);

        // A second marker added while the first is still in the scene logs the warning that m_log
        // collects.
        Marker<WorldMapMarker>(Vector3.zero);
        Assert.Contains("Warning: You shouldn't have more than one world map markers in the scene", m_log);
    }

    [Fact]
    public void StreamingAndWorldMapMarkersTakeTheWorldShiftOff()
    {
        var player = PlayerTests.Player(withHud: true);
        // A world shift of 20 m along x, which both marker kinds take off the player's position.
        new GameObject("Mover").AddComponent<WorldMover>().currentMove = new Vector3(20f, 0f, 0f);
        Map map = BuildMap();
        var streaming = Marker<StreamingMapMarker>(Vector3.zero, "m_localMapTexture", MapSprite(512f, 512f), "m_positionOnLocalMap", new Vector2(100f, 200f), "m_pixelsPerMeter", 2f);
        player.transform.position = new Vector3(30f, 0f, 10f);

        map.Screen.Open();
        // 30 m east less the 20 m shift, and 10 m north, at 2 px/m.
        Assert.True(new Vector2(120f, -180f) == map.Icon.anchoredPosition);
        map.Screen.Close();

        // Destroy takes effect at the end of the frame, so one step clears the streaming marker
        // before the world marker is added.
        UnityEngine.Object.Destroy(streaming.gameObject);
        Engine.Step(Dt);
        Marker<WorldMapMarker>(Vector3.zero, "m_positionOnWorldMap", new Vector2(600f, 900f), "m_pixelsPerMeter", 0.5f);
        player.transform.position = new Vector3(30f, 0f, 10f);
        map.Screen.Open();
        // 30 m less the 20 m shift gives 10 m east, plus 10 m north; at 0.5 px/m that is 5 pixels
        // each way from (600, 900), and y is negated, giving (605, -895).
        Assert.True(new Vector2(605f, -895f) == map.Icon.anchoredPosition);
    }

    // Job 3
    [Fact]
    public void ToggleSwapsTheMapsAndZoomScalesTheMapButNotTheIcons()
    {
        PlayerTests.Player(withHud: true);
        Map map = BuildMap();
        Sprite local = MapSprite(512f, 512f);
        // Group 1 makes this local map list Mill, the only point in that group.
        Marker<StandardMapMarker>(Vector3.zero, "m_localMapTexture", local, "m_fastTravelGroup", 1);
        map.Screen.Open();
        Assert.Same(local, map.Image.sprite);
        map.Screen.ToggleLocalMap();
        Assert.Same(map.World, map.Image.sprite);

        // The scroll position set before zooming is checked again afterwards, so a zoom keeps the
        // view on the same spot.
        map.Scroll.normalizedPosition = new Vector2(0.3f, 0.6f);
        map.Screen.OnMapZoomBegin();
        map.Screen.OnMapZoomChanged(2f);
        map.Screen.OnMapZoomEnd();
        Assert.Equal(Vector3.one * 2f, map.Image.transform.localScale);
        // Icons and points are scaled by the inverse of the zoom, 1 / 2 = 0.5, so they keep their
        // size on screen.
        Assert.Equal(Vector3.one * 0.5f, map.Icon.localScale);
        Assert.Equal(Vector3.one * 0.5f, Assert.Single(map.Shown).transform.localScale);
        Assert.Equal(new Vector2(0.3f, 0.6f), map.Scroll.normalizedPosition);

        map.Screen.ToggleLocalMap(); // back on the local map, with its own points
        // Mill's map spot (30, 40) with y negated.
        Assert.True(new Vector2(30f, -40f) == ((RectTransform)Assert.Single(map.Shown).transform).anchoredPosition);
        map.Screen.OnMapZoomChanged(0f); // at least 0.1
        // A zoom of 0 is raised to 0.1, so the icon scale becomes 1 / 0.1 = 10.
        Assert.Equal(10f, map.Icon.localScale.x, 3);
    }

    // Job 4
    [Fact]
    public void AcceptedFastTravelLoadsTheSceneKeepsThePlayerAndSpawnsItThere()
    {
        // Loading Harbour builds a spawn location with the id Gate at x 30, z 40, facing a yaw of
        // 90.
        UnityEngine.SceneManagement.SceneManager.Register("Harbour", () =>
        {
            var gate = new GameObject("Gate").AddComponent<PlayerSpawnLocation>();
            Inspector.Set(gate, "m_id", "Gate");
            gate.transform.position = new Vector3(30f, 0f, 40f);
            gate.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        });
        var player = PlayerTests.Player(withHud: true);
        // This value is set on the first player and checked on the new one, to show that its data
        // crosses the scene change.
        player.CurrentClass.AttributePoints = 7;
        Map map = BuildMap();
        map.Screen.Open();

        UIFastTravelPoint point = Assert.Single(map.Shown); // the locked point is left out
        Assert.True(new Vector2(100f, -50f) == ((RectTransform)point.transform).anchoredPosition);
        // Clicking a point only asks for confirmation; travel starts when Accept is clicked.
        point.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Are you sure you want to travel to this location?", map.Message.text);
        map.Accept.onClick.Invoke();
        // The scene load, the player's spawn and the unpause are all done within these three
        // frames.
        Steps(3);

        Assert.Equal("Harbour", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
        var traveller = PlayerTests.Player(withHud: true); // the Harbour's own player, as its scene creates it
        Assert.Equal(30f, traveller.transform.position.x, 3);
        Assert.Equal(40f, traveller.transform.position.z, 3);
        Assert.Equal(90f, traveller.transform.eulerAngles.y, 3);
        Assert.Equal(7, traveller.CurrentClass.AttributePoints);
        // The spawn request stored for the trip is gone once the player has been placed.
        Assert.False(SaveSystem.TempState.Has("DesiredSpawnLocation"));
    }

    [Fact]
    public void FastTravelIsRefusedWhereItIsNotAllowedAndInCombat()
    {
        var player = PlayerTests.Player(withHud: true);
        Map map = BuildMap();
        map.Screen.Open();
        Button point = Assert.Single(map.Shown).GetComponent<Button>();

        // The flag is read at click time, so it can be switched back on right after the click.
        PlayerController.AllowFastTravel = false;
        point.onClick.Invoke();
        PlayerController.AllowFastTravel = true;
        Assert.Equal("You can't fast travel from this location!", map.Message.text);
        // OK closes the refusal dialog before the next click.
        map.Ok.onClick.Invoke();

        // Registering an enemy puts the player into combat, which is the second reason for a
        // refusal.
        player.GetComponent<PlayerCombatController>().OnRegisterEnemy(new GameObject("Orc").AddComponent<GenericCharacter>());
        point.onClick.Invoke();
        Assert.Equal("You can't fast travel during combat!", map.Message.text);
        // Neither refusal leaves a spawn request behind.
        Assert.False(SaveSystem.TempState.Has("DesiredSpawnLocation"));
    }

    // Job 5
    [Fact]
    public void LoadingScreenFillsWithTheMeanProgressThenRaisesDoneAndHidesAfterItsDelay()
    {
        // Two streamers whose loading progress the screen averages.
        var streamers = new[] { new GameObject("Near").AddComponent<Streamer>(), new GameObject("Far").AddComponent<Streamer>() };
        var screen = Ui<StreamingLoadingScreen>("Loading", null, false);
        var bar = Ui<Image>("Bar", screen);
        Set(screen, "m_loadingBarImage", bar, "m_streamers", streamers);
        int done = 0;
        screen.Done += () => done++;
        screen.gameObject.SetActive(true);
        // Enabling the screen hands it to every streamer it lists; the assert checks the last one.
        Assert.Same(screen, streamers[1].loadingStreamer);

        streamers[0].LoadingProgress = 1f;
        streamers[1].LoadingProgress = 0.5f;
        Engine.Step(Dt);
        // The bar shows the mean of 1 and 0.5, which is 0.75.
        Assert.Equal(0.75f, bar.fillAmount, 3);

        streamers[1].LoadingProgress = 1f;
        // Done is raised once all progress reaches 1, but the screen stays up during the delay; 55
        // frames at 1/30 s are about 1.83 s.
        Steps(55); // 1.8 s of the 2 s delay
        Assert.Equal(1, done);
        Assert.True(screen.gameObject.activeSelf);
        Steps(10);
        // After 65 frames in all, about 2.17 s, the 2 s delay has passed and the screen has hidden
        // itself.
        Assert.False(screen.gameObject.activeSelf);
    }
}
