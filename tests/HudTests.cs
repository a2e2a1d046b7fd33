/*
 * Tests the HUD and the menu screens as live Unity objects built beside a test player. The helpers
 * create each object inactive, wire its serialized fields through Inspector.Set, then activate it,
 * so Awake only runs once the wiring is in place. Steps advances frames so that Start, animations
 * and timers can run. Each test then drives the UI through public calls, button events and player
 * actions such as gaining XP or taking damage. It asserts the visible result: whether objects are
 * active, their text, fill amounts, canvas alpha and sound playback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Beldavik.Saving;
using Beldavik.UI;
using DarkTonic.MasterAudio;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static ControllerTests;

/// <summary>
/// Issue 8: the HUD with its prompts, notifications, bars and buff icons, the stats screen, the
/// menu state machine and dialog boxes, the sidebar and the small UI helpers, built as the scene
/// holds them around the player.
/// </summary>
public class HudTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this setup runs before each one.
    /// GAME_DATA_PATH gets a new GUID-named temp folder each time, so no two tests share a data
    /// path.
    /// </summary>
    public HudTests()
    {
        Engine.Reset();
        SaveSystem.Session.playerStorage = null;
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "hud-tests-" + Guid.NewGuid().ToString("N")));
    }

    /// <summary>A new UI object (with a RectTransform) under the parent, holding one component.</summary>
    internal static T Ui<T>(string name, Component parent, bool active = true) where T : Component
    {
        // The RectTransform is created together with the object. The last line returns it for T ==
        // RectTransform, because that component already exists and cannot be added a second time.
        var go = new GameObject(name, typeof(RectTransform));
        // worldPositionStays is false, so the child keeps its local layout values instead of being
        // moved to keep its world position.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        // Activation is set before the component is added. With active false, Unity holds back the
        // new component's Awake until a caller activates the object, which leaves time to fill its
        // fields first.
        go.SetActive(active);
        return typeof(T) == typeof(RectTransform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }

    /// <summary>A Master Audio sound group with one variation, whose IsPlaying tells whether the group was played.</summary>
    static SoundGroupVariation SoundGroup(string name)
    {
        // The group object itself gets no component. The UI under test looks the group up by this
        // name, so the string passed in must match the sound group field it is meant for.
        var group = new GameObject(name);
        var variation = new GameObject(name + " 1");
        variation.transform.SetParent(group.transform, false);
        return variation.AddComponent<SoundGroupVariation>();
    }

    /// <summary>An inactive menu state machine, so that its states are set before Awake.</summary>
    static MenuStateMachine Machine()
    {
        var go = new GameObject("Menus");
        go.SetActive(false);
        return go.AddComponent<MenuStateMachine>();
    }

    static string DataFile(string name)
    {
        // Reads from the Data folder beside the test binaries. File.ReadAllText throws if the file
        // is not there, which fails the test before any screen is built.
        return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", name));
    }

    /// <summary>
    /// Keeps references to the HUD's parts so the tests can inspect them after UIInterface has
    /// taken ownership of the wiring.
    /// </summary>
    class Hud
    {
        public UIInterface Ui;
        public GameObject Interact, Tip, Climb, LevelUp;
        public NotificationPopup Popup;
        public GameObject PopupRoot;
        public RectTransform PopupRect;
        public Text PopupText;
        public RectTransform BuffRoot;
        public SoundGroupVariation LevelUpSound;
    }

    /// <summary>The HUD as the scene holds it; its Awake needs the player to exist.</summary>
    static Hud BuildHud()
    {
        var hud = new Hud();
        // The root stays inactive until the last line, so UIInterface's Awake sees every field
        // below already set.
        var root = new GameObject("HUD", typeof(RectTransform));
        root.SetActive(false);
        hud.Ui = root.AddComponent<UIInterface>();

        // The prompts start inactive, which lets the tests prove that a Show or Toggle call is
        // what turns them on.
        hud.Interact = Ui<RectTransform>("Interact", hud.Ui, false).gameObject;
        Ui<Text>("Text", hud.Interact.transform);
        hud.Tip = Ui<RectTransform>("Tip", hud.Ui, false).gameObject;
        Ui<Text>("Text", hud.Tip.transform);
        hud.Climb = Ui<RectTransform>("Climb", hud.Ui, false).gameObject;
        hud.LevelUp = Ui<Animator>("LevelUp", hud.Ui, false).gameObject;
        // Its name matches the m_levelUpSoundGroup string set further down. The first test checks
        // this variation's IsPlaying to see the level-up cue.
        hud.LevelUpSound = SoundGroup("LevelUp");

        hud.Popup = Ui<NotificationPopup>("Notification", hud.Ui);
        // The popup root starts hidden. The notification test expects it to become active only
        // while a message is on screen.
        hud.PopupRoot = Ui<RectTransform>("Root", hud.Popup, false).gameObject;
        hud.PopupRect = Ui<RectTransform>("Popup", hud.PopupRoot.transform);
        hud.PopupText = Ui<Text>("Text", hud.PopupRect);
        Inspector.Set(hud.Popup, "m_root", hud.PopupRoot.transform);
        Inspector.Set(hud.Popup, "m_popup", hud.PopupRect);
        Inspector.Set(hud.Popup, "m_text", hud.PopupText);
        Inspector.Set(hud.Popup, "m_showTime", 2f);
        // The scale-up and scale-down times are a quarter second on both axes.
        Inspector.Set(hud.Popup, "m_scaleUpTime", new Vector2(0.25f, 0.25f));
        Inspector.Set(hud.Popup, "m_scaleDownTime", new Vector2(0.25f, 0.25f));

        // The prefab has no parent and stays inactive, so it never shows by itself. The buff test
        // expects icons to be instantiated from it under BuffRoot.
        var buffIcon = Ui<BuffIcon>("BuffIcon", null, false);
        Inspector.Set(buffIcon, "m_icon", Ui<Image>("Icon", buffIcon));
        Inspector.Set(buffIcon, "m_cooldownLayer", Ui<Image>("Cooldown", buffIcon));
        hud.BuffRoot = Ui<RectTransform>("Buffs", hud.Ui);

        Inspector.Set(hud.Ui, "m_interactPrompt", hud.Interact);
        Inspector.Set(hud.Ui, "m_tip", hud.Tip);
        Inspector.Set(hud.Ui, "m_climbPrompt", hud.Climb);
        Inspector.Set(hud.Ui, "m_levelUpPrompt", hud.LevelUp);
        Inspector.Set(hud.Ui, "m_levelUpSoundGroup", "LevelUp");
        Inspector.Set(hud.Ui, "m_notificationPopup", hud.Popup);
        Inspector.Set(hud.Ui, "m_buffIconPrefab", buffIcon.gameObject);
        Inspector.Set(hud.Ui, "m_buffIconRoot", hud.BuffRoot);
        // This caps the buff icons. The buff test shows at most one icon at a time, so it never
        // reaches the cap.
        Inspector.Set(hud.Ui, "m_maxBuffIcons", 4);
        root.SetActive(true);
        return hud;
    }

    /// <summary>The player (see PlayerTests) and the HUD beside it; a frame runs the HUD's Start.</summary>
    static PlayerHumanoidController Player(out Hud hud, int mageAttributePoints = 0)
    {
        var player = PlayerTests.Player();
        // Mage points are set before the HUD exists. The first test passes 2 and expects the
        // level-up cue at start; the default of 0 keeps that cue off.
        player.ClassManager.Mage.AttributePoints = mageAttributePoints;
        hud = BuildHud();
        Steps(1);
        return player;
    }

    [Fact]
    public void HudIsTheSingleInstanceShowsItsPromptsAndTheLevelUpCue()
    {
        Hud hud;
        // The 2 unspent mage points are why the level-up prompt and its sound are expected right
        // after the first frame.
        var player = Player(out hud, mageAttributePoints: 2);
        Assert.Same(hud.Ui, UIInterface.Instance);
        Assert.True(hud.LevelUp.activeSelf);
        Assert.True(hud.LevelUpSound.IsPlaying);

        hud.Ui.ShowInteractPrompt();
        hud.Ui.SetInteractMessage("Open the chest");
        Assert.True(hud.Interact.activeSelf);
        Assert.Equal("Open the chest", hud.Interact.GetComponentInChildren<Text>().text);
        hud.Ui.HideInteractPrompt();
        Assert.False(hud.Interact.activeSelf);
        hud.Ui.ShowTipPrompt();
        hud.Ui.SetTipMessage("Hold to sprint");
        Assert.Equal("Hold to sprint", hud.Tip.GetComponentInChildren<Text>().text);
        Assert.True(hud.Tip.activeSelf);
        hud.Ui.ToggleClimbPrompt(true);
        Assert.True(hud.Climb.activeSelf);
        hud.Ui.HideClimbPrompt();
        Assert.False(hud.Climb.activeSelf);

        // The prompt is hidden and its trigger cleared first, so the next asserts can only pass if
        // GainXP(100) itself raises the level-up cue again.
        hud.Ui.HideLevelUpPrompt();
        hud.LevelUp.GetComponent<Animator>().ResetTrigger("EnterScreen");
        player.Character.GainXP(100);
        Assert.True(hud.LevelUp.activeSelf);
        Assert.True(hud.LevelUp.GetComponent<Animator>().IsTriggerSet("EnterScreen"));

        // A second HUD is built and run for a frame. Instance must still be the first HUD, so a
        // later copy does not replace the existing one.
        BuildHud();
        Steps(1);
        Assert.Same(hud.Ui, UIInterface.Instance);
    }

    [Fact]
    public void NotificationScalesInStaysItsTimeClosesAndIsDroppedWhileTheHudIsHidden()
    {
        Hud hud;
        Player(out hud);

        // Gaining 50 XP pushes a "+50 XP" notification. The popup starts at scale 0 and reaches
        // full size within 9 frames. It is still shown after 54 frames and closed after 84, which
        // puts its show time of 2 seconds plus the scale-down inside that window.
        PlayerController.GetInstance().Character.GainXP(50);
        Assert.True(hud.PopupRoot.activeSelf);
        Assert.Equal("+50 XP", hud.PopupText.text);
        Assert.Equal(0f, hud.PopupRect.localScale.x);
        Steps(9);
        Assert.Equal(new Vector2(1f, 1f), (Vector2)hud.PopupRect.localScale);
        Steps(45);
        Assert.True(hud.PopupRoot.activeSelf);
        Steps(30);
        Assert.False(hud.PopupRoot.activeSelf);

        // Hiding the HUD sets its CanvasGroup alpha to 0. A notification pushed while it is hidden
        // is dropped: the root stays inactive and the text still reads the old "+50 XP".
        PlayerController.GetInstance().SetHUDVisibility(false);
        Assert.Equal(0f, hud.Ui.GetComponent<CanvasGroup>().alpha);
        hud.Ui.PushNotification("Skill ready");
        Assert.False(hud.PopupRoot.activeSelf);
        Assert.Equal("+50 XP", hud.PopupText.text);
    }

    [Fact]
    public void BarsFollowTheCurrentClassAndTheEnemyBarFollowsTheTarget()
    {
        Hud hud;
        var player = Player(out hud);
        var bars = new GameObject("Bars", typeof(RectTransform));
        var health = Ui<HealthBar>("Health", bars.transform);
        var energy = Ui<EnergyBar>("Energy", bars.transform);
        var xp = Ui<XPBar>("XP", bars.transform);
        // The enemy bar is wired while inactive and then switched on. After one frame it must be
        // inactive again, so the bar hides itself while there is no target.
        var enemy = Ui<EnemyHealthBar>("Enemy", bars.transform, false);
        Inspector.Set(enemy, "m_healthBar", Ui<Image>("Fill", enemy));
        Inspector.Set(enemy, "m_enemyName", Ui<Text>("Name", enemy));
        enemy.gameObject.SetActive(true);
        Steps(1);
        Image healthFill = health.GetComponent<Image>(), energyFill = energy.GetComponent<Image>(), xpFill = xp.GetComponent<Image>();
        Assert.Equal(1f, healthFill.fillAmount);
        Assert.Equal(0f, xpFill.fillAmount);
        Assert.False(enemy.gameObject.activeSelf);

        // The fills imply the warrior's maximums. 30 damage leaving 0.7 means 100 health, 25
        // energy leaving 0.5 means 50 energy, and 50 XP filling half means 100 XP for the next
        // level.
        player.Character.TakeDamage(null, 30);
        player.Character.ConsumeEnergy(25);
        player.Character.GainXP(50);
        Assert.Equal(0.7f, healthFill.fillAmount, 3);
        Assert.Equal(0.5f, energyFill.fillAmount, 3);
        Assert.Equal(0.5f, xpFill.fillAmount, 3);
        // After switching to the Ranger, both bars read full. The bars therefore follow the new
        // class's own values, not the warrior's losses.
        player.ClassManager.ChangeClass(PlayerClassType.Ranger);
        Assert.Equal(1f, healthFill.fillAmount);
        Assert.Equal(1f, energyFill.fillAmount);

        // The wolf has 80 health. Its bar should show the override name, and 20 damage should
        // leave 60/80 = 0.75. Killing it hides the bar.
        var wolf = CharacterTests.Npc(80, 10);
        wolf.gameObject.AddComponent<OverrideActorName>().overrideName = "Grey Wolf";
        var combat = player.GetComponent<PlayerCombatController>();
        combat.OnRegisterEnemy(wolf);
        Assert.True(enemy.gameObject.activeSelf);
        Assert.Equal("Grey Wolf", enemy.GetComponentInChildren<Text>().text);
        wolf.TakeDamage(null, 20);
        Assert.Equal(0.75f, enemy.GetComponentsInChildren<Image>()[0].fillAmount, 3);
        wolf.Kill();
        Assert.False(enemy.gameObject.activeSelf);

        // The bear has no OverrideActorName, so the bar should fall back to the object's name.
        // Unregistering the current target hides the bar again.
        var bear = CharacterTests.Npc(100, 10);
        combat.OnUnregisterEnemy(wolf);
        combat.OnRegisterEnemy(bear);
        Assert.Equal(bear.name, enemy.GetComponentInChildren<Text>().text);
        combat.OnUnregisterEnemy(bear);
        Assert.False(enemy.gameObject.activeSelf);
    }

    [Fact]
    public void EachShownBuffGetsAPooledIconWhoseCooldownFollowsItsProgress()
    {
        Hud hud;
        var player = Player(out hud);
        var item = new UsableItem { inventoryIcon = new Sprite { name = "ArmorIcon" } };
        var shown = new ArmorBuff(item, 3f) { Armor = 5 };
        // HideInUI keeps this buff from getting an icon. That is why only the shown buff produces
        // the single icon below.
        var hidden = new ArmorBuff(item, 3f) { Armor = 1, HideInUI = true };

        player.Character.AddBuff(hidden);
        player.Character.AddBuff(shown);
        BuffIcon[] icons = hud.BuffRoot.GetComponentsInChildren<BuffIcon>();
        Assert.Single(icons);
        // The first Image is the icon, holding the item's inventory sprite. The second is the
        // cooldown layer.
        Assert.Equal("ArmorIcon", icons[0].GetComponentsInChildren<Image>()[0].overrideSprite.name);
        // The buff lasts 3 seconds. The assert expects 45 frames to bring the cooldown fill to
        // half, compared to one decimal place.
        Steps(45);
        Assert.Equal(0.5f, icons[0].GetComponentsInChildren<Image>()[1].fillAmount, 1);

        player.Character.RemoveBuff(shown);
        Assert.Empty(hud.BuffRoot.GetComponentsInChildren<BuffIcon>());
        // After removal no icon is left. A new buff must get back the very same BuffIcon instance,
        // so icons are pooled and reused, not destroyed and made again.
        player.Character.AddBuff(new ArmorBuff(item, 3f));
        Assert.Same(icons[0], hud.BuffRoot.GetComponentsInChildren<BuffIcon>().Single());
    }

    /// <summary>
    /// Keeps the stats screen's parts and offers small lookups that read rows and press buttons the
    /// way a player would.
    /// </summary>
    class Stats
    {
        public UIStatsScreen Screen;
        public Text Level, Points;
        public Image XPBar;
        public GameObject Confirmation;
        public Transform AttributeList, StatList;
        public PlayerClassTab[] Tabs;

        /// <summary>The value text of the row whose name text is the given name.</summary>
        public string Row(Transform list, string name)
        {
            // This loop walks every child, the inactive template included. The activeSelf check
            // skips the template. texts[0] is the name and texts[1] the value, because each row
            // creates Name before Value. It returns null when no active row has that name.
            foreach (Transform row in list)
            {
                Text[] texts = row.GetComponentsInChildren<Text>();
                if (row.gameObject.activeSelf && texts[0].text == name) return texts[1].text;
            }
            return null;
        }

        public void Spend(string attribute)
        {
            // GetComponentsInChildren without includeInactive skips the inactive template. Each
            // real field's first Text is its name, and every field whose name matches gets its
            // increase button pressed.
            foreach (AttributeField field in AttributeList.GetComponentsInChildren<AttributeField>())
                if (field.GetComponentInChildren<Text>().text == attribute)
                    field.GetComponentInChildren<Button>().onClick.Invoke();
        }
    }

    /// <summary>The stats screen in its menu state machine, reading the shipped XML rows.</summary>
    static Stats BuildStatsScreen()
    {
        var stats = new Stats();
        // The machine is inactive and gets no start state. The screen therefore begins closed, and
        // the first stats test asserts alpha 0 until the screen is opened.
        var machine = Machine();
        var root = new GameObject("StatsScreen", typeof(RectTransform));
        root.SetActive(false);
        stats.Screen = root.AddComponent<UIStatsScreen>();
        stats.Screen.ID = "UIStatsScreen";

        // Both row templates stay inactive. The screen is expected to clone them from the shipped
        // XML into their parent lists, which this helper stores as AttributeList and StatList.
        var attributeTemplate = Ui<AttributeField>("Attribute", Ui<RectTransform>("Attributes", stats.Screen), false);
        Inspector.Set(attributeTemplate, "m_attributeNameText", Ui<Text>("Name", attributeTemplate));
        Inspector.Set(attributeTemplate, "m_attributeValueText", Ui<Text>("Value", attributeTemplate));
        Inspector.Set(attributeTemplate, "m_attributeTooltipText", Ui<Text>("Tooltip", attributeTemplate));
        Inspector.Set(attributeTemplate, "m_increaseButton", Ui<Button>("Increase", attributeTemplate));
        var statTemplate = Ui<StatField>("Stat", Ui<RectTransform>("Stats", stats.Screen), false);
        Inspector.Set(statTemplate, "m_statNameText", Ui<Text>("Name", statTemplate));
        Inspector.Set(statTemplate, "m_statValueText", Ui<Text>("Value", statTemplate));
        Inspector.Set(statTemplate, "m_statTooltipText", Ui<Text>("Tooltip", statTemplate));
        stats.AttributeList = attributeTemplate.transform.parent;
        stats.StatList = statTemplate.transform.parent;

        var tabs = new List<PlayerClassTab>();
        // The tabs are created in this order, so Tabs[0] is Warrior, Tabs[1] is Ranger and Tabs[2]
        // is Mage. Each tab is activated only after its content and sprites are set.
        foreach (PlayerClassType type in new[] { PlayerClassType.Warrior, PlayerClassType.Ranger, PlayerClassType.Mage })
        {
            var tab = Ui<RectTransform>(type + "Tab", stats.Screen, false);
            Ui<Text>("Text", tab);
            var classTab = tab.gameObject.AddComponent<PlayerClassTab>();
            Inspector.Set(classTab, "m_content", type);
            Inspector.Set(classTab, "m_normal", new Sprite { name = "normal" });
            Inspector.Set(classTab, "m_selected", new Sprite { name = "selected" });
            tab.gameObject.SetActive(true);
            tabs.Add(classTab);
        }
        stats.Tabs = tabs.ToArray();

        stats.Level = Ui<Text>("Level", stats.Screen);
        stats.Points = Ui<Text>("Points", stats.Screen);
        stats.XPBar = Ui<Image>("XPBar", stats.Screen);
        stats.Confirmation = Ui<RectTransform>("Confirm", stats.Screen, false).gameObject;
        Inspector.Set(stats.Screen, "m_menuStateMachine", machine);
        Inspector.Set(stats.Screen, "m_attributeData", new TextAsset(DataFile("AttributeData.xml")));
        Inspector.Set(stats.Screen, "m_statData", new TextAsset(DataFile("StatData.xml")));
        Inspector.Set(stats.Screen, "m_classIcon", Ui<Image>("Icon", stats.Screen));
        Inspector.Set(stats.Screen, "m_level", stats.Level);
        Inspector.Set(stats.Screen, "m_experiencePreviousText", Ui<Text>("XPPrevious", stats.Screen));
        Inspector.Set(stats.Screen, "m_experienceNextText", Ui<Text>("XPNext", stats.Screen));
        Inspector.Set(stats.Screen, "m_experienceBar", stats.XPBar);
        Inspector.Set(stats.Screen, "m_attributePoints", stats.Points);
        Inspector.Set(stats.Screen, "m_attributeFieldTemplate", attributeTemplate.gameObject);
        Inspector.Set(stats.Screen, "m_statFieldTemplate", statTemplate.gameObject);
        Inspector.Set(stats.Screen, "m_statsScrollRect", Ui<ScrollRect>("Scroll", stats.Screen));
        Inspector.Set(stats.Screen, "m_tabs", stats.Tabs);
        stats.Screen.ConfirmationWindow = stats.Confirmation;
        Inspector.Set(machine, "m_states", new MenuState[] { stats.Screen });
        // The screen is activated before its machine. One frame then lets both finish Awake and
        // Start before the test uses them.
        root.SetActive(true);
        machine.gameObject.SetActive(true);
        Steps(1);
        return stats;
    }

    [Fact]
    public void StatsScreenOpensPausedShowsEachClassFromTheXmlRowsAndSwitchesClass()
    {
        Hud hud;
        var player = Player(out hud);
        // 150 XP should give level 2 with the XP bar a quarter full. The mage is locked, and the
        // ranger gets 7 points so that switching classes shows in the points text.
        player.Character.GainXP(150);
        Inspector.Set(player.ClassManager, "m_isMageUnlocked", false);
        player.ClassManager.Ranger.AttributePoints = 7;
        var stats = BuildStatsScreen();
        Assert.Equal(0f, stats.Screen.GetComponent<CanvasGroup>().alpha);

        // The input action opens the screen and pauses time. The HUD's first Animator (the
        // level-up prompt) must stay hidden while the screen is open.
        Press("StatsWindow");
        Assert.True(stats.Screen.IsOpen);
        Assert.True(TimeManager.IsPaused);
        Assert.Equal(1f, stats.Screen.GetComponent<CanvasGroup>().alpha);
        Assert.False(UIInterface.Instance.GetComponentsInChildren<Animator>(true)[0].gameObject.activeSelf);
        Assert.Equal("Level 2", stats.Level.text);
        Assert.Equal(0.25f, stats.XPBar.fillAmount, 3);
        Assert.Equal("3", stats.Points.text);
        Assert.Equal(5, stats.AttributeList.GetComponentsInChildren<AttributeField>().Length);
        // The XML data is expected to yield 5 attribute rows and 27 stat rows. The warrior's
        // Health row reads 110.
        Assert.Equal(27, stats.StatList.GetComponentsInChildren<StatField>().Length);
        Assert.Equal("110", stats.Row(stats.StatList, "Health"));
        Assert.Equal("selected", stats.Tabs[0].GetComponent<Image>().overrideSprite.name);
        Assert.False(stats.Tabs[2].Interactable);

        // Cycling goes Warrior, then Ranger (7), then Warrior (3) again, skipping the locked Mage.
        // Pressing the non-interactable Mage tab leaves the Warrior tab selected.
        stats.Screen.ShowNextPlayerClassStats();
        Assert.Equal("7", stats.Points.text);
        Assert.Equal("selected", stats.Tabs[1].GetComponent<Image>().overrideSprite.name);
        stats.Screen.ShowNextPlayerClassStats();
        Assert.Equal("3", stats.Points.text);
        stats.Tabs[2].OnPointerDown(new PointerEventData(null));
        Assert.Equal("selected", stats.Tabs[0].GetComponent<Image>().overrideSprite.name);
        stats.Tabs[1].OnPointerDown(new PointerEventData(null));
        Assert.Equal("7", stats.Points.text);

        // No points were spent, so asking for confirmation closes the screen at once and unpauses
        // time without showing the window.
        stats.Screen.ShowConfirmation();
        Assert.False(stats.Screen.IsOpen);
        Assert.False(TimeManager.IsPaused);
    }

    [Fact]
    public void SpentPointsRecalculateStatsAndClosingAsksToKeepOrRevertThem()
    {
        Hud hud;
        var player = Player(out hud);
        // At level 2 the warrior has 3 points. One Vitality point is expected to raise Health from
        // 110 to 120.
        player.Character.GainXP(100);
        var warrior = player.ClassManager.Warrior;
        var stats = BuildStatsScreen();

        stats.Screen.Open();
        stats.Spend("Vitality");
        stats.Spend("Strength");
        Assert.Equal("1", stats.Points.text);
        Assert.Equal("120", stats.Row(stats.StatList, "Health"));
        Assert.Equal("1", stats.Row(stats.AttributeList, "Vitality"));
        // Spent points keep the screen open and show the confirmation window. RevertState must
        // restore all 3 points, Vitality 0 and MaxHealth 110.
        stats.Screen.ShowConfirmation();
        Assert.True(stats.Confirmation.activeSelf);
        Assert.True(stats.Screen.IsOpen);
        stats.Screen.RevertState();
        Assert.False(stats.Screen.IsOpen);
        Assert.Equal(3, warrior.AttributePoints);
        Assert.Equal(0, warrior.Attributes.GetAttribute(CharacterAttributeID.Vitality));
        Assert.Equal(110, warrior.Stats.MaxHealth);

        stats.Screen.Open();
        // There are only 3 points, so the fourth Wisdom press must change nothing. Wisdom stops at
        // 3 with 0 points left.
        stats.Spend("Wisdom");
        stats.Spend("Wisdom");
        stats.Spend("Wisdom");
        stats.Spend("Wisdom");
        Assert.Equal(0, warrior.AttributePoints);
        Assert.Equal(3, warrior.Attributes.GetAttribute(CharacterAttributeID.Wisdom));
        stats.Screen.ShowConfirmation();
        // Confirming hides the window, closes the screen, unpauses time and keeps the spent
        // Wisdom.
        stats.Screen.ConfirmState();
        Assert.False(stats.Confirmation.activeSelf);
        Assert.False(stats.Screen.IsOpen);
        Assert.False(TimeManager.IsPaused);
        Assert.Equal(3, warrior.Attributes.GetAttribute(CharacterAttributeID.Wisdom));
    }

    class TestScreen : MenuState
    {
        public List<string> Log = new List<string>();
        /// <summary>
        /// The log entries record IsOpen as it is after the base call. The tests read them to check
        /// whether the state counts as open after entering and after exiting.
        /// </summary>
        public override void OnEnter() { base.OnEnter(); Log.Add("enter " + ID + (IsOpen ? " open" : "")); }
        public override void OnExit() { base.OnExit(); Log.Add("exit " + ID + (IsOpen ? " open" : "")); }
    }

    [Fact]
    public void StateMachinePushesAndPopsScreensByIdAndADialogFinishesWithTheAnswer()
    {
        var machine = Machine();
        var main = Ui<TestScreen>("Main", null);
        main.ID = "Main";
        var options = Ui<TestScreen>("Options", null);
        options.ID = "Options";
        // Main is the start state, so it opens on the first frame while Options stays hidden at
        // alpha 0.
        Inspector.Set(machine, "m_states", new MenuState[] { main, options });
        Inspector.Set(machine, "m_startState", "Main");
        machine.gameObject.SetActive(true);
        Steps(1);
        Assert.True(main.IsOpen);
        Assert.Equal(0f, options.GetComponent<CanvasGroup>().alpha);

        // Pushing a state keeps the one below visible but not interactable. Pushing an unknown ID
        // changes nothing, so the following pop closes Options and gives focus back to Main.
        machine.PushState("Options");
        Assert.True(options.IsOpen && options.GetComponent<CanvasGroup>().interactable);
        Assert.False(main.GetComponent<CanvasGroup>().interactable);
        Assert.Equal(1f, main.GetComponent<CanvasGroup>().alpha);
        machine.PushState("Missing");
        machine.PopState();
        Assert.False(options.IsOpen);
        Assert.Equal(0f, options.GetComponent<CanvasGroup>().alpha);
        Assert.True(main.GetComponent<CanvasGroup>().interactable);
        // Main is entered once and never exited. Options logs its exit with IsOpen already false.
        Assert.Equal(new[] { "enter Main open" }, main.Log);
        Assert.Equal(new[] { "enter Options open", "exit Options" }, options.Log);

        var box = Ui<UIDialogBox>("Dialog", null, false);
        var message = Ui<Text>("Message", box);
        Button ok = Ui<Button>("OK", box), accept = Ui<Button>("Accept", box), decline = Ui<Button>("Decline", box);
        Inspector.Set(box, "m_message", message);
        Inspector.Set(box, "m_okButton", ok);
        Inspector.Set(box, "m_acceptButton", accept);
        Inspector.Set(box, "m_declineButton", decline);

        // Open shows only the buttons of the chosen layout and returns a running task. The button
        // pressed ends it: Decline gives false, OK gives true. Either way the box is hidden again.
        var task = box.Open("Travel there?", UIDialogBox.ButtonLayout.AcceptAndDecline);
        Assert.True(box.gameObject.activeSelf && accept.gameObject.activeSelf && decline.gameObject.activeSelf);
        Assert.False(ok.gameObject.activeSelf);
        Assert.Equal("Travel there?", message.text);
        Assert.True(task.IsRunning);
        decline.onClick.Invoke();
        Assert.False(task.IsRunning);
        Assert.False(task.Value);
        Assert.False(box.gameObject.activeSelf);

        task = box.Open("Saved!", UIDialogBox.ButtonLayout.OK);
        Assert.False(accept.gameObject.activeSelf);
        ok.onClick.Invoke();
        Assert.True(task.Value);
    }

    [Fact]
    public void UnfocusedOrHiddenParentStatesBlockClicksAndReopeningADialogDeclinesTheOldQuestion()
    {
        // Inner is a child of Outer, and the Buy button sits inside Inner.
        var outer = Ui<TestScreen>("Outer", null);
        var inner = Ui<TestScreen>("Inner", outer);
        var button = Ui<Button>("Buy", inner);
        int clicks = 0;
        button.onClick.AddListener(() => clicks++);
        var click = new PointerEventData(null) { button = PointerEventData.InputButton.Left };
        Assert.True(inner.VisibleInHierarchy);
        // A click only counts while the inner state has focus. After the parent is hidden, the
        // inner state stays VisibleSelf but is not visible in the hierarchy, and clicks are
        // ignored again.
        inner.HasFocusSelf = false;
        button.OnPointerClick(click);
        inner.HasFocusSelf = true;
        button.OnPointerClick(click);
        Assert.Equal(1, clicks);
        outer.VisibleSelf = false;
        Assert.True(inner.VisibleSelf);
        Assert.False(inner.VisibleInHierarchy);
        button.OnPointerClick(click);
        Assert.Equal(1, clicks);

        var box = Ui<UIDialogBox>("Dialog", null, false);
        Inspector.Set(box, "m_message", Ui<Text>("Message", box));
        foreach (string name in new[] { "m_okButton", "m_acceptButton", "m_declineButton" })
            Inspector.Set(box, name, Ui<Button>(name, box));
        // Opening the box while a question is still pending ends the first task with false. The
        // new question keeps running.
        var first = box.Open("Overwrite the cloud save?", UIDialogBox.ButtonLayout.AcceptAndDecline);
        var second = box.Open("Disconnected!", UIDialogBox.ButtonLayout.OK);
        Assert.False(first.IsRunning);
        Assert.False(first.Value);
        Assert.True(second.IsRunning);
    }

    [Fact]
    public void SidebarOpensAndClosesWithItsEvents()
    {
        var sidebar = Ui<MenuSidebar>("Sidebar", null, false);
        var events = new List<string>();
        // The events are set as m_onOpen, m_onClose and m_onForceClose. Each listener captures the
        // foreach variable of its own pass, so it logs its own name.
        foreach (string name in new[] { "Open", "Close", "ForceClose" })
        {
            var unityEvent = new UnityEvent();
            unityEvent.AddListener(() => events.Add(name));
            Inspector.Set(sidebar, "m_on" + name, unityEvent);
        }
        var button = Ui<MenuSidebarButton>("SidebarButton", null);
        var tracker = Ui<RectTransform>("QuestTracker", null).gameObject;
        Inspector.Set(button, "m_sideBar", sidebar.gameObject);
        Inspector.Set(button, "m_questTracker", tracker);

        // Opening the sidebar activates it and hides both the button and the quest tracker.
        button.OpenSideBar();
        Assert.True(sidebar.gameObject.activeSelf);
        Assert.False(button.gameObject.activeSelf);
        Assert.False(tracker.activeSelf);
        sidebar.Close();
        sidebar.ForceClose();
        Assert.Equal(new[] { "Open", "Close", "ForceClose" }, events);
    }

    [Fact]
    public void SmallHelpersHideScrollbarsStepScrollPlaySoundsScrollTextAndPassRaycasts()
    {
        var view = Ui<RectTransform>("View", null, false);
        var scroll = view.gameObject.AddComponent<ScrollRect>();
        var content = Ui<RectTransform>("Content", view);
        for (int i = 0; i < 8; i++) Ui<RectTransform>("Row" + i, content);
        scroll.content = content;
        var bar = Ui<Scrollbar>("Vertical", view);
        scroll.verticalScrollbar = bar;
        // The helpers are added while the view is inactive. The view is activated only once they
        // are all set.
        var autoHide = view.gameObject.AddComponent<AutoHideScrollbar>();
        Inspector.Set(autoHide, "m_vertical", true);
        Inspector.Set(autoHide, "m_verticalScrollbar", bar.gameObject);
        var stepper = view.gameObject.AddComponent<IncrementScrollViewPosition>();
        view.gameObject.SetActive(true);
        // A scrollbar size of 1 means the content fits, and the bar hides after a frame. At 0.5 it
        // shows again.
        bar.size = 1f;
        Steps(1);
        Assert.False(bar.gameObject.activeSelf);
        bar.size = 0.5f;
        Steps(1);
        Assert.True(bar.gameObject.activeSelf);
        // From the bottom, one ScrollUp is expected to reach 0.5. Two more must stop at the top,
        // 1, and go no further.
        scroll.verticalNormalizedPosition = 0f;
        stepper.ScrollUp();
        Assert.Equal(0.5f, scroll.verticalNormalizedPosition, 3);
        stepper.ScrollUp();
        stepper.ScrollUp();
        Assert.Equal(1f, scroll.verticalNormalizedPosition);

        var click = Ui<Button>("Close", null, false);
        // The sound group is created after the component is set up but before the button is
        // activated and clicked. Clicking must play the "Click" group.
        Inspector.Set(click.gameObject.AddComponent<PlaySoundOnClick>(), "m_soundGroup", "Click");
        var sound = SoundGroup("Click");
        click.gameObject.SetActive(true);
        click.onClick.Invoke();
        Assert.True(sound.IsPlaying);

        var marquee = Ui<UIScrollingText>("Marquee", null, false);
        // The 300-wide text overflows the 100-wide marquee. The copy sits 320 to the right, so it
        // trails the main text by a 20-unit gap.
        marquee.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 20f);
        var layout = Ui<RectTransform>("Layout", marquee);
        var main = Ui<Text>("Main", layout);
        var copy = Ui<Text>("Copy", layout);
        main.rectTransform.sizeDelta = new Vector2(300f, 20f);
        copy.rectTransform.anchoredPosition = new Vector2(320f, 0f);
        Inspector.Set(marquee, "layoutRoot", layout);
        Inspector.Set(marquee, "mainTextField", main);
        Inspector.Set(marquee, "secondaryTextField", copy);
        Inspector.Set(marquee, "scrollSpeed", 300f);
        Inspector.Set(marquee, "scrollDelay", 0.5f);
        marquee.gameObject.SetActive(true);
        // Setting the text copies it into the secondary field. The layout stays at 0 for the first
        // 10 frames, during the 0.5 s delay. Fifteen frames later it has moved left of -50 at a
        // speed of 300. By 55 frames it is back at 0.
        marquee.text = "A very long quest title that does not fit";
        Assert.Equal(marquee.text, copy.text);
        Steps(10);
        Assert.Equal(0f, layout.anchoredPosition.x);
        Steps(15);
        Assert.True(layout.anchoredPosition.x < -50f);
        Steps(30);
        Assert.Equal(0f, layout.anchoredPosition.x);

        ICanvasRaycastFilter filter = Ui<GraphicIgnoreRaycast>("Overlay", null);
        // The filter turns the overlay's raycast down here, so the overlay does not block clicks
        // behind it.
        Assert.False(filter.IsRaycastLocationValid(Vector2.zero, null));
    }
}
