// Issue 10's part of the scenes, as the scene files hold it: the map screen (world map and the scene's local map with
// the player's arrow and the fast-travel icons) in its menu state machine with its dialog box, a map button on the
// HUD, the scene's map marker and its spawn locations; and a second scene, "Harbour", reached by fast travel: a
// streamed world (the World Streamer's mover, shifted, and two streamers) with its loading screen, the player, the
// HUD and the map. The fast-travel points are the game's data (src/Data/FastTravelPoints.xml, copied beside the
// program). Build() is the Main scene's part: call it once the player and the HUD are built. Paths for the click
// command: HUD/MapButton opens the map (as the WorldMap button does), MapMenus/MapScreen/LocalMap toggles the local
// and world map, MapMenus/MapScreen/Close closes it, MapMenus/MapScreen/Scroll/Map/Points/FastTravelPoint(Clone) is
// the first fast-travel icon shown, MapMenus/Dialog/Accept, .../Decline and .../OK answer the dialog.
using System;
using System.IO;
using Beldavik.SceneManagement;
using Beldavik.UI;
using UnityEngine;
using UnityEngine.UI;

public static class MapScene
{
    public const string Harbour = "Harbour";

    public static void Build()
    {
        UnityEngine.SceneManagement.SceneManager.Register(Harbour, BuildHarbour);
        Resources.Register(FastTravelDatabase.ResourcePath, new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "FastTravelPoints.xml"))));

        BuildMapScreen();
        // The village: its local map shows fast-travel group 1; the marker stands at the map's centre.
        Inactive<StandardMapMarker>("MapMarker", marker =>
        {
            Inspector.Set(marker, "m_fastTravelGroup", 1);
            Inspector.Set(marker, "m_localMapTexture", MapSprite("VillageMap", 1024f, 1024f));
            Inspector.Set(marker, "m_positionOnLocalMap", new Vector2(512f, 512f));
            Inspector.Set(marker, "m_positionOnWorldMap", new Vector2(600f, 900f));
            Inspector.Set(marker, "m_pixelsPerMeter", 4f);
        });
        SpawnLocation("VillageSquare", new Vector3(5f, 0f, 5f), 0f);
        SpawnLocation("Mill", new Vector3(-40f, 0f, 60f), 180f);
        Debug.Log("Map ready: world map and the village's local map");
    }

    /// <summary>The Harbour scene: a streamed world whose mover has shifted it 100 m west, already streamed in.</summary>
    static void BuildHarbour()
    {
        Inactive<WorldMover>("WorldMover", mover => mover.currentMove = new Vector3(-100f, 0f, 0f));
        PlayerScene.Build();
        HudScene.Build();
        BuildMapScreen();
        Inactive<StreamingMapMarker>("MapMarker", marker =>
        {
            Inspector.Set(marker, "m_fastTravelGroup", 2);
            Inspector.Set(marker, "m_localMapTexture", MapSprite("HarbourMap", 512f, 512f));
            Inspector.Set(marker, "m_positionOnLocalMap", new Vector2(256f, 256f));
            Inspector.Set(marker, "m_positionOnWorldMap", new Vector2(1500f, 400f));
            Inspector.Set(marker, "m_pixelsPerMeter", 2f);
        });
        SpawnLocation("HarbourGate", new Vector3(-80f, 0f, -10f), 90f);
        SpawnLocation("Lighthouse", new Vector3(-40f, 0f, 40f), 0f);

        var streamers = new Streamer[2];
        for (int i = 0; i < streamers.Length; i++)
        {
            streamers[i] = new GameObject("Streamer" + i).AddComponent<Streamer>();
            streamers[i].LoadingProgress = 1f;
        }
        var loading = Ui<StreamingLoadingScreen>("LoadingScreen", null, false);
        Inspector.Set(loading, "m_loadingBarImage", Ui<Image>("Bar", loading));
        Inspector.Set(loading, "m_streamers", streamers);
        loading.Done += () => Debug.Log("Harbour streamed in");
        loading.gameObject.SetActive(true);
    }

    /// <summary>The map screen in its own menu state machine (root object "MapMenus") with its dialog box.</summary>
    static void BuildMapScreen()
    {
        MenuStateMachine menus = Ui<MenuStateMachine>("MapMenus", null, false);
        UIWorldMapScreen screen = Ui<UIWorldMapScreen>("MapScreen", menus);
        screen.ID = "UIWorldMapScreen";
        ScrollRect scroll = Ui<ScrollRect>("Scroll", screen);
        Image map = Ui<Image>("Map", scroll);
        scroll.content = map.rectTransform;
        Ui<Button>("LocalMap", screen).onClick.AddListener(screen.ToggleLocalMap);
        Ui<Button>("Close", screen).onClick.AddListener(screen.Close);

        var assets = new GameObject("MapAssets");
        assets.SetActive(false);
        Ui<UIFastTravelPoint>("FastTravelPoint", assets.transform);

        UIDialogBox dialog = Ui<UIDialogBox>("Dialog", menus, false);
        Text message = Ui<Text>("Message", dialog);
        Inspector.Set(dialog, "m_message", message);
        foreach (string answer in new[] { "OK", "Accept", "Decline" })
        {
            Button button = Ui<Button>(answer, dialog);
            button.onClick.AddListener(() => Debug.Log("Map dialog: \"" + message.text + "\" " + answer));
            Inspector.Set(dialog, answer == "OK" ? "m_okButton" : "m_" + answer.ToLower() + "Button", button);
        }

        Inspector.Set(screen, "m_menuStateMachine", menus);
        Inspector.Set(screen, "m_dialogBox", dialog);
        Inspector.Set(screen, "m_scrollView", scroll);
        Inspector.Set(screen, "m_playerIcon", Ui<RectTransform>("PlayerIcon", map));
        Inspector.Set(screen, "m_mapImage", map);
        Inspector.Set(screen, "m_worldMapTexture", MapSprite("WorldMap", 2048f, 1536f));
        Inspector.Set(screen, "m_worldMapFastTravelGroup", 0);
        Inspector.Set(screen, "m_fastTravelPointTemplate", assets.transform.GetChild(0).gameObject);
        Inspector.Set(screen, "m_fastTravelPointRoot", Ui<RectTransform>("Points", map));
        Inspector.Set(menus, "m_states", new MenuState[] { screen });
        menus.gameObject.SetActive(true);

        GameObject hud = GameObject.Find("HUD");
        Ui<Button>("MapButton", hud != null ? hud.transform : null).onClick.AddListener(screen.Open);
    }

    static void SpawnLocation(string id, Vector3 position, float heading)
    {
        Inactive<PlayerSpawnLocation>(id, location =>
        {
            location.transform.position = position;
            location.transform.rotation = Quaternion.Euler(0f, heading, 0f);
            Inspector.Set(location, "m_id", id);
        });
    }

    static Sprite MapSprite(string name, float width, float height)
    {
        return new Sprite { name = name, rect = new Rect(0f, 0f, width, height) };
    }

    /// <summary>A new object with one component, set up before Awake as a scene load gives it.</summary>
    static void Inactive<T>(string name, Action<T> setUp) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        setUp(go.AddComponent<T>());
        go.SetActive(true);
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
