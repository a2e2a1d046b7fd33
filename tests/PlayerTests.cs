/*
 * Builds a player the way a scene holds it: camera, gem shop and HUD prefabs, three classes, and
 * the regeneration and fall damage components. The tests check class takeover on death, class
 * changes, levelling, regeneration rates, fall damage, the gold and XP buffs, the Warrior's weapon
 * and a save round trip. Prefab registers each built object under a resource path so the player
 * can find it through Resources.Load. Player sets every inspector field while the root is
 * inactive, activates it and then runs frames until it is initialised; other test classes build
 * their player and HUD with the same calls. Each test starts from a reset engine, no stored player
 * and its own data folder.
 */
using System;
using System.IO;
using Beldavik.Customization;
using Beldavik.Saving;
using Beldavik.UI;
using ProtoBuf;
using RAIN.Entities;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ControllerTests;

/// <summary>
/// Issue 4: the player's three classes, stats, levelling, regeneration, fall damage and the
/// double-gold and double-XP buffs, through a player built as the scene holds it, with the game's
/// own item data (src/Data/Items.xml).
/// </summary>
public class PlayerTests
{
    public PlayerTests()
    {
        Engine.Reset();
        SaveSystem.Session.playerStorage = null;
        // Each test instance points GAME_DATA_PATH at a fresh, uniquely named folder under the
        // temp path, so data written there by one test is never read by another.
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "player-tests-" + Guid.NewGuid().ToString("N")));
    }

    /// <summary>The game's item data (src/Data/Items.xml), copied beside the tests.</summary>
    static string ItemsFile()
    {
        // The item data is expected in a Data folder beside the test assembly.
        return Path.Combine(AppContext.BaseDirectory, "Data", "Items.xml");
    }

    /// <summary>
    /// The object is built while inactive, so components added by build do not wake before their
    /// fields are set; registering it under path makes it loadable through Resources, and it is
    /// returned active.
    /// </summary>
    internal static GameObject Prefab(string path, Action<GameObject> build)
    {
        var go = new GameObject(path);
        go.SetActive(false);
        build(go);
        Resources.Register(path, go);
        go.SetActive(true);
        return go;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>The HUD prefab (notification popup, buff icon root, climb, level-up and interact prompts).</summary>
    internal static GameObject Hud()
    {
        return Prefab("Test/HUD", go =>
        {
            var ui = go.AddComponent<UIInterface>();
            var popup = Child(go, "Notification").AddComponent<NotificationPopup>();
            // m_root and m_popup are the same RectTransform, the one added on this line.
            Inspector.Set(popup, "m_root", popup.gameObject.AddComponent<RectTransform>());
            Inspector.Set(popup, "m_popup", popup.GetComponent<RectTransform>());
            Inspector.Set(popup, "m_text", Child(popup.gameObject, "Text").AddComponent<Text>());
            Inspector.Set(popup, "m_showTime", 2f);
            Inspector.Set(ui, "m_notificationPopup", popup);
            Inspector.Set(ui, "m_buffIconRoot", Child(go, "Buffs").AddComponent<RectTransform>());
            // Each prompt gets an Animator and starts hidden.
            foreach (string prompt in new[] { "m_climbPrompt", "m_levelUpPrompt", "m_interactPrompt" })
            {
                var promptObject = Child(go, prompt);
                promptObject.AddComponent<Animator>();
                promptObject.SetActive(false);
                Inspector.Set(ui, prompt, promptObject);
            }
        });
    }

    /// <summary>
    /// The player with camera and gem shop prefabs (and a HUD prefab when asked), an AI entity and three classes
    /// (100 health, 50 energy, +10 health a level; the Warrior wears the weapon asked for, the iron sword by default,
    /// and blocks at random by blockChance; the sword's model is the test's own, if it brought one), regeneration and
    /// fall damage, set up before Awake as a scene load does;
    /// frames then run until it is initialised. Other parts' tests build their player with it too.
    /// </summary>
    internal static PlayerHumanoidController Player(int healthRegen = 0, int blockChance = 0, bool withHud = false, int warriorWeaponID = 1, Transform parent = null)
    {
        // The game's item data, unless the test brought its own.
        if (Resources.Load<TextAsset>(ItemDatabase.ResourcePath) == null)
            Resources.Register(ItemDatabase.ResourcePath, new TextAsset(File.ReadAllText(ItemsFile())));
        // These prefabs are registered again on every call, while the item data and the sword
        // model above and below are registered only when a test has not brought its own.
        GameObject camera = Prefab("Test/Camera", go => go.AddComponent<SimpleRpgCamera>());
        GameObject gemShop = Prefab("Test/GemShop", go => go.AddComponent<GemShop>());
        if (Resources.Load<GameObject>("Items/IronSword") == null)
            Prefab("Items/IronSword", go => { });
        GameObject hud = Hud();

        // The root stays inactive until every field below is set, so no Awake sees an unset field;
        // an optional parent puts the player under another transform.
        var root = new GameObject("Player");
        root.SetActive(false);
        if (parent != null) root.transform.SetParent(parent, false);
        root.AddComponent<CharacterController>();
        root.AddComponent<PlayerCharacter>();
        root.AddComponent<PlayerCombatController>();
        root.AddComponent<Inventory>();
        root.AddComponent<SkillManager>();
        root.AddComponent<FetchQuestTrackingSystem>();
        root.AddComponent<PlayerDataCollector>();
        var classes = root.AddComponent<PlayerClassManager>();

        // Each class gets its own model prefab under "Test/" plus the class name, with land and
        // swimming motors, an avatar, Hip and RightHand weapon sockets, and a motion controller
        // tagged with the class.
        foreach (PlayerClassType type in new[] { PlayerClassType.Warrior, PlayerClassType.Ranger, PlayerClassType.Mage })
        {
            GameObject model = Prefab("Test/" + type, go =>
            {
                go.AddComponent<Animator>();
                go.AddComponent<PlayerLandMotor>();
                go.AddComponent<PlayerSwimmingMotor>();
                go.AddComponent<UMADynamicAvatar>();
                var sockets = go.AddComponent<AvatarPrefabSettings>();
                sockets.weaponSockets = new[] { Child(go, "Hip").transform, Child(go, "RightHand").transform };
                Inspector.Set(go.AddComponent<PlayerClassMotionController>(), "m_playerClassType", type);
            });

            var playerClass = new PlayerClass();
            Inspector.Set(playerClass, "m_modelPrefab", model);
            // All three classes start with 100 health and 50 energy, the requested health regen
            // rate and 1 energy a second, which are the rates used in combat.
            Inspector.Set(playerClass, "m_baseStats", new CharacterStats { MaxHealth = 100, MaxEnergy = 50, HealthRegenRate = healthRegen, EnergyRegenRate = 1 });
            Inspector.Set(playerClass, "m_maxHealthPerLevel", 10);
            // Only the Warrior gets a weapon, up to 60 damage reduction and the random block
            // chance; the Ranger and Mage have no weapon ID set, which the sword test shows as
            // Fists.
            if (type == PlayerClassType.Warrior)
            {
                Inspector.Set(playerClass, "m_weaponItemID", warriorWeaponID);
                Inspector.Set(playerClass, "m_maxDamageReduction", 60);
                Inspector.Set(playerClass, "m_chanceForRandomBlock", blockChance);
            }
            // The field name is built from the enum, giving m_warrior, m_ranger and m_mage.
            Inspector.Set(classes, "m_" + type.ToString().ToLower(), playerClass);
        }

        var player = root.AddComponent<PlayerHumanoidController>();
        Inspector.Set(player, "m_mainCameraPrefab", camera);
        Inspector.Set(player, "m_gemShopPrefab", gemShop);
        // The HUD prefab is always registered, but it is handed to the player only when withHud is
        // set.
        if (withHud) Inspector.Set(player, "m_uiPrefab", hud);
        Inspector.Set(player, "m_targetLookAt", root.transform);
        Inspector.Set(player, "m_entityRig", Child(root, "Entity").AddComponent<EntityRig>());

        var regen = root.AddComponent<PlayerHealthAndEnergyRegen>();
        // Outside combat, health and energy both come back at 5 a second, faster than the class
        // rates.
        Inspector.Set(regen, "m_healthRegenRateOutsideCombat", 5);
        Inspector.Set(regen, "m_energyRegenRateOutsideCombat", 5);
        // No damage up to 2 m, then a tenth of maximum health for each further metre.
        var fall = root.AddComponent<PlayerFallDamageController>();
        // A 7 m fall is 5 m past the flat part, so 0.5 of max health, 50 of 100; a 40 m fall lies
        // past the last key, where the curve holds at 1, the whole of max health.
        Inspector.Set(fall, "m_damagePerHeight", new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(2f, 0f, 0f, 0.1f), new Keyframe(12f, 1f, 0.1f, 0f)));

        root.SetActive(true);
        // Eight frames are enough for the player to finish initialising, which Hero asserts.
        Steps(8);
        return player;
    }

    /// <summary>The player with its HUD, fully initialised.</summary>
    static PlayerHumanoidController Hero(int healthRegen = 0, int blockChance = 0)
    {
        var player = Player(healthRegen, blockChance, true);
        Assert.True(player.IsFullyInitialized);
        return player;
    }

    // Job 1
    [Fact]
    public void TheCharacterIsTheCurrentClassAndItsDeathIsReportedOnce()
    {
        // A block chance of 100 makes the Warrior block every time, so IsBlocking reads true.
        var player = Hero(blockChance: 100);
        PlayerCharacter character = player.Character;
        PlayerClass warrior = player.ClassManager.Warrior;
        Assert.Same(warrior, player.CurrentClass);
        Assert.Equal(60, character.MaxDamageReduction);
        Assert.True(character.IsBlocking);

        // The buff lands on the current class alone, so the Ranger's buff count stays 0.
        character.AddBuff(new PowerBuff(ItemDatabase.GetUsable(101), 60f) { Armor = 7 });
        Assert.Equal(1, warrior.BuffCount);
        Assert.Equal(7, character.Stats.Armor);
        Assert.Equal(0, player.ClassManager.Ranger.BuffCount);

        int depleted = 0;
        character.HealthDepleted += c => depleted++;
        // 100 less 30 leaves 70, both on the class and on the character that mirrors it.
        character.TakeDamage(null, 30);
        Assert.Equal(70, warrior.Health);
        Assert.Equal(70, character.Health);
        // Overkill stops health at 0 and raises HealthDepleted just once.
        character.TakeDamage(null, 500);
        Assert.Equal(1, depleted);
        Assert.Equal(0, warrior.Health);

        // Another class was alive, so it takes over: the character is now the Ranger, unhurt and not blocking.
        Assert.Same(player.ClassManager.Ranger, player.CurrentClass);
        Assert.Equal(100, character.Health);
        Assert.False(character.IsBlocking);
        Assert.False(player.IsDead);
    }

    // Job 2
    [Fact]
    public void ChangingClassShowsItsModelAndTheCharacterFollowsIt()
    {
        var player = Hero();
        PlayerClassManager classes = player.ClassManager;
        PlayerClass changedTo = null;
        classes.ClassChanged += pc => changedTo = pc;
        int healthEvents = 0;
        // Counted to check that one hit raises exactly one HealthChanged event.
        player.Character.HealthChanged += c => healthEvents++;

        classes.ChangeClass(PlayerClassType.Mage);
        Assert.Same(classes.Mage, classes.CurrentClass);
        Assert.Same(classes.Mage, player.CurrentClass);
        Assert.Same(classes.Mage, changedTo);
        Assert.True(classes.Mage.model.activeSelf);
        Assert.False(classes.Warrior.model.activeSelf);
        Assert.False(classes.Ranger.model.activeSelf);

        // Damage taken after the switch falls on the Mage only; the Warrior keeps 100.
        player.Character.TakeDamage(null, 20);
        Assert.Equal(80, classes.Mage.Health);
        Assert.Equal(100, classes.Warrior.Health);
        Assert.Equal(1, healthEvents);
    }

    // Job 3
    [Fact]
    public void XPRaisesLevelsAtTheFormulaThresholdsGivesPointsAndStopsAtTheCap()
    {
        var player = Hero();
        PlayerCharacter character = player.Character;
        // The cap is lowered to 6 so that it can be reached within a few calls.
        Inspector.Set(character, "m_maxLevel", 6);
        int levels = 0, xpEvents = 0;
        character.LeveledUp += c => levels++;
        character.XPChanged += c => xpEvents++;

        // 50 more than level 2 needs gives one level and one XP event, and the whole amount is
        // kept as experience.
        character.GainXP(RPGUtils.FORMULA_LevelUpExperience(2) + 50);
        Assert.Equal(2, character.Level);
        Assert.Equal(1, levels);
        Assert.Equal(1, xpEvents);
        Assert.Equal(RPGUtils.FORMULA_LevelUpExperience(2) + 50, character.Experience);
        // Each level gives 3 attribute points and 10 max health to every class, not only to the
        // current one, so the Ranger reaches 110.
        Assert.Equal(3, player.ClassManager.Warrior.AttributePoints);
        Assert.Equal(3, player.ClassManager.Mage.AttributePoints);
        Assert.Equal(110, player.ClassManager.Ranger.Stats.MaxHealth);

        // Two levels at once.
        character.GainXP(RPGUtils.FORMULA_LevelUpExperience(4) - character.Experience);
        Assert.Equal(4, character.Level);
        Assert.Equal(3, levels);
        Assert.Equal(9, player.ClassManager.Warrior.AttributePoints);

        // Double XP from the scroll's buff.
        character.AddBuff(new DoubleXPBuff(ItemDatabase.GetUsable(103)));
        Assert.True(character.DoubleXP);
        int before = character.Experience;
        // With the buff, 40 XP counts as 80.
        character.GainXP(40);
        Assert.Equal(before + 80, character.Experience);

        // The cap: level 6 and no further.
        character.GainXP(100000);
        Assert.Equal(6, character.Level);
        character.GainXP(100000);
        Assert.Equal(6, character.Level);
        Assert.Equal(5, levels);
    }

    // Job 4
    [Fact]
    public void EveryLivingClassRegeneratesButNotTheDeadNorHealthUnderWater()
    {
        // A class rate of 2 a second, below the out-of-combat rate of 5.
        var player = Hero(healthRegen: 2);
        PlayerClassManager classes = player.ClassManager;
        // The Warrior drops to 50 through damage; the other values are set directly, and the Mage
        // is left dead at 0.
        player.Character.TakeDamage(null, 50);
        classes.Ranger.Health = 40;
        classes.Mage.Energy = 20;
        classes.Mage.Health = 0;
        classes.Warrior.Energy = 10;
        int healthEvents = 0;
        player.Character.HealthChanged += c => healthEvents++;

        // In one second the Warrior goes from 50 to 55, the Ranger from 40 to 45 and the Warrior's
        // energy from 10 to 15, while the dead Mage gets neither health nor energy; HealthChanged
        // is raised once for the whole tick.
        Engine.Step(1.0f);
        // Out of combat the out-of-combat rate (5) beats the class rate (2).
        Assert.Equal(55, classes.Warrior.Health);
        Assert.Equal(45, classes.Ranger.Health);
        Assert.Equal(0, classes.Mage.Health);
        Assert.Equal(15, classes.Warrior.Energy);
        Assert.Equal(20, classes.Mage.Energy);
        Assert.Equal(1, healthEvents);

        // In combat the class rate applies.
        player.GetComponent<PlayerCombatController>().OnRegisterEnemy(CharacterTests.Npc(10, 10));
        Engine.Step(1.0f);
        Assert.Equal(57, classes.Warrior.Health);

        // Under water, energy still comes back but health does not.
        Inspector.Set(classes.Warrior.controller, "m_isUnderwater", true);
        Engine.Step(1.0f);
        Assert.Equal(57, classes.Warrior.Health);
        Assert.Equal(47, classes.Ranger.Health);
        Assert.Equal(17, classes.Warrior.Energy);
    }

    // Job 5
    [Fact]
    public void AFallBeyondTheSafeHeightCostsHealthByTheCurveButNotIntoWater()
    {
        var player = Hero();
        Transform root = player.transform;

        root.position = new Vector3(0f, 7f, 0f);
        // The curve is read at the height lost between the start and end messages: 7 m here costs
        // 50 health.
        player.SendMessage("OnPlayerFallStart");
        root.position = Vector3.zero;
        player.SendMessage("OnPlayerFallEnd");
        Assert.Equal(50, player.Character.Health);

        var water = new GameObject("Water").AddComponent<WaterVolume>();
        // After entering water, even a 30 m fall costs nothing.
        player.OnWaterVolumeEnter(water);
        root.position = new Vector3(0f, 30f, 0f);
        player.SendMessage("OnPlayerFallStart");
        root.position = Vector3.zero;
        player.SendMessage("OnPlayerFallEnd");
        Assert.Equal(50, player.Character.Health);
    }

    [Fact]
    public void AFatalFallKillsThePlayerEvenWithOtherClassesAlive()
    {
        var player = Hero();
        int deaths = 0;
        player.Dead += () => deaths++;
        // 40 m lies past the curve's end and costs the whole 100 health; the player dies once and
        // no other class takes over, unlike a death from damage.
        player.transform.position = new Vector3(0f, 40f, 0f);
        player.SendMessage("OnPlayerFallStart");
        player.transform.position = Vector3.zero;
        player.SendMessage("OnPlayerFallEnd");

        Assert.Equal(1, deaths);
        Assert.True(player.IsDead);
        Assert.Same(player.ClassManager.Warrior, player.CurrentClass);
        Assert.Equal(100, player.ClassManager.Ranger.Health);
    }

    // Job 6
    [Fact]
    public void ADoubleGoldBuffDoublesGoldUntilItEnds()
    {
        var player = Hero();
        Inventory inventory = player.Inventory;
        int shownGold = 0;
        inventory.GoldValueChanged += gold => shownGold = gold;

        player.Character.AddBuff(new DoubleGoldBuff(ItemDatabase.GetUsable(102)));
        Assert.True(inventory.DoubleGold);
        // While the buff holds, 10 gold counts as 20, and GoldValueChanged reports the new total.
        inventory.AddUsableItem(ItemDatabase.GoldItemID, 10);
        Assert.Equal(20, inventory.Gold);
        Assert.Equal(20, shownGold);

        // The buff lasts an hour of game time.
        Engine.Step(3600f);
        Assert.False(inventory.DoubleGold);
        Assert.Equal(0, player.Character.BuffCount);
        inventory.AddUsableItem(ItemDatabase.GoldItemID, 10);
        Assert.Equal(30, inventory.Gold);
    }

    [Fact]
    public void ADeadOrLockedClassCannotBeChosenAndTheDeadComeBackAfterCombat()
    {
        var player = Hero();
        PlayerClassManager classes = player.ClassManager;
        // A dead Ranger is refused, so the Warrior stays current.
        classes.Ranger.Health = 0;
        classes.ChangeClass(PlayerClassType.Ranger);
        Assert.Same(classes.Warrior, classes.CurrentClass);

        // Cycling skips the dead Ranger and lands on the Mage.
        classes.CycleClass();
        Assert.Same(classes.Mage, classes.CurrentClass);

        // Leaving combat brings the dead class back at 25 health, a quarter of 100.
        player.OnPlayerExitCombat();
        Assert.Equal(25, classes.Ranger.Health);

        // A locked class is refused as well.
        Inspector.Set(classes, "m_isWarriorUnlocked", false);
        classes.ChangeClass(PlayerClassType.Warrior);
        Assert.Same(classes.Mage, classes.CurrentClass);
    }

    [Fact]
    public void TheWarriorWearsTheSwordFromTheItemDataInItsHolster()
    {
        var player = Hero();
        PlayerClass warrior = player.ClassManager.Warrior;

        // The name and the damage range of 4 to 8 come from the item data.
        Assert.Equal("Iron Sword", warrior.weapon.displayName);
        Assert.Equal(4, warrior.Stats.PhysicalDamage.min);
        Assert.Equal(8, warrior.Stats.PhysicalDamage.max);
        Assert.Single(warrior.weaponModels);
        // A single model, hung on the Hip socket rather than in the right hand.
        Assert.Same(warrior.FindWeaponSocket("Hip"), warrior.weaponModels[0].parent);

        // No weapon is the empty hand.
        Assert.Equal(EquipableType.Fists, player.ClassManager.Ranger.weapon.type);
        // An ID missing from the item data gives null.
        Assert.Null(ItemDatabase.GetEquipable(999));
    }

    [Fact]
    public void SavedClassesComeBackWithTheirHealthPointsItemsAndBuffs()
    {
        var player = Hero();
        PlayerClassManager classes = player.ClassManager;
        classes.Warrior.Health = 42;
        classes.Mage.AttributePoints = 4;
        classes.Mage.Attributes.SetAttribute(CharacterAttributeID.Vitality, 2);
        classes.Ranger.AddBuff(new PowerBuff(ItemDatabase.GetUsable(101), 60f) { Armor = 3 });
        classes.Warrior.AddBuff(new DoubleXPBuff(ItemDatabase.GetUsable(103)));

        // The save data goes through a protobuf round trip, so only what survives serialization
        // comes back.
        var stream = new MemoryStream();
        Serializer.Serialize(stream, classes.GetSaveData());
        stream.Position = 0;
        var data = Serializer.Deserialize<PlayerClassManagerSaveData>(stream);

        // A fresh engine with a stored player whose start class is the Mage; Hero then builds the
        // player from that storage.
        Engine.Reset();
        SaveSystem.Session.playerStorage = new PlayerStorage { startClass = PlayerClassType.Mage, playerClassManagerSaveData = data };
        var loaded = Hero();
        PlayerClassManager loadedClasses = loaded.ClassManager;

        Assert.Same(loadedClasses.Mage, loaded.CurrentClass);
        Assert.Equal(42, loadedClasses.Warrior.Health);
        Assert.Equal(4, loadedClasses.Mage.AttributePoints);
        // Vitality 2 raises the Mage's base of 100 to 120.
        Assert.Equal(120, loadedClasses.Mage.Stats.MaxHealth);
        Assert.Equal(3, loadedClasses.Ranger.Stats.Armor);
        Assert.IsType<DoubleXPBuff>(loadedClasses.Warrior.GetBuff(0));
        // DoubleXP reads true even though the buff sits on the Warrior and the Mage is the current
        // class.
        Assert.True(loaded.Character.DoubleXP);
    }
}
