/*
 * Exercises the combat components end to end on the test engine. Helpers build characters,
 * weapons, projectile pools, effect prefabs and popup prefabs the way a scene load would. Each
 * object stays inactive until Inspector.Set has filled its serialized fields. Tests then send the
 * animation-event and OnTriggerEnter messages that the animator and physics would send, and step
 * Engine time. They check results through health, the HitLog and CombatLog recorders, popup text,
 * shader names and pooled-object state, starting each time from the state the constructor
 * installs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldavik.Customization;
using Beldavik.Saving;
using Beldavik.Tests;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Issue 6: sword, shield, unarmed and projectile hits, the damage rules, effects, damage numbers, combat
/// registration and music, dissolving bodies, combat sounds and the test rigs. The tests play the engine: they send
/// the animation events and the OnTriggerEnter contacts the physics engine would report.
/// </summary>
public partial class CombatTests
{
    /// <summary>The player's sword deals a fixed 10.</summary>
    const string Items =
        "<Items><Equipable id='0' name='Fists' type='Fists' tier='Common'/>" +
        "<Equipable id='1' name='IronSword' type='Sword' tier='Common' weaponModelPath='Items/IronSword'>" +
        "<primaryHolsterSocket name='Hip'/><primaryHandSocket name='RightHand'/><stats PhysicalDamage='10-10'/></Equipable></Items>";

    /// <summary>
    /// Runs before every test. It resets the engine, drops any loaded player storage and points
    /// GAME_DATA_PATH at a new temp folder named with a fresh GUID, so each test writes to its own
    /// data folder. It then registers the two-item database where ItemDatabase loads it. Tests that
    /// need the full item list register Data/Items.xml over it.
    /// </summary>
    public CombatTests()
    {
        Engine.Reset();
        SaveSystem.Session.playerStorage = null;
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "combat-tests-" + Guid.NewGuid().ToString("N")));
        Resources.Register(ItemDatabase.ResourcePath, new TextAsset(Items));
    }

    /// <summary>Records the "OnHitByAttack" messages its character receives.</summary>
    class HitLog : MonoBehaviour
    {
        /// <summary>
        /// Hits in the order received; an empty list proves a contact was ignored.
        /// </summary>
        public List<AttackHitInfo> hits = new List<AttackHitInfo>();
        void OnHitByAttack(AttackHitInfo hitInfo) { hits.Add(hitInfo); }
    }

    /// <summary>Records the combat messages the player's controller would receive.</summary>
    class CombatLog : MonoBehaviour
    {
        public List<string> messages = new List<string>();
        void OnPlayerEnterCombat() { messages.Add("enter"); }
        void OnPlayerExitCombat() { messages.Add("exit"); }
    }

    /// <summary>
    /// A one-value damage range, so the tests expect exactly that damage per hit; energy is fixed
    /// at 10.
    /// </summary>
    static CharacterStats Stats(int health, int damage)
    {
        return new CharacterStats { MaxHealth = health, MaxEnergy = 10, PhysicalDamage = new DamageRange { min = damage, max = damage } };
    }

    /// <summary>An NPC of a faction with a hitbox child, built as a scene load does.</summary>
    static GenericCharacter Fighter(string name, Faction faction, CharacterStats stats)
    {
        // Built inactive so GenericCharacter's start-up code only runs on activation at the end,
        // after stats and faction are in place.
        var go = new GameObject(name);
        go.SetActive(false);
        var character = go.AddComponent<GenericCharacter>();
        Inspector.Set(character, "m_stats", stats);
        Inspector.Set(character, "m_faction", faction);
        go.AddComponent<HitLog>();
        // Weapons are struck against this child's collider (see Hitbox), not against the
        // character's root.
        var hitbox = new GameObject(name + "_hitbox");
        hitbox.transform.SetParent(go.transform, false);
        hitbox.AddComponent<BoxCollider>();
        hitbox.AddComponent<CharacterHitbox>();
        go.SetActive(true);
        return character;
    }

    /// <summary>
    /// GetComponentInChildren also searches the root; Fighter and Player each add exactly one
    /// hitbox child.
    /// </summary>
    static Collider Hitbox(Character character) { return character.GetComponentInChildren<CharacterHitbox>().GetComponent<Collider>(); }

    static List<AttackHitInfo> Hits(Character character) { return character.GetComponent<HitLog>().hits; }

    /// <summary>
    /// Creates an inactive object, optionally under a parent with its local position kept. It adds
    /// the extra component types first, so they exist before T is added, and returns T. The caller
    /// sets fields and activates the object. With a null parent the object stays at the scene root.
    /// </summary>
    static T Part<T>(string name, Transform parent, params System.Type[] more) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (var type in more) go.AddComponent(type);
        return go.AddComponent<T>();
    }

    /// <summary>A projectile source whose pooled template flies forward at 10 m/s once fired and hits characters.</summary>
    static CombatProjectile Shots(string name, GameObject hitEffectPrefab = null)
    {
        // The template gets a SphereCollider for contacts, a 1 s lifespan and a 10 m/s forward
        // speed, so a fired shot covers 2.5 m in 0.25 s.
        var shot = Part<PooledProjectile>(name, null, typeof(SphereCollider));
        var mover = shot.gameObject.AddComponent<ProjectileController>();
        var status = shot.gameObject.AddComponent<ProjectileStatus>();
        Inspector.Set(shot, "m_lifespan", 1f);
        Inspector.Set(mover, "m_direction", Vector3.forward);
        Inspector.Set(mover, "m_speed", 10f);
        Inspector.Set(status, "m_characterHitEffectPrefab", hitEffectPrefab);
        // Events are wired in code as a prefab's Inspector would wire them: firing calls the
        // mover's OnFired, and freeing back to the pool calls OnExpired on both mover and status.
        var onFired = new UnityEvent();
        onFired.AddListener(mover.OnFired);
        var onFreed = new UnityEvent();
        onFreed.AddListener(mover.OnExpired);
        onFreed.AddListener(status.OnExpired);
        Inspector.Set(shot, "m_onFired", onFired);
        Inspector.Set(shot, "m_onPooledInstanceFreed", onFreed);
        // Only the source is activated; the template stays inactive, and the projectile test
        // expects spawned shots to be reused instances.
        var source = Part<CombatProjectile>(name + "_source", null);
        Inspector.Set(source, "m_projectileTemplate", shot.gameObject);
        source.gameObject.SetActive(true);
        return source;
    }

    /// <summary>
    /// A sword child with a BoxCollider, active and bound to its owner through SetAttacker; it hits
    /// nothing until OnEnableCollision is called.
    /// </summary>
    static SwordStatus Sword(Character owner)
    {
        var sword = Part<SwordStatus>("sword", owner.transform, typeof(BoxCollider));
        sword.gameObject.SetActive(true);
        sword.SetAttacker(owner);
        return sword;
    }

    /// <summary>A visual effect prefab: a CombatVisualEffect whose template is a pooled particle effect.</summary>
    static GameObject EffectPrefab(string name, float duration)
    {
        // The particle template carries the effect's duration; the returned CombatVisualEffect
        // object stays inactive and serves the tests as a prefab.
        var template = Part<PooledParticleEffect>(name + "_fx", null, typeof(ParticleSystem));
        Inspector.Set(template, "m_duration", duration);
        var source = Part<CombatVisualEffect>(name, null);
        Inspector.Set(source, "m_particleEffectTemplate", template.gameObject);
        return source.gameObject;
    }

    static DamagePopupManager Popups()
    {
        // The popup prefab's fields point at its own TextMesh and Animator, which the tests later
        // read for text, colour and triggers.
        var prefab = Part<DamagePopup>("popup", null, typeof(TextMesh), typeof(Animator));
        Inspector.Set(prefab, "m_textMesh", prefab.GetComponent<TextMesh>());
        Inspector.Set(prefab, "m_animator", prefab.GetComponent<Animator>());
        var manager = Part<DamagePopupManager>("popups", null);
        Inspector.Set(manager, "m_damagePopupPrefab", prefab.gameObject);
        // The damage-number test expects a popup at y 3 over a marker at y 1, i.e. 1 plus this
        // height of 2.
        Inspector.Set(manager, "m_popupHeight", 2f);
        manager.gameObject.SetActive(true);
        return manager;
    }

    /// <summary>
    /// Assumes popups are created under the manager, so the last TextMesh in hierarchy order is the
    /// newest popup.
    /// </summary>
    static TextMesh LastPopup(DamagePopupManager manager) { return manager.GetComponentsInChildren<TextMesh>().Last(); }

    static IEnumerable<PooledParticleEffect> PlayingEffects()
    {
        // Only effects whose ParticleSystem is still playing count, so finished or freed pooled
        // effects drop out.
        return Object.FindObjectsOfType<PooledParticleEffect>().Where(e => e.GetComponent<ParticleSystem>().isPlaying);
    }


    /// <summary>The player (see PlayerTests), tagged and with a hitbox as the scene holds it.</summary>
    static PlayerHumanoidController Player(bool withHud = false)
    {
        // Tagged "Player" as the scene's player is tagged.
        var player = PlayerTests.Player(0, 0, withHud);
        player.tag = "Player";
        // The child hitbox lets enemy weapons strike the player the same way they strike a
        // Fighter.
        var hitbox = new GameObject("Player_hitbox");
        hitbox.transform.SetParent(player.transform, false);
        hitbox.AddComponent<BoxCollider>();
        hitbox.AddComponent<CharacterHitbox>();
        return player;
    }

    // ---- Job 1: sword hits ----

    [Fact]
    public void SwordHitsAnEnemyOncePerSwingWithDamageNumberReactionAndTarget()
    {
        var popups = Popups();
        var player = Player();
        var orc = Fighter("orc", Faction.Enemy, Stats(100, 5));
        var sword = Sword(player.Character);
        // One 0.1 s step lets the new components finish their first-frame setup before any
        // contact.
        Engine.Step(0.1f);

        // Collision is enabled once, for one swing; a second contact with the same hitbox in that
        // swing must not count again.
        sword.OnEnableCollision();
        sword.SendMessage("OnTriggerEnter", Hitbox(orc));
        sword.SendMessage("OnTriggerEnter", Hitbox(orc));
        // 100 − 10 = 90: the sword's fixed 10 lands once, and the popup shows the same number.
        Assert.Equal(90, orc.Health);
        Assert.Equal("10", LastPopup(popups).text);
        var hit = Hits(orc).Single();
        Assert.Same(player.Character, hit.attacker);
        // The recorded hit position is the sword's own position, not the hitbox's.
        Assert.Equal(sword.transform.position, hit.position);
        // Landing the hit makes the struck enemy the player's current target.
        Assert.Same(orc, player.CombatController.CurrentTarget);
    }

    [Fact]
    public void TheWarriorsSwordHitsForThePlayerOnceASwingAndSparesANeutral()
    {
        // The IronSword model gets a trigger BoxCollider and a SwordStatus, so the warrior's
        // equipped weapon model can hit.
        PlayerTests.Prefab("Items/IronSword", go => { go.AddComponent<BoxCollider>().isTrigger = true; go.AddComponent<SwordStatus>(); });
        Popups();
        var player = Player();
        var orc = Fighter("orc", Faction.Enemy, Stats(100, 0));
        var villager = Fighter("villager", Faction.Neutral, Stats(100, 0));
        Engine.Step(0.1f);
        var sword = player.CurrentClass.weaponModels[0].GetComponent<SwordStatus>();

        for (int swing = 1; swing <= 2; swing++)
        {
            // The animation event re-arms the sword each swing. The neutral villager is spared,
            // and the doubled orc contact counts once: 90 after swing one, 80 after swing two.
            player.SendMessage("OnEnableSwordCollision", 1);
            sword.SendMessage("OnTriggerEnter", Hitbox(villager));
            sword.SendMessage("OnTriggerEnter", Hitbox(orc));
            sword.SendMessage("OnTriggerEnter", Hitbox(orc));
            Assert.Equal(100 - 10 * swing, orc.Health);
        }
        Assert.Equal(100, villager.Health);
    }

    [Fact]
    public void AnEnemysSwordHitsThePlayerThroughItsHitbox()
    {
        var player = Player();
        var orc = Fighter("orc", Faction.Enemy, Stats(100, 12));
        var sword = Sword(orc);
        Engine.Step(0.1f);

        // The orc's 12 damage reaches the player through its hitbox child: 100 − 12 = 88.
        sword.OnEnableCollision();
        sword.SendMessage("OnTriggerEnter", player.GetComponentInChildren<CharacterHitbox>().GetComponent<Collider>());
        Assert.Equal(88, player.Character.Health);
    }

    [Fact]
    public void SwordSparesFriendsAndNeutralsAndADisabledSwordHitsNothing()
    {
        var knight = Fighter("knight", Faction.Player, Stats(100, 10));
        var companion = Fighter("companion", Faction.Player, Stats(100, 0));
        var deer = Fighter("deer", Faction.Neutral, Stats(100, 0));
        var orc = Fighter("orc", Faction.Enemy, Stats(100, 0));
        var sword = Sword(knight);
        Engine.Step(0.1f);

        // Before OnEnableCollision this contact is ignored.
        sword.SendMessage("OnTriggerEnter", Hitbox(orc));
        sword.OnEnableCollision();
        // With collision on, a same-faction companion and a neutral deer are still spared and
        // receive no hit message.
        sword.SendMessage("OnTriggerEnter", Hitbox(companion));
        sword.SendMessage("OnTriggerEnter", Hitbox(deer));
        Assert.Equal(new[] { 100, 100, 100 }, new[] { orc.Health, companion.Health, deer.Health });
        Assert.Empty(Hits(companion).Concat(Hits(deer)).Concat(Hits(orc)));
        // Only the enemy is struck: 100 − 10 = 90.
        sword.SendMessage("OnTriggerEnter", Hitbox(orc));
        Assert.Equal(90, orc.Health);
    }

    [Fact]
    public void APlayersCriticalSwordHitShakesTheMainCameraAboutWhereItStandsWithNoError()
    {
        var errors = new List<string>();
        // Any warning or error logged during the test is collected, so a failure inside the shake
        // or the HUD fails the final check.
        Application.logMessageReceived += (message, stack, type) => { if (type != LogType.Log) errors.Add(message); };
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraShake>().profiles.Add(new CameraShake.Profile { name = "SwordShake", strength = 0.1f, time = 0.3f });
        Popups();
        var player = Player(withHud: true);
        // Dexterity 100 followed by CalculateStats is the setup the test relies on for a critical
        // hit.
        player.CurrentClass.Attributes.SetAttribute(CharacterAttributeID.Dexterity, 100);
        player.CurrentClass.CalculateStats(player.Character);
        var orc = Fighter("orc", Faction.Enemy, Stats(100, 0));
        var sword = Sword(player.Character);
        Engine.Step(0.1f);

        sword.OnEnableCollision();
        sword.SendMessage("OnTriggerEnter", Hitbox(orc));
        Engine.Step(0.1f);
        // 0.1 s into the 0.3 s shake, the camera must have moved off the origin, but by less than
        // 0.18.
        Assert.InRange(Vector3.Distance(Vector3.zero, camera.transform.position), 0.0001f, 0.18f);
        Engine.Step(0.3f);
        // At 0.4 s the shake is over and the camera is back exactly where it stood.
        Assert.Equal(Vector3.zero, camera.transform.position);
        Assert.Empty(errors);
    }

    // ---- Job 2: shield bash, blocking ----

    [Fact]
    public void ShieldBashStaggersAndCannotBeBlockedWhileASwordHitOnABlockerIsReduced()
    {
        // The knight's StaggerChance of 100 against the orc's StaggerResistance of −1 is the setup
        // under which the bash must report canStagger.
        var knight = Fighter("knight", Faction.Player, new CharacterStats { MaxHealth = 100, StaggerChance = 100, PhysicalDamage = new DamageRange { min = 20, max = 20 } });
        var orc = Fighter("orc", Faction.Enemy, new CharacterStats { MaxHealth = 100, StaggerResistance = -1, BlockReduction = 50 });
        var shield = Part<ShieldStatus>("shield", knight.transform, typeof(BoxCollider));
        shield.gameObject.SetActive(true);
        shield.SetAttacker(knight);
        // The custom solver replaces the damage calculation for the shield: it reports 7, not
        // critical, and applies the damage itself. The blocking orc therefore drops to 93 despite
        // the knight's 20.
        shield.CustomDamageSolver += (Character d, Character a, out int done, out bool crit) => { done = 7; crit = false; d.TakeDamage(a, done); };
        var sword = Sword(knight);
        Engine.Step(0.1f);
        // Set after setup so that both the bash and the sword hit meet a blocking orc.
        orc.IsBlocking = true;

        shield.OnEnableCollision();
        shield.SendMessage("OnTriggerEnter", Hitbox(orc));
        Assert.Equal(93, orc.Health);
        Assert.True(Hits(orc)[0].canStagger);
        Assert.False(Hits(orc)[0].canBeBlocked);

        sword.OnEnableCollision();
        sword.SendMessage("OnTriggerEnter", Hitbox(orc));
        // The sword hit can be blocked, so the orc's BlockReduction of 50 halves the knight's 20:
        // 93 − 10 = 83.
        Assert.Equal(83, orc.Health);
        Assert.True(Hits(orc)[1].canBeBlocked);
    }

    // ---- Job 3: unarmed and creature attacks ----

    [Fact]
    public void MeleeAttackBeginEnablesTheTriggersOfItsIdAndAHitDamages()
    {
        var wolf = Fighter("wolf", Faction.Enemy, Stats(100, 12));
        var hero = Fighter("hero", Faction.Player, Stats(100, 0));
        var bite = Part<UnarmedAttackTrigger>("bite", wolf.transform, typeof(BoxCollider));
        Inspector.Set(bite, "m_id", "bite");
        var leftClaw = Part<UnarmedAttackTrigger>("claw_l", wolf.transform, typeof(BoxCollider));
        var rightClaw = Part<UnarmedAttackTrigger>("claw_r", wolf.transform, typeof(BoxCollider));
        var claws = Part<UnarmedAttackGroup>("claws", wolf.transform);
        Inspector.Set(claws, "m_id", "claws");
        // The group bundles both claws under one id, and the controller lists the bite and the
        // group; only these two carry an m_id.
        Inspector.Set(claws, "m_unarmedAttackTriggers", new List<UnarmedAttackStatus> { leftClaw, rightClaw });
        var controller = wolf.gameObject.AddComponent<UnarmedAttackController>();
        Inspector.Set(controller, "m_unarmedAttackTriggers", new List<UnarmedAttackStatus> { bite, claws });
        foreach (var part in new Component[] { bite, leftClaw, rightClaw, claws }) part.gameObject.SetActive(true);
        Engine.Step(0.1f);

        // Beginning "claws" enables just the colliders under that id and leaves the bite off;
        // ending the attack turns them all off again.
        wolf.SendMessage("OnMeleeAttackBegin", "claws");
        Assert.True(leftClaw.GetComponent<Collider>().enabled && rightClaw.GetComponent<Collider>().enabled);
        Assert.False(bite.GetComponent<Collider>().enabled);
        wolf.SendMessage("OnMeleeAttackEnd");
        Assert.False(leftClaw.GetComponent<Collider>().enabled || rightClaw.GetComponent<Collider>().enabled);

        wolf.SendMessage("OnMeleeAttackBegin", "bite");
        // Two contacts within one attack count once: 100 − 12 = 88, and the hit names the wolf as
        // attacker.
        bite.SendMessage("OnTriggerEnter", Hitbox(hero));
        bite.SendMessage("OnTriggerEnter", Hitbox(hero));
        Assert.Equal(88, hero.Health);
        Assert.Same(wolf, Hits(hero).Single().attacker);
    }

    // ---- Job 4: projectiles ----

    [Fact]
    public void ProjectileSpawnsFromItsPoolFliesHitsAndReturnsAfterItsLifespan()
    {
        var archer = Fighter("archer", Faction.Enemy, Stats(100, 15));
        var target = Fighter("target", Faction.Player, Stats(100, 0));
        target.transform.position = new Vector3(0, 0, 5);
        var quiver = Shots("arrow", EffectPrefab("blood", 0.5f));

        // Fired from the origin toward (0, 0, 10); the shot must be active with its collider on
        // straight away.
        var shot = quiver.SpawnAndFire(archer, Vector3.zero, null, new Vector3(0, 0, 10));
        Assert.True(shot.gameObject.activeSelf && shot.GetComponent<Collider>().enabled);
        Engine.Step(0.25f);
        // 10 m/s × 0.25 s = 2.5 m along z.
        Assert.Equal(2.5f, shot.transform.position.z, 3);

        // The archer's 15 damage leaves 85, and the blood effect passed to Shots plays once at the
        // hit.
        shot.SendMessage("OnTriggerEnter", Hitbox(target));
        Assert.Equal(85, target.Health);
        Assert.Single(PlayingEffects());

        // At 1.25 s the shot is past its 1 s lifespan and back in the pool, and the 0.5 s blood
        // effect has ended.
        Engine.Step(0.5f);
        Engine.Step(0.5f);
        Assert.False(shot.gameObject.activeSelf);
        Assert.False(quiver.AnyActiveInstances);
        Assert.Empty(PlayingEffects());
        // Spawning again hands back the same freed instance.
        Assert.Same(shot, quiver.Spawn());
    }

    [Fact]
    public void TheBowAndTheStaffFireTheirClassProjectileAtTheTargetAndItHurts()
    {
        // The game's item data: the bow and the staff with their hand sockets.
        Resources.Register(ItemDatabase.ResourcePath, new TextAsset(System.IO.File.ReadAllText(AppContext.BaseDirectory + "/Data/Items.xml")));
        // ControllerTests.Build supplies a player rig; the class's quiver and weapon projectiles
        // are replaced by test sources so each fired shot can be matched by name.
        var rig = ControllerTests.Build();
        PlayerClass warrior = rig.Player.CurrentClass;
        warrior.quiverProjectile = Shots("arrow");
        warrior.weaponProjectile = Shots("spell");
        var orc = Fighter("orc", Faction.Enemy, Stats(100, 0));
        orc.transform.position = new Vector3(3f, 0f, 4f);
        // Registering the orc makes it the target the shots must aim at, 5 m away at (3, 0, 4).
        rig.Player.CombatController.OnRegisterEnemy(orc);
        GameObject fired = null;
        rig.Player.ProjectileFired += shot => fired = shot;

        // The bow shoots from the quiver, the staff its own spell.
        int health = orc.Health;
        // Each round equips an item id together with the source it must fire from, then plays the
        // two animation events.
        foreach (var weapon in new[] { (id: 3, source: warrior.quiverProjectile), (id: 5, source: warrior.weaponProjectile) })
        {
            warrior.Equip(weapon.id, -1, -1);
            rig.Player.SendMessage("OnInstantiateProjectile");
            rig.Player.SendMessage("OnFireProjectile");
            Engine.Step(0.25f);
            Engine.Step(0.25f);
            // Pooled instances are named with this prefix plus their source's name. A dot product
            // above 0.999 means the shot faces the orc within about 2.6 degrees.
            Assert.StartsWith("[POOLED_PROJECTILE]_" + weapon.source.name, fired.name);
            Assert.True(Vector3.Dot(fired.transform.forward, (orc.transform.position - fired.transform.position).normalized) > 0.999f);
            fired.SendMessage("OnTriggerEnter", Hitbox(orc));
            // Each round must lower the orc's health below the previous round's value.
            Assert.True(orc.Health < health);
            health = orc.Health;
        }
    }

    // ---- Job 5: visual effects and damage numbers ----

    [Fact]
    public void EffectsPlayPooledAtAPointOrFollowingATransform()
    {
        var effect = CombatUtils.InstantiateVisualEffect(EffectPrefab("sparks", 1f));
        var hand = new GameObject("hand").transform;

        // One instance stays at a fixed point; the other is attached to the hand and must follow
        // it when the hand moves.
        var atPoint = effect.Play(new Vector3(1, 2, 3));
        var attached = effect.Play(hand, true, 3f);
        hand.position = new Vector3(5, 0, 0);
        Engine.Step(0.5f);
        Assert.Equal(new Vector3(1, 2, 3), atPoint.transform.position);
        Assert.Equal(new Vector3(5, 0, 0), attached.transform.position);
        Assert.Equal(2, PlayingEffects().Count());

        // At 1.1 s the point instance has outlived its 1 s duration and is freed, while the
        // attached one, played with 3f, is still active.
        Engine.Step(0.6f);
        Assert.False(atPoint.gameObject.activeSelf);
        Assert.True(attached.gameObject.activeSelf);
        // Play with no arguments reuses the freed instance.
        Assert.Same(atPoint, effect.Play());
    }

    [Fact]
    public void DamageNumbersShowInTheColourOfTheirKind()
    {
        var manager = Popups();
        var enemy = new GameObject("enemy").transform;
        var marker = new GameObject("popup_marker").transform;
        marker.SetParent(enemy, false);
        marker.localPosition = new Vector3(0, 1, 0);

        // A plain number shows in white. It sits at y 3: the popup_marker child's height of 1 plus
        // the manager's 2.
        DamagePopupManager.ShowStandard(enemy, 12, false, false);
        Assert.Equal("12", LastPopup(manager).text);
        Assert.Equal(Color.white, LastPopup(manager).color);
        Assert.Equal(3f, LastPopup(manager).transform.position.y, 3);

        // With the last flag set, the number turns red.
        DamagePopupManager.ShowStandard(enemy, 8, false, true);
        Assert.Equal(Color.red, LastPopup(manager).color);

        // A critical number is red as well and also sets the ShowCritical animator trigger.
        DamagePopupManager.ShowStandard(enemy, 30, true, false);
        Assert.Equal(Color.red, LastPopup(manager).color);
        Assert.True(LastPopup(manager).GetComponent<Animator>().IsTriggerSet("ShowCritical"));
    }

    // ---- Job 6: combat registration and music ----

    [Fact]
    public void FirstEnemyStartsCombatLastEndsItAndTheMusicFollows()
    {
        var player = Part<PlayerCombatController>("player", null, typeof(CombatLog));
        player.gameObject.tag = "Player";
        var music = Part<CombatMusic>("music", null);
        Inspector.Set(music, "m_combatPlaylistNames", new[] { "Battle" });
        Inspector.Set(music, "m_explorationPlaylistName", "Forest");
        player.gameObject.SetActive(true);
        music.gameObject.SetActive(true);
        Engine.Step(0.1f);
        var orc = Fighter("orc", Faction.Enemy, Stats(50, 5));
        var wolf = Fighter("wolf", Faction.Enemy, Stats(50, 5));
        var log = player.GetComponent<CombatLog>().messages;

        // Registering returns true only the first time per enemy. The first enemy registered
        // becomes the target, and registration starts the combat playlist.
        Assert.True(player.OnRegisterEnemy(orc));
        Assert.True(player.OnRegisterEnemy(wolf));
        Assert.False(player.OnRegisterEnemy(orc));
        Assert.True(player.IsInCombat);
        Assert.Same(orc, player.CurrentTarget);
        Assert.Equal("Battle", MasterAudio.CurrentPlaylistName);

        // Removing the current target moves targeting on to the remaining enemy.
        Assert.True(player.OnUnregisterEnemy(orc));
        Assert.Same(wolf, player.CurrentTarget);
        Assert.Equal(new Character[] { wolf }, player.ToArray());
        player.OnUnregisterEnemy(wolf);
        Assert.False(player.IsInCombat);
        Assert.Null(player.CurrentTarget);
        // Enter and exit each fire once across two registrations and two removals, and the music
        // returns to the exploration playlist.
        Assert.Equal(new[] { "enter", "exit" }, log);
        Assert.Equal("Forest", MasterAudio.CurrentPlaylistName);
    }

    // ---- Job 7: dissolving bodies, combat sounds ----

    [Fact]
    public void ACombatSoundPlaysOnAnEventFollowsItsObjectAndStops()
    {
        // The sound is found through a group object named after m_soundName, which holds one
        // variation with a clip.
        var group = new GameObject("SwordSwing");
        var whoosh = Part<SoundGroupVariation>("whoosh", group.transform, typeof(AudioSource));
        whoosh.GetComponent<AudioSource>().clip = new AudioClip();
        whoosh.gameObject.SetActive(true);
        var sound = Part<PlayCombatSoundAction>("sword", null);
        Inspector.Set(sound, "m_soundName", "SwordSwing");
        sound.gameObject.SetActive(true);
        var swing = new UnityEvent();
        swing.AddListener(sound.Play);

        swing.Invoke();
        // After the event, the variation follows the sound object's position.
        sound.transform.position = new Vector3(2, 0, 0);
        Engine.Step(0.1f);
        Assert.True(whoosh.IsPlaying);
        Assert.Equal(new Vector3(2, 0, 0), whoosh.transform.position);

        // Stop does not silence the variation at once: it is still playing 0.1 s later and has
        // stopped by 0.3 s.
        sound.Stop();
        Engine.Step(0.1f);
        Assert.True(whoosh.IsPlaying);
        Engine.Step(0.2f);
        Assert.False(whoosh.IsPlaying);

        // A second play while a one-shot plays: the one-shot's end leaves the newer, looping sound stoppable.
        var hum = Part<SoundGroupVariation>("hum", group.transform, typeof(AudioSource));
        hum.GetComponent<AudioSource>().clip = new AudioClip();
        hum.GetComponent<AudioSource>().loop = true;
        hum.gameObject.SetActive(true);
        // Shortening the whoosh to 0.1 s lets the one-shot end within the following 0.2 s step.
        Inspector.Set(whoosh, "m_clipLength", 0.1f);
        swing.Invoke();
        swing.Invoke();
        Engine.Step(0.2f);
        Assert.True(!whoosh.IsPlaying && hum.IsPlaying);
        // Here Stop silences the looping hum immediately.
        sound.Stop();
        Assert.False(hum.IsPlaying);
    }

    // ---- Job 8: test rigs ----

    [Fact]
    public void TrainingDummyBecomesTheEnemyInSightDiesAndComesBackAtFullHealth()
    {
        var player = Player();
        var dummy = Fighter("dummy", Faction.Enemy, Stats(80, 0));
        dummy.gameObject.SetActive(false);
        dummy.tag = "Enemy";
        var rig = dummy.gameObject.AddComponent<TrainingDummy>();
        var body = dummy.gameObject.AddComponent<MeshRenderer>();
        Material normal = new Material(Shader.Find("Normal")), combat = new Material(Shader.Find("Combat"));
        Inspector.Set(rig, "m_animator", dummy.gameObject.AddComponent<Animator>());
        Inspector.Set(rig, "m_character", dummy);
        Inspector.Set(rig, "m_renderer", body);
        Inspector.Set(rig, "m_normalMaterial", normal);
        Inspector.Set(rig, "m_combatMaterial", combat);
        Inspector.Set(rig, "m_resurectDelay", 3f);
        var sight = Part<TrainingDummySight>("sight", dummy.transform, typeof(SphereCollider));
        sight.m_onSightEnter.AddListener(rig.OnPlayerInSight);
        sight.m_onSightExit.AddListener(rig.OnPlayerOutOfSight);
        dummy.gameObject.SetActive(true);
        sight.gameObject.SetActive(true);

        // Entering the sight trigger puts the player in combat with the dummy as target and swaps
        // the dummy to the combat material.
        sight.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Assert.True(player.IsInCombat);
        Assert.Same(dummy, player.CombatController.CurrentTarget);
        Assert.Same(combat, body.sharedMaterial);

        // Damage equal to its 80 health kills it: combat ends, the tag is cleared and the Die
        // trigger is set.
        dummy.TakeDamage(player.Character, 80);
        Assert.False(player.IsInCombat);
        Assert.Equal("Untagged", dummy.tag);
        Assert.True(dummy.GetComponent<Animator>().IsTriggerSet("Die"));
        // At 2 s it is still dead. Past the 3 s m_resurectDelay, at 3.1 s, it is back at full 80
        // and tagged Enemy. Because the player never left sight, it is in combat again.
        Engine.Step(2f);
        Assert.Equal(0, dummy.Health);
        Engine.Step(1.1f);
        Assert.Equal(80, dummy.Health);
        Assert.Equal("Enemy", dummy.tag);
        Assert.True(player.IsInCombat);

        // Leaving sight ends combat and restores the normal material.
        sight.SendMessage("OnTriggerExit", player.GetComponent<Collider>());
        Assert.False(player.IsInCombat);
        Assert.Same(normal, body.sharedMaterial);
    }

    [Fact]
    public void HealingPlantOffersHarvestFiresOnceAndHidesThePrompt()
    {
        var player = Player(true);
        GameObject prompt = player.UI.transform.Find("m_interactPrompt").gameObject;
        var message = new GameObject("Text").AddComponent<Text>();
        message.transform.SetParent(prompt.transform, false);
        var plant = Part<HealingPlant>("plant", null, typeof(SphereCollider));
        int harvests = 0;
        var onHarvest = new UnityEvent();
        onHarvest.AddListener(() => harvests++);
        Inspector.Set(plant, "m_onHarvest", onHarvest);
        plant.gameObject.SetActive(true);
        Engine.Step(0.1f);

        // Entering the plant's trigger shows the prompt with "Harvest" in its Text child.
        plant.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Assert.True(prompt.activeSelf);
        Assert.Equal("Harvest", message.text);

        for (int i = 0; i < 2; i++)
        {
            // Interact is pressed twice, but the harvest fires once; the plant then hides the
            // prompt and disables its own collider.
            ControllerTests.Press("Interact");
            Engine.Step(0.1f);
        }
        Assert.Equal(1, harvests);
        Assert.False(prompt.activeSelf);
        Assert.False(plant.GetComponent<Collider>().enabled);
    }

    [Fact]
    public void BowDummyEquipsItsBowAndQuiverAndFiresAnArrowOnItsAnimationEvents()
    {
        // Places a named child at local x and height 1 under a parent.
        Transform Child(string name, GameObject parent, float x)
        { var t = new GameObject(name).transform; t.SetParent(parent.transform, false); t.localPosition = new Vector3(x, 1, 0); return t; }
        Resources.Register(ItemDatabase.ResourcePath, new TextAsset(System.IO.File.ReadAllText(AppContext.BaseDirectory + "/Data/Items.xml")));
        var bow = new GameObject("bow").AddComponent<BowIK>();
        // The string bone lets the test check that drawing the bow moves it to the hand.
        Inspector.Set(bow, "m_stringBone", Child("string", bow.gameObject, 0));
        Resources.Register("Items/HuntingBow", bow.gameObject);
        var quiver = Part<CombatProjectile>("Arrow", null);
        Inspector.Set(quiver, "m_projectileTemplate", Part<PooledProjectile>("arrow", null, typeof(SphereCollider), typeof(ProjectileController)).gameObject);
        Resources.Register("Projectiles/Arrow", quiver.gameObject);
        var recipe = ScriptableObject.CreateInstance<AvatarRecipe>();
        // The model's sockets are LeftHand at x 0 and RightHand at x 1; the test expects the bow
        // in the first and the arrow in the second.
        var model = recipe.prefab = new GameObject("model", typeof(Animator));
        model.AddComponent<AvatarPrefabSettings>().weaponSockets = new[] { Child("LeftHand", model, 0), Child("RightHand", model, 1) };
        recipe.avatarTemplate = ScriptableObject.CreateInstance<AvatarTemplate>();
        recipe.avatarTemplate.skin = ScriptableObject.CreateInstance<AvatarSlot>();
        new GameObject("context").AddComponent<AvatarGeneratorContext>();
        var archer = Fighter("archer", Faction.Enemy, Stats(100, 15)).gameObject;
        archer.SetActive(false);
        // Generator and BowIKDummy are added while the archer is inactive, so their fields are set
        // before start-up.
        Inspector.Set(archer.AddComponent<RuntimeAvatarGenerator>(), "m_recipe", recipe);
        Inspector.Set(archer.AddComponent<BowIKDummy>(), "m_weaponItemID", 3);
        Inspector.Set(archer.GetComponent<BowIKDummy>(), "m_quiverItemID", 4);
        archer.SetActive(true);
        // Two steps give the generator and the dummy time to build the avatar and equip bow and
        // quiver.
        Engine.Step(0.1f);
        Engine.Step(0.1f);

        var sockets = archer.GetComponentInChildren<AvatarPrefabSettings>().weaponSockets;
        BowIK worn = archer.GetComponentInChildren<BowIK>();
        Assert.Same(sockets[0], worn.transform.parent);
        archer.SendMessage("OnInstantiateProjectile");
        // Instantiating and then beginning the draw must put an arrow into the right-hand socket.
        archer.SendMessage("OnDrawBowStringBegin");
        Assert.NotNull(sockets[1].GetComponentInChildren<PooledProjectile>());
        Engine.Step(0.1f);
        Assert.True(archer.GetComponentInChildren<Animator>().GetBool("HasArrowInHand"));
        // After a step the HasArrowInHand bool is set and the string bone sits at the right hand.
        Assert.Equal(sockets[1].position, worn.transform.Find("string").position);

        // Firing releases the arrow; within 0.3 s the hand is empty and the bool is cleared.
        archer.SendMessage("OnFireProjectile");
        for (int i = 0; i < 3; i++) Engine.Step(0.1f);
        Assert.Null(sockets[1].GetComponentInChildren<PooledProjectile>());
        Assert.False(archer.GetComponentInChildren<Animator>().GetBool("HasArrowInHand"));

        // Without an avatar generator there are no sockets: bow and quiver load all the same.
        var plain = Fighter("plain", Faction.Enemy, Stats(100, 15)).gameObject;
        plain.SetActive(false);
        Inspector.Set(plain.AddComponent<BowIKDummy>(), "m_weaponItemID", 3);
        Inspector.Set(plain.GetComponent<BowIKDummy>(), "m_quiverItemID", 4);
        plain.SetActive(true);
        // With no generator, OnInstantiateProjectile must still add exactly one pooled projectile.
        int arrows = Object.FindObjectsOfType<PooledProjectile>().Length;
        plain.SendMessage("OnInstantiateProjectile");
        Assert.Equal(arrows + 1, Object.FindObjectsOfType<PooledProjectile>().Length);
    }

    // ---- Damage rules ----

    [Fact]
    public void StandardDamageUsesArmorOrMagicResistanceCappedByMaxDamageReductionAndCriticals()
    {
        var warrior = Fighter("warrior", Faction.Player, new CharacterStats { MaxHealth = 100, AttackPower = 5, PhysicalDamage = new DamageRange { min = 20, max = 20 } });
        var mage = Fighter("mage", Faction.Player, new CharacterStats { MaxHealth = 100, CriticalChance = 100, CriticalDamage = 50, MagicalDamage = new DamageRange { min = 40, max = 40 } });
        var tank = Fighter("tank", Faction.Enemy, new CharacterStats { MaxHealth = 1000, Armor = 900, MagicResistance = 100 });
        int done;
        bool critical;

        // The warrior's 20 physical damage with AttackPower 5 against Armor 900 comes out at 6,
        // not critical. The tank loses exactly that: 1000 − 6 = 994.
        RPGUtils.CalculateStandardDamage(tank, warrior, new AttackHitInfo(), out done, out critical);
        Assert.Equal(6, done);
        Assert.False(critical);
        Assert.Equal(994, tank.Health);

        // The mage always crits (CriticalChance 100), and its magical 40 meets MagicResistance
        // rather than armor. It does 30, leaving 994 − 30 = 964.
        RPGUtils.CalculateStandardDamage(tank, mage, new AttackHitInfo(), out done, out critical);
        Assert.Equal(30, done);
        Assert.True(critical);
        Assert.Equal(964, tank.Health);
    }

    [Fact]
    public void ANeutralIsNeutralToEitherSideAndNobodysEnemy()
    {
        var orc = Fighter("orc", Faction.Enemy, Stats(10, 1));
        var deer = Fighter("deer", Faction.Neutral, Stats(10, 1));

        // A neutral is neutral to an enemy without being its enemy; with a null second character
        // the neutrality check returns false.
        Assert.True(RPGUtils.AreCharactersNeutral(deer, orc) && !RPGUtils.AreCharactersEnemies(deer, orc));
        Assert.False(RPGUtils.AreCharactersNeutral(deer, null));
    }
}
