// The HUD and the stats screen as the main scene holds them, built in code from the game's own components with what
// the inspector would hold in their fields. They need the player: call Build once the player object is active, before
// its first frame. Paths for the click command: HUD/StatsButton opens the stats screen; Menus/StatsScreen/Next,
// .../Previous switch class, .../<Class>Tab is a class tab, .../Attributes/<Attribute>/Increase spends a point,
// .../Close asks to confirm changed points, .../Confirm/Keep and .../Confirm/Revert answer it. Notifications, the
// enemy health bar and each change of the player's buffs (stats and HUD icons) are logged.
using System;
using System.IO;
using System.Linq;
using Beldavik.UI;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public static class HudScene
{
    public static void Build()
    {
        var assets = new GameObject("HudAssets");
        assets.SetActive(false);

        UIInterface hud = Ui<UIInterface>("HUD", null, false);
        var interact = Ui<RectTransform>("InteractPrompt", hud, false).gameObject;
        Ui<Text>("Text", interact.transform);
        var tip = Ui<RectTransform>("Tip", hud, false).gameObject;
        Ui<Text>("Text", tip.transform);
        var climb = Ui<RectTransform>("ClimbPrompt", hud, false).gameObject;
        var levelUp = Ui<Animator>("LevelUpPrompt", hud, false).gameObject;
        var levelUpSound = new GameObject("LevelUp");
        new GameObject("LevelUp 1").transform.SetParent(levelUpSound.transform, false);
        levelUpSound.transform.GetChild(0).gameObject.AddComponent<SoundGroupVariation>();

        NotificationPopup popup = Ui<NotificationPopup>("Notification", hud);
        var popupRoot = Ui<RectTransform>("Root", popup, false);
        var popupRect = Ui<RectTransform>("Popup", popupRoot);
        Inspector.Set(popup, "m_root", popupRoot);
        Inspector.Set(popup, "m_popup", popupRect);
        Inspector.Set(popup, "m_text", CloudScene.Shown(Ui<Text>("Text", popupRect)));
        Inspector.Set(popup, "m_showTime", 2f);
        Inspector.Set(popup, "m_scaleUpTime", new Vector2(0.2f, 0.2f));
        Inspector.Set(popup, "m_scaleDownTime", new Vector2(0.2f, 0.2f));

        BuffIcon buffIcon = Ui<BuffIcon>("BuffIcon", assets.transform);
        Inspector.Set(buffIcon, "m_icon", Ui<Image>("Icon", buffIcon));
        Inspector.Set(buffIcon, "m_cooldownLayer", Ui<Image>("Cooldown", buffIcon));

        Inspector.Set(hud, "m_interactPrompt", interact);
        Inspector.Set(hud, "m_tip", tip);
        Inspector.Set(hud, "m_climbPrompt", climb);
        Inspector.Set(hud, "m_levelUpPrompt", levelUp);
        Inspector.Set(hud, "m_levelUpSoundGroup", "LevelUp");
        Inspector.Set(hud, "m_notificationPopup", popup);
        Inspector.Set(hud, "m_buffIconPrefab", buffIcon.gameObject);
        Inspector.Set(hud, "m_buffIconRoot", Ui<RectTransform>("Buffs", hud));
        Inspector.Set(hud, "m_maxBuffIcons", 6);

        Ui<HealthBar>("HealthBar", hud);
        Ui<EnergyBar>("EnergyBar", hud);
        Ui<XPBar>("XPBar", hud);
        EnemyHealthBar enemyBar = Ui<EnemyHealthBar>("EnemyHealthBar", hud);
        Inspector.Set(enemyBar, "m_healthBar", Ui<Image>("Fill", enemyBar));
        Inspector.Set(enemyBar, "m_enemyName", Ui<Text>("Name", enemyBar));
        enemyBar.gameObject.AddComponent<ShownBar>();

        UIStatsScreen stats = BuildStatsScreen();
        Ui<Button>("StatsButton", hud).onClick.AddListener(stats.Open);

        hud.gameObject.SetActive(true);
        Transform buffIcons = hud.transform.Find("Buffs");
        PlayerController.GetInstance().Character.BuffsChanged += c => Debug.Log("Buffs: attack power " + c.Stats.AttackPower
            + ", armor " + c.Stats.Armor + ", spell power " + c.Stats.SpellPower + ", energy " + c.Energy + "; HUD icons: "
            + string.Join(", ", buffIcons.GetComponentsInChildren<BuffIcon>().Select(i => i.transform.Find("Icon").GetComponent<Image>().overrideSprite.name)));
        stats.transform.parent.gameObject.SetActive(true);
        Debug.Log("HUD ready: health, energy and XP bars, enemy health bar; stats screen with "
            + stats.GetComponentsInChildren<StatField>(true).Length + " stat rows");
    }

    /// <summary>The stats screen in its menu state machine (root object "Menus"), reading the game's XML rows.</summary>
    static UIStatsScreen BuildStatsScreen()
    {
        MenuStateMachine menus = Ui<MenuStateMachine>("Menus", null, false);
        UIStatsScreen screen = Ui<UIStatsScreen>("StatsScreen", menus);
        screen.ID = "UIStatsScreen";

        AttributeField attribute = Ui<AttributeField>("Attribute", Ui<RectTransform>("Attributes", screen), false);
        Inspector.Set(attribute, "m_attributeNameText", Ui<Text>("Name", attribute));
        Inspector.Set(attribute, "m_attributeValueText", Ui<Text>("Value", attribute));
        Inspector.Set(attribute, "m_attributeTooltipText", Ui<Text>("Tooltip", attribute));
        Inspector.Set(attribute, "m_increaseButton", Ui<Button>("Increase", attribute));
        StatField stat = Ui<StatField>("Stat", Ui<RectTransform>("Stats", screen), false);
        Inspector.Set(stat, "m_statNameText", Ui<Text>("Name", stat));
        Inspector.Set(stat, "m_statValueText", Ui<Text>("Value", stat));
        Inspector.Set(stat, "m_statTooltipText", Ui<Text>("Tooltip", stat));

        PlayerClassType[] types = { PlayerClassType.Warrior, PlayerClassType.Ranger, PlayerClassType.Mage };
        var tabs = new PlayerClassTab[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            var tab = Ui<RectTransform>(types[i] + "Tab", screen);
            Ui<Text>("Text", tab).text = types[i].ToString();
            tabs[i] = tab.gameObject.AddComponent<PlayerClassTab>();
            Inspector.Set(tabs[i], "m_content", types[i]);
        }

        var confirm = Ui<RectTransform>("Confirm", screen, false).gameObject;
        Ui<Button>("Keep", confirm.transform).onClick.AddListener(screen.ConfirmState);
        Ui<Button>("Revert", confirm.transform).onClick.AddListener(screen.RevertState);
        Ui<Button>("Next", screen).onClick.AddListener(screen.ShowNextPlayerClassStats);
        Ui<Button>("Previous", screen).onClick.AddListener(screen.ShowPreviousPlayerClassStats);
        Ui<Button>("Close", screen).onClick.AddListener(screen.ShowConfirmation);

        Inspector.Set(screen, "m_menuStateMachine", menus);
        Inspector.Set(screen, "m_attributeData", new TextAsset(DataFile("AttributeData.xml")));
        Inspector.Set(screen, "m_statData", new TextAsset(DataFile("StatData.xml")));
        Inspector.Set(screen, "m_classIcon", Ui<Image>("ClassIcon", screen));
        Inspector.Set(screen, "m_level", Ui<Text>("Level", screen));
        Inspector.Set(screen, "m_experiencePreviousText", Ui<Text>("XPPrevious", screen));
        Inspector.Set(screen, "m_experienceNextText", Ui<Text>("XPNext", screen));
        Inspector.Set(screen, "m_experienceBar", Ui<Image>("XPBar", screen));
        Inspector.Set(screen, "m_attributePoints", Ui<Text>("AttributePoints", screen));
        Inspector.Set(screen, "m_attributeFieldTemplate", attribute.gameObject);
        Inspector.Set(screen, "m_statFieldTemplate", stat.gameObject);
        Inspector.Set(screen, "m_statsScrollRect", Ui<ScrollRect>("StatsScroll", screen));
        Inspector.Set(screen, "m_tabs", tabs);
        screen.ConfirmationWindow = confirm;
        Inspector.Set(menus, "m_states", new MenuState[] { screen });
        return screen;
    }

    /// <summary>
    /// Prints the enemy health bar's name and health when it shows or they change, as the screen would show them, and
    /// when it hides.
    /// </summary>
    class ShownBar : MonoBehaviour
    {
        string m_shown;

        void LateUpdate()
        {
            string shown = transform.Find("Name").GetComponent<Text>().text + ", health "
                + Mathf.RoundToInt(transform.Find("Fill").GetComponent<Image>().fillAmount * 100f) + "%";
            if (shown != m_shown) Debug.Log("[EnemyHealthBar] " + shown);
            m_shown = shown;
        }

        void OnDisable()
        {
            if (m_shown != null) Debug.Log("[EnemyHealthBar] hidden");
            m_shown = null;
        }
    }

    /// <summary>A data file the game ships (src/Data), copied beside the program.</summary>
    static string DataFile(string name)
    {
        return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", name));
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
