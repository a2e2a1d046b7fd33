/*
 * Drives a player built the way a scene holds it through whole frames and checks what each control
 * does, from start-up, movement, gravity and jumping through combat, skills, saving, death, touch
 * buttons, pausing, companions and weapon swaps. Each test starts from the engine the constructor
 * resets, builds the player with Build, feeds input through Press, InputManager axes or
 * touch-button methods, and advances time with Engine.Step or Steps. Where a clip would fire an
 * animation event, the test first checks the trigger the controller set, then calls Rig.Event and
 * steps, so the order is trigger, event, frame. The engine, input manager, save session and player
 * singleton are static and shared across tests, which is why each test begins with a reset.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Beldavik.Console;
using Beldavik.Saving;
using Beldavik.UI;
using Beldavik.UI.Mobile;
using RAIN.Entities;
using RootMotion.FinalIK;
using TeamUtility.IO;
using UMA;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Issue 5: the player controller, input, walking, jumping, combat stance, skills, aiming, touch
/// controls, through a player built as the scene holds it. Input goes through the InputManager
/// (a press is read the next frame); the host plays the animator: it sets root motion and sends
/// the animation events, which Unity fires after Update (see Rig.Event).
/// </summary>
public class ControllerTests
{
    /// <summary>
    /// One frame lasts a thirtieth of a second, so 30 steps make one second of game time; buff,
    /// fall and jump timings below are counted in these frames.
    /// </summary>
    const float Dt = 1f / 30f;

    /// <summary>
    /// Item database the weapon IDs resolve against: ID 1 is a sword and ID 3 a bow, the Warrior's
    /// weapon and quick-swap weapon in Build.
    /// </summary>
    const string Items =
        "<Items>" +
        "<Equipable id='1' name='Sword' displayName='Sword' type='Sword' tier='Common'/>" +
        "<Equipable id='3' name='Bow' displayName='Bow' type='Bow' tier='Common'/>" +
        "</Items>";

    public ControllerTests()
    {
        Engine.Reset();
        // With no stored player the game counts as new and starts in the class Build passes;
        // ALoadedGameStartsInItsSavedClass sets a storage here to take the other path.
        SaveSystem.Session.playerStorage = null;
        // Registered before any player exists, so the item database finds the XML above when the
        // classes equip their weapons.
        Resources.Register(ItemDatabase.ResourcePath, new TextAsset(Items));
    }

    /// <summary>What a built player is made of.</summary>
    internal class Rig
    {
        public PlayerHumanoidController Player;
        public PlayerClassManager Classes;
        public EntityRig Entity;

        /// <summary>
        /// The model changes with the class, so Model and Animator are looked up afresh on every
        /// use instead of being kept.
        /// </summary>
        public GameObject Model { get { return Player.CurrentClass.model; } }
        public Animator Animator { get { return Model.GetComponent<Animator>(); } }
        public SimpleRpgCamera Camera { get { return Player.Camera.GetComponent<SimpleRpgCamera>(); } }
        public Transform Root { get { return Player.transform; } }

        /// <summary>Sends an animation event of the current model during the next frame, after its Update.</summary>
        public void Event(string name) { Engine.SendAnimationEvent(Model, name, null); }
    }

    /// <summary>
    /// Runs whole frames at the fixed Dt; between the frames nothing moves, so any assert after
    /// Steps sees the state at a frame boundary.
    /// </summary>
    internal static void Steps(int frames) { for (int i = 0; i < frames; i++) Engine.Step(Dt); }

    /// <summary>Holds a button for one frame.</summary>
    internal static void Press(string button)
    {
        // The button is released after exactly one frame, so handlers see it for that frame only
        // and each further press needs its own call.
        InputManager.SetButton(button, true);
        Engine.Step(Dt);
        InputManager.SetButton(button, false);
    }

    static Skill MakeSkill(string name, int energyCost, params EquipableType[] weapons)
    {
        // Skill fields are filled one by one; animation ID 7 is what the SkillID animator
        // parameter shows when the skill is cast.
        var skill = new Skill();
        Inspector.Set(skill, "m_name", name);
        Inspector.Set(skill, "m_animationID", 7);
        Inspector.Set(skill, "m_requiredWeaponTypes", weapons);
        // A single rank with a 5-second cooldown; the energy cost comes from the caller.
        Inspector.Set(skill, "m_ranks", new[] { new SkillRank { energyCost = energyCost, cooldown = 5f } });
        // Rank 1 selects the only rank given above.
        skill.Rank = 1;
        return skill;
    }

    /// <summary>
    /// The player on a floor, with its camera, gem shop and HUD prefabs, an AI entity and three class models (the
    /// Warrior holds a sword, with a bow to swap to; each class has one sword skill), set up before Awake as a scene load does; then frames run until it
    /// is initialised.
    /// </summary>
    internal static Rig Build(PlayerClassType startClass = PlayerClassType.Warrior, bool initialise = true)
    {
        var rig = new Rig();

        // The floor box is 1 high and centred half a unit down, so its top is at y 0, which is why
        // grounded heights are asserted near 0.
        var floor = new GameObject("Floor");
        var box = floor.AddComponent<BoxCollider>();
        box.size = new Vector3(200f, 1f, 200f);
        box.center = new Vector3(0f, -0.5f, 0f);

        // Camera prefab: a child aim point 50 units ahead serves as the camera's aim target, and
        // its two presets differ only in reticle offset, (0,0) and (40,20), which the touch test
        // reads back after cycling.
        GameObject cameraPrefab = PlayerTests.Prefab("Test/Camera", go =>
        {
            go.tag = "MainCamera";
            go.AddComponent<Camera>();
            var rpgCamera = go.AddComponent<SimpleRpgCamera>();
            var aim = new GameObject("aim");
            aim.transform.SetParent(go.transform, false);
            aim.transform.localPosition = new Vector3(0f, 0f, 50f);
            rpgCamera.aimTarget = aim.transform;
            rpgCamera.presets.Add(new SimpleRpgCamera.Preset { reticleOffset = new Vector2(0f, 0f) });
            rpgCamera.presets.Add(new SimpleRpgCamera.Preset { reticleOffset = new Vector2(40f, 20f) });
        });
        GameObject gemShopPrefab = PlayerTests.Prefab("Test/GemShop", go => go.AddComponent<GemShop>());
        GameObject hudPrefab = PlayerTests.Hud();

        var root = new GameObject("Player");
        // The root stays inactive while components are added and fields set, so no Awake or Start
        // runs until it is switched on with every reference in place.
        root.SetActive(false);
        var controller = root.AddComponent<CharacterController>();
        controller.center = new Vector3(0f, 1f, 0f);
        root.AddComponent<PlayerCharacter>();
        root.AddComponent<PlayerCombatController>();
        root.AddComponent<Inventory>();
        root.AddComponent<SkillManager>();
        root.AddComponent<FetchQuestTrackingSystem>();
        root.AddComponent<PlayerDataCollector>();
        rig.Classes = root.AddComponent<PlayerClassManager>();
        root.AddComponent<PlayerBreathController>();
        var aimController = root.AddComponent<PlayerAimController>();
        // Aim strength falls from 1 at distance 0 to 0.5 at distance 10; the auto-aim test
        // evaluates an identical curve to check the IK weight.
        Inspector.Set(aimController, "m_aimStrengthByDistance", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(10f, 0.5f)));

        // The look-at point sits 1.6 above the root; start-up makes it the camera's target.
        var look = new GameObject("TargetLookAt");
        look.transform.SetParent(root.transform, false);
        look.transform.localPosition = new Vector3(0f, 1.6f, 0f);
        var entity = new GameObject("Entity");
        entity.transform.SetParent(root.transform, false);
        rig.Entity = entity.AddComponent<EntityRig>();

        // Builds one model prefab and one class per type; each class goes into the manager field
        // named m_ plus the lowercase type, such as m_ranger.
        foreach (PlayerClassType type in new[] { PlayerClassType.Warrior, PlayerClassType.Ranger, PlayerClassType.Mage })
        {
            GameObject modelPrefab = PlayerTests.Prefab("Test/" + type, model =>
            {
                model.AddComponent<Animator>();
                var landMotor = model.AddComponent<PlayerLandMotor>();
                Inspector.Set(landMotor, "m_colliderRadius", 0.4f);
                Inspector.Set(landMotor, "m_colliderHeight", 2f);
                Inspector.Set(landMotor, "m_jumpHeight", 1.5f);
                // A jump height of 1.5 against gravity 20 means a rise of about 0.39 s, some 12
                // frames, so the jump test's 40 frames hold the whole rise and fall.
                Inspector.Set(landMotor, "m_gravity", 20f);
                Inspector.Set(landMotor, "m_terminalVelocity", 30f);
                model.AddComponent<PlayerSwimmingMotor>();
                model.AddComponent<PlayerSwimIKController>();
                model.AddComponent<AimIK>();
                model.AddComponent<UMADynamicAvatar>();
                var motion = model.AddComponent<PlayerClassMotionController>();
                Inspector.Set(motion, "m_playerClassType", type);
                // Layer mask 1 selects layer 0, where the floor and kerb colliders sit since
                // nothing moves them to another layer.
                Inspector.Set(motion, "m_groundMask", (LayerMask)1);
                Inspector.Set(motion, "m_groundCheckDistance", 20f);
                Inspector.Set(motion, "m_turnSpeedInExploration", 10f);
                // Enemies within 10 can be auto-aimed, so the enemy at 30 in the aim test never
                // is; a mouse movement above 0.5 makes the target be picked again.
                Inspector.Set(motion, "m_autoAimRange", 10f);
                Inspector.Set(motion, "m_minMouseDeltaToUpdateAutoAimTarget", 0.5f);
            });

            var playerClass = new PlayerClass();
            Inspector.Set(playerClass, "m_modelPrefab", modelPrefab);
            Inspector.Set(playerClass, "m_icon", new Sprite { name = type + "Icon" });
            Inspector.Set(playerClass, "m_baseStats", new CharacterStats { MaxHealth = 100, MaxEnergy = 50 });
            // Only the Warrior carries weapons, sword 1 and bow 3 from the item XML; -1 leaves the
            // others with none, which is why the Ranger gets no combat stance.
            Inspector.Set(playerClass, "m_weaponItemID", type == PlayerClassType.Warrior ? 1 : -1);
            Inspector.Set(playerClass, "m_quickSwapWeaponItemID", type == PlayerClassType.Warrior ? 3 : -1);
            // Every class's one skill needs a sword and costs 20 energy, so only the Warrior can
            // cast it.
            playerClass.skills = new[] { MakeSkill(type + " Strike", 20, EquipableType.Sword) };
            Inspector.Set(rig.Classes, "m_" + type.ToString().ToLower(), playerClass);
        }

        rig.Player = root.AddComponent<PlayerHumanoidController>();
        // Start-up instantiates the camera, gem shop and HUD from these prefabs, so they must be
        // set before the root is activated.
        Inspector.Set(rig.Player, "m_mainCameraPrefab", cameraPrefab);
        Inspector.Set(rig.Player, "m_gemShopPrefab", gemShopPrefab);
        Inspector.Set(rig.Player, "m_uiPrefab", hudPrefab);
        Inspector.Set(rig.Player, "m_targetLookAt", look.transform);
        Inspector.Set(rig.Player, "m_entityRig", rig.Entity);
        Inspector.Set(rig.Player, "m_startClass", startClass);
        root.SetActive(true);

        if (initialise)
        {
            // Eight frames carry the player through start-up;
            // StartUpCreatesCameraShopAndHudAndUnlocksOnceInitialised shows it is controllable
            // only after them.
            Steps(8);
        }
        return rig;
    }

    /// <summary>Collects what the game logs.</summary>
    internal static List<string> Log()
    {
        var lines = new List<string>();
        // Only the message text is kept, not the stack trace or log type; tests search it with
        // Contains or StartsWith.
        Application.logMessageReceived += (condition, stackTrace, type) => lines.Add(condition);
        return lines;
    }

    static string Notice(Rig rig)
    {
        // Reads the first Text under the HUD, where the controller writes why a skill could not be
        // cast.
        return rig.Player.UI.GetComponentInChildren<Text>().text;
    }

    static GenericCharacter Enemy(Rig rig, Vector3 position)
    {
        // The enemy gets a hit_marker child 1.5 above its feet; auto-aim aims at that marker
        // rather than the enemy's origin.
        GenericCharacter enemy = CharacterTests.Npc(100, 10);
        enemy.transform.position = position;
        var marker = new GameObject("hit_marker");
        marker.transform.SetParent(enemy.transform, false);
        marker.transform.localPosition = new Vector3(0f, 1.5f, 0f);
        return enemy;
    }

    class Interactable : IIntractableItem
    {
        /// <summary>
        /// Counts Interact calls so the hotkey test can tell a press reached this target.
        /// </summary>
        public int Uses;
        public void Interact() { Uses++; }
    }

    class Companion : ICompanionNPC
    {
        /// <summary>
        /// Holds the follow offset the player assigns from its party formation.
        /// </summary>
        public Vector3 FollowOffset { get; set; }
        public bool IsDead { get; set; }
        public void Resurect() { IsDead = false; }
    }

    [Fact]
    public void StartUpCreatesCameraShopAndHudAndUnlocksOnceInitialised()
    {
        // Built without the initialising frames to see the state between activation and full
        // start-up.
        var rig = Build(initialise: false);
        var player = rig.Player;

        Assert.Same(player, PlayerController.GetInstance());
        Assert.Same(player.TargetLookAt, rig.Camera.target);
        Assert.NotNull(player.GemItemShop);
        Assert.False(player.IsControllable);
        // Before start-up finishes the player is locked and its AI entity inactive; both change
        // only after the eight frames.
        Assert.False(rig.Entity.Entity.IsActive);

        Steps(8);
        Assert.NotNull(player.UI);
        Assert.True(player.IsFullyInitialized);
        Assert.True(player.IsControllable);
        Assert.True(rig.Entity.Entity.IsActive);
        Assert.True(UIInterface.Instance.VisibleSelf);
        Assert.Same(rig.Classes.Warrior, player.CurrentClass);
    }

    [Fact]
    public void ALoadedGameStartsInItsSavedClass()
    {
        // A stored start class overrides the Build default of Warrior.
        SaveSystem.Session.playerStorage = new PlayerStorage { startClass = PlayerClassType.Mage };
        var rig = Build();
        Assert.Same(rig.Classes.Mage, rig.Player.CurrentClass);
        Assert.True(rig.Player.IsControllable);
    }

    [Fact]
    public void TheStickTurnsThePlayerTowardTheCameraDirectionAndRootMotionMovesIt()
    {
        var rig = Build();
        // A camera yaw of 90 points the camera along +x, and forward stick turns the player to
        // that heading.
        rig.Camera.InputRotation = new Vector2(90f, 0f);
        InputManager.SetAxis("Vertical", 1f);
        // Root motion is supplied by hand each frame as 0.1 along the current facing; 40 frames
        // could carry 4 units, while the assert asks only for over 2 because early frames are
        // spent turning.
        for (int i = 0; i < 40; i++)
        {
            rig.Animator.deltaPosition = rig.Root.forward * 0.1f;
            Engine.Step(Dt);
        }

        Assert.InRange(rig.Root.eulerAngles.y, 88f, 92f);
        Assert.True(rig.Root.position.x > 2f);
        // The supplied root motion is flat, so the player stays on the floor's top at y 0.
        Assert.InRange(rig.Root.position.y, -0.01f, 0.01f);
        Assert.Equal(1f, rig.Animator.GetFloat("InputMagnitude"));

        // A small stick push (raw input up to 0.2) does not turn the player.
        rig.Camera.InputRotation = new Vector2(0f, 0f);
        InputManager.SetAxis("Vertical", 0.15f);
        // Root motion is stopped so that only turning could change the heading.
        rig.Animator.deltaPosition = Vector3.zero;
        Steps(10);
        Assert.InRange(rig.Root.eulerAngles.y, 88f, 92f);
    }

    [Fact]
    public void GravityGroundsThePlayerAndAJumpRisesByTheJumpHeightAndLands()
    {
        var rig = Build();
        // Starting 3 above the floor, gravity 20 brings the player down in about 0.55 s, some 17
        // frames, well inside the 30 that run.
        rig.Root.position = new Vector3(0f, 3f, 0f);
        Steps(30);
        Assert.InRange(rig.Root.position.y, -0.01f, 0.01f);
        Assert.True(rig.Player.CurrentClass.controller.IsGrounded);

        Press("JumpDodgeKick");
        // The press only sets the trigger; the rise begins when the clip's OnJump event is sent.
        Assert.True(rig.Animator.IsTriggerSet("Jump"));
        rig.Event("OnJump");
        float peak = 0f;
        for (int i = 0; i < 40; i++)
        {
            Engine.Step(Dt);
            peak = Mathf.Max(peak, rig.Root.position.y);
        }

        // The top of the jump, within 0.2 of the 1.5 jump height set on the land motor.
        Assert.InRange(peak, 1.3f, 1.7f);
        Assert.InRange(rig.Root.position.y, -0.01f, 0.01f);
        Assert.False(rig.Animator.GetBool("IsJumping"));
    }

    [Fact]
    public void AWalkerStepsOntoAStepLowerThanTheStepOffsetAndDownOffItUnhurt()
    {
        var rig = Build();
        // The kerb box is 0.2 high with its top at 0.2 and spans z 2 to 4, across the walking
        // path.
        var kerb = new GameObject("Kerb").AddComponent<BoxCollider>();
        kerb.size = new Vector3(2f, 0.2f, 2f);
        kerb.center = new Vector3(0f, 0.1f, 3f);
        int health = rig.Player.Character.Health;
        float onKerb = 0f;
        // Root motion of 0.15 per frame for 40 frames moves up to 6 units forward, past the kerb's
        // far edge at 4; onKerb records the height while within 0.5 of the kerb's centre.
        for (int i = 0; i < 40; i++)
        {
            rig.Animator.deltaPosition = Vector3.forward * 0.15f;
            Engine.Step(Dt);
            if (Mathf.Abs(rig.Root.position.z - 3f) < 0.5f) onKerb = rig.Root.position.y;
        }

        Assert.InRange(onKerb, 0.19f, 0.21f);
        Assert.True(rig.Root.position.z > 5f);
        Assert.InRange(rig.Root.position.y, -0.01f, 0.01f);
        // Stepping down the 0.2 drop must not count as a damaging fall.
        Assert.Equal(health, rig.Player.Character.Health);
    }

    [Fact]
    public void AFallFromAHeightHurtsOnLanding()
    {
        var rig = Build();
        var fallDamage = rig.Root.gameObject.AddComponent<PlayerFallDamageController>();
        // Damage per height rises from 0 at height 0 to 1 at height 10.
        Inspector.Set(fallDamage, "m_damagePerHeight", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(10f, 1f)));
        // From 8 up, gravity 20 lands the player after about 0.9 s, some 27 frames, at a speed
        // near 18, below the terminal velocity of 30.
        rig.Root.position = new Vector3(0f, 8f, 0f);
        Steps(40);

        Assert.InRange(rig.Root.position.y, -0.01f, 0.01f);
        // Ending with 10 to 30 of 100 health means the 8-unit fall took 70 to 90.
        Assert.InRange(rig.Player.Character.Health, 10, 30);
    }

    [Fact]
    public void SheatheWeaponEntersAndLeavesCombatStanceOnlyWithAWeapon()
    {
        var rig = Build();
        Press("SheatheWeapon");
        // The stance begins only when the clip's OnCombatStanceEnter event arrives, so the test
        // sends it after seeing the trigger.
        Assert.True(rig.Animator.IsTriggerSet("EnterCombat"));
        rig.Event("OnCombatStanceEnter");
        Engine.Step(Dt);
        Assert.True(rig.Player.IsInCombatStance);
        Assert.Equal(PlayerState.Combat, rig.Player.CurrentClass.controller.State);

        Press("SheatheWeapon");
        // Leaving sets the exploration trigger and does not set the entry trigger as well.
        Assert.True(rig.Animator.IsTriggerSet("EnterExploration"));
        Assert.False(rig.Animator.IsTriggerSet("EnterCombat"));
        rig.Event("OnCombatStanceExit");
        Engine.Step(Dt);
        Assert.False(rig.Player.IsInCombatStance);

        // The Ranger holds nothing: no stance.
        Press("Class_Ranger");
        Press("SheatheWeapon");
        Assert.False(rig.Animator.IsTriggerSet("EnterCombat"));
    }

    [Fact]
    public void AutoAimPicksTheNearestEnemyAheadInRangeAndTheAimIKPointsAtIt()
    {
        var rig = Build();
        var combat = rig.Player.CombatController;
        // Three enemies: one 8 to the side and 1 ahead at about 8.06, one straight ahead at 5, and
        // one at 30, beyond the auto-aim range of 10.
        var aside = Enemy(rig, new Vector3(-8f, 0f, 1f));
        var ahead = Enemy(rig, new Vector3(0f, 0f, 5f));
        var tooFar = Enemy(rig, new Vector3(0f, 0f, 30f));
        combat.OnRegisterEnemy(aside);
        combat.OnRegisterEnemy(tooFar);
        combat.OnRegisterEnemy(ahead);
        // The first enemy registered in range becomes the target, and registering a nearer one
        // afterwards does not replace it.
        Assert.Same(aside, combat.CurrentTarget);

        // A flick of the mouse picks again.
        InputManager.SetAxis("Mouse X", 1f);
        Steps(2);
        Assert.Same(ahead, combat.CurrentTarget);
        Assert.True(rig.Player.IsAutoAiming);

        var aimIK = rig.Model.GetComponent<AimIK>();
        var aim = rig.Root.GetComponent<PlayerAimController>();
        Assert.Same(aim.AimTarget, aimIK.solver.target);
        // The aim point sits on the enemy's hit_marker, 1.5 above its feet.
        Assert.Equal(ahead.transform.Find("hit_marker").position, aim.AimTarget.position);
        float distance = Vector3.Distance(rig.Root.position, ahead.transform.position);
        // The IK weight follows the aim-strength curve at the target's distance of 5, compared to
        // three decimal places.
        Assert.Equal(new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(10f, 0.5f)).Evaluate(distance), aimIK.solver.IKPositionWeight, 3);

        // Without a target the aim follows the camera's aim point.
        combat.OnUnregisterEnemy(aside);
        combat.OnUnregisterEnemy(ahead);
        combat.OnUnregisterEnemy(tooFar);
        Steps(2);
        Assert.Null(combat.CurrentTarget);
        // With no target the aim point is placed on the camera's own aim point, 50 ahead of the
        // camera.
        Assert.True(Vector3.Distance(rig.Camera.aimTarget.position, aim.AimTarget.position) < 0.001f);
    }

    [Fact]
    public void ASkillIsCastWithEnergyAndTheRightWeaponElseTheHudSaysWhy()
    {
        var rig = Build();
        PlayerClass warrior = rig.Player.CurrentClass;
        // Casting sets the skill's animation ID, 7, and the CastSkill trigger; energy is spent
        // only once the clip's OnSkillAnimationStart event arrives.
        Press("Skill_0");
        Assert.Equal(7, rig.Animator.GetInteger("SkillID"));
        Assert.True(rig.Animator.IsTriggerSet("CastSkill"));
        rig.Event("OnSkillAnimationStart");
        Engine.Step(Dt);
        Assert.NotNull(warrior.castingSkillInstance);
        // Max energy 50 less the cost of 20 leaves 30.
        Assert.Equal(30, warrior.Energy);
        rig.Event("OnSkillAnimationEnd");
        Engine.Step(Dt);
        Assert.Null(warrior.castingSkillInstance);

        // 10 energy is below the cost of 20; 31 frames, just over one second, pass before the next
        // press.
        warrior.Energy = 10;
        Steps(31);
        Press("Skill_0");
        Assert.Equal("You don't have enough energy for the Warrior Strike skill.", Notice(rig));

        // The Ranger has no weapon, so its sword skill fails on the weapon check and no cast
        // trigger is set.
        Press("Class_Ranger");
        Press("Skill_0");
        Assert.Equal("You can't use the Ranger Strike skill with the equipped weapon.", Notice(rig));
        Assert.False(rig.Animator.IsTriggerSet("CastSkill"));
    }

    [Fact]
    public void ASkillsExecuteEventGivesItsBuffWithTheSkillsIconUntilItRunsOut()
    {
        var rig = Build();
        PlayerClass warrior = rig.Player.CurrentClass;
        Skill skill = warrior.skills[0];
        Inspector.Set(skill, "m_icon", new Sprite { name = "StrikeIcon" });
        // The rank is replaced with one granting 5 attack power for 1 second.
        Inspector.Set(skill, "m_ranks", new[] { new SkillRank { energyCost = 20, buffDuration = 1f, attackPower = 5 } });

        Press("Skill_0");
        rig.Event("OnSkillAnimationStart");
        Engine.Step(Dt);
        // The buff is not applied on animation start, only on the OnExecuteSkill event.
        Assert.Equal(0, rig.Player.Character.Stats.AttackPower);
        rig.Event("OnExecuteSkill");
        Engine.Step(Dt);
        Assert.Equal(5, rig.Player.Character.Stats.AttackPower);
        Assert.Equal("StrikeIcon", warrior.GetBuff(0).Icon.name);

        // 31 frames outlast the 1-second buff, so it has expired and its attack power is gone.
        Steps(31);
        Assert.Equal(0, warrior.BuffCount);
        Assert.Equal(0, rig.Player.Character.Stats.AttackPower);
    }

    [Fact]
    public void HotkeysChangeClassInteractAndSaveOrLogWhyNot()
    {
        // The game's save location comes from GAME_DATA_PATH; it is pointed at a fresh temp folder
        // for this test, then restored and the folder deleted even when an assert fails.
        string dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
        string saves = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "controller-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", saves);
        try
        {
            HotkeysInto(saves);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
            if (System.IO.Directory.Exists(saves)) System.IO.Directory.Delete(saves, true);
        }
    }

    static void HotkeysInto(string saves)
    {
        var rig = Build();
        var log = Log();
        Press("Class_Ranger");
        Assert.Same(rig.Classes.Ranger, rig.Player.CurrentClass);
        // An active cast placed on the Mage; switching into the Mage must stop it.
        var cast = new SkillInstance(null, null, null) { IsActive = true };
        rig.Classes.Mage.castingSkillInstance = cast;
        // From the Ranger, cycling moves on to the Mage.
        Press("CycleClass");
        Assert.Same(rig.Classes.Mage, rig.Player.CurrentClass);
        Assert.False(cast.IsActive);
        Press("Class_Warrior");
        Assert.Same(rig.Classes.Warrior, rig.Player.CurrentClass);

        var item = new Interactable();
        // Registering returns true when the player accepts the target, and the next Interact press
        // calls it once.
        Assert.True(rig.Player.RegisterInteractionTarget(item));
        Press("Interact");
        Assert.Equal(1, item.Uses);

        // The fresh folder holds no quick save yet, so loading only logs why.
        Press("Quickload");
        Assert.Contains("There is no quick save to load.", log);
        Press("Quicksave");
        Assert.Contains(log, line => line.StartsWith("Game saved: Quick Save"));
        // The save wrote at least one file somewhere under the temp folder.
        Assert.NotEmpty(System.IO.Directory.GetFiles(saves, "*", System.IO.SearchOption.AllDirectories));

        // Lifted 5 above the floor and given one frame, the player is airborne, and the game then
        // refuses to save.
        rig.Root.position = new Vector3(0f, 5f, 0f);
        Engine.Step(Dt);
        Press("Quicksave");
        Assert.Contains("Can't save the game right now!", log);
    }

    [Fact]
    public void AHitPlaysItsReactionAndDeathWaitsForTheLastLivingClass()
    {
        var rig = Build();
        var log = Log();
        // A staggering hit from straight ahead at z 3 gives HitID 0; the later one from the right
        // at x 3 gives 1.
        rig.Root.gameObject.SendMessage("OnHitByAttack", new AttackHitInfo { canStagger = true, position = new Vector3(0f, 1f, 3f) });
        Assert.Equal(0, rig.Animator.GetInteger("HitID"));
        Assert.Contains("Attack staggered the player!", log);
        Assert.True(rig.Animator.IsTriggerSet("Hit"));
        rig.Root.gameObject.SendMessage("OnHitByAttack", new AttackHitInfo { canStagger = true, position = new Vector3(3f, 1f, 0.5f) });
        Assert.Equal(1, rig.Animator.GetInteger("HitID"));

        int deaths = 0;
        rig.Player.Dead += () => deaths++;
        // 500 damage exceeds the Warrior's 100 health; the player switches to the Ranger instead
        // of dying, so Dead does not fire.
        rig.Player.Character.TakeDamage(null, 500);
        Assert.Same(rig.Classes.Ranger, rig.Player.CurrentClass);
        Assert.Equal(0, deaths);

        // With the Mage already at 0, killing the Ranger leaves no living class, and only then
        // does Dead fire, once.
        rig.Classes.Mage.Health = 0;
        rig.Player.Character.TakeDamage(null, 500);
        Assert.Equal(1, deaths);
        Assert.True(rig.Player.IsDead);
        Assert.False(rig.Player.IsControllable);
        Assert.True(rig.Animator.IsTriggerSet("Die"));
        Assert.False(rig.Entity.Entity.IsActive);
    }

    [Fact]
    public void ALockedPlayerIgnoresInputWithTouchSticksResetAndTheConsolePauseStopsTimeAndHud()
    {
        var rig = Build();
        new GameObject("Mobile").AddComponent<MobileInputAdapter>();
        // The adapter needs a frame to start before its sticks feed the input manager.
        Engine.Step(Dt);
        MobileInputAdapter.SetHorizontal(1f, 1f);
        Engine.Step(Dt);
        Assert.Equal(1f, InputManager.GetAxis("Horizontal"));

        // Locking clears the touch stick, so Horizontal reads 0 afterwards, and a touch jump is
        // ignored.
        rig.Player.SetControllable(false);
        MobileInputAdapter.Jump();
        Engine.Step(Dt);
        Assert.Equal(0f, InputManager.GetAxis("Horizontal"));
        Assert.False(rig.Animator.IsTriggerSet("Jump"));

        rig.Player.SetControllable(true);
        MobileInputAdapter.Jump();
        Engine.Step(Dt);
        Assert.True(rig.Animator.IsTriggerSet("Jump"));

        new GameObject("PauseHandler").AddComponent<PauseHandler>();
        var console = new GameObject("Console").AddComponent<DebugConsole>();
        Engine.Step(Dt);
        // Opening the console stops time, locks player and camera and hides the HUD; closing
        // restores all four.
        console.Open();
        Assert.Equal(0f, Time.timeScale);
        Assert.False(rig.Player.IsControllable);
        Assert.False(rig.Camera.IsControllable);
        Assert.False(UIInterface.Instance.VisibleSelf);
        console.Close();
        Assert.Equal(1f, Time.timeScale);
        Assert.True(rig.Player.IsControllable);
        Assert.True(rig.Camera.IsControllable);
        Assert.True(UIInterface.Instance.VisibleSelf);
    }

    [Fact]
    public void TouchButtonsPressTheGameInputAndShowClassCameraPresetAndReticle()
    {
        var rig = Build();
        new GameObject("Mobile").AddComponent<MobileInputAdapter>();
        var hud = new GameObject("TouchHud");
        var drawWeapon = hud.AddComponent<DrawWeaponButton>();
        var attack = hud.AddComponent<AttackButton>();
        var dodge = hud.AddComponent<DodgeButton>();
        var jump = new GameObject("Jump").AddComponent<JumpButton>();
        var dismount = new GameObject("Dismount").AddComponent<DismountButton>();
        var simulate = hud.AddComponent<UISimulateInput>();
        var avatarIcon = new GameObject("AvatarIcon").AddComponent<Image>();
        var avatar = hud.AddComponent<AvatarButton>();
        Inspector.Set(avatar, "m_icon", avatarIcon);
        var reticleObject = new GameObject("Reticle");
        var reticleImage = reticleObject.AddComponent<Image>();
        reticleObject.AddComponent<AimReticle>();
        var presets = hud.AddComponent<CycleCameraPresetsButton>();
        var reticle = reticleObject.GetComponent<RectTransform>() ?? reticleObject.AddComponent<RectTransform>();
        Inspector.Set(presets, "m_aimReticle", reticle);
        // One frame lets the touch controls start and match the current class.
        Engine.Step(Dt);
        Assert.True(MobileInputAdapter.IsMobileConfigurationActive);
        Assert.Same(rig.Player.CurrentClass.Icon, avatarIcon.overrideSprite);
        // The Warrior with a sword shows no reticle; jump is shown and dismount hidden.
        Assert.False(reticleImage.enabled);
        Assert.True(jump.gameObject.activeSelf);
        Assert.False(dismount.gameObject.activeSelf);

        // The touch button takes the same path as the SheatheWeapon key, including the wait for
        // OnCombatStanceEnter.
        drawWeapon.SheatheWeapon();
        Engine.Step(Dt);
        Assert.True(rig.Animator.IsTriggerSet("EnterCombat"));
        rig.Event("OnCombatStanceEnter");
        Engine.Step(Dt);
        attack.Attack();
        dodge.Dodge();
        Engine.Step(Dt);
        Assert.True(rig.Animator.IsTriggerSet("Attack"));
        Assert.True(rig.Animator.IsTriggerSet("Dodge"));

        simulate.Simulate("Class_Ranger");
        // Two frames let the simulated class key be read and the avatar icon follow the new class.
        Steps(2);
        Assert.Same(rig.Classes.Ranger, rig.Player.CurrentClass);
        Assert.Same(rig.Classes.Ranger.Icon, avatarIcon.overrideSprite);
        // The weaponless Ranger with no target shows the reticle.
        Assert.True(reticleImage.enabled);

        presets.Cycle();
        // Cycling moves to preset 1 and places the reticle at that preset's offset.
        Assert.Equal(1, rig.Camera.CurrentPreset);
        Assert.Equal(new Vector2(40f, 20f), reticle.anchoredPosition);

        rig.Player.CombatController.OnRegisterEnemy(Enemy(rig, new Vector3(0f, 0f, 5f)));
        Engine.Step(Dt);
        // Once an enemy is targeted the reticle hides again.
        Assert.False(reticleImage.enabled);
    }

    [Fact]
    public void CompanionsGetFormationSlotsFootIKFadeAndGravityWeightFollowTheirSettings()
    {
        var rig = Build();
        var formation = ScriptableObject.CreateInstance<CharacterFormation>();
        // Only two formation slots exist, so a third companion is refused.
        Inspector.Set(formation, "m_positions", new[] { new Vector3(-1f, 0f, -1f), new Vector3(1f, 0f, -1f) });
        Inspector.Set(rig.Player, "m_partyFormation", formation);
        Companion first = new Companion(), second = new Companion(), third = new Companion();
        Assert.True(rig.Player.RegisterCompanion(first));
        Assert.True(rig.Player.RegisterCompanion(second));
        Assert.False(rig.Player.RegisterCompanion(third));
        Assert.Equal(new Vector3(1f, 0f, -1f), second.FollowOffset);
        rig.Player.UnregisterCompanion(first);
        // Removing the first companion moves the second into the freed first slot.
        Assert.Equal(new Vector3(-1f, 0f, -1f), second.FollowOffset);

        var footIK = rig.Root.gameObject.AddComponent<PlayerIKController>();
        footIK.m_enableFootIK = true;
        var grounder = rig.Model.AddComponent<GrounderBipedIK>();
        var biped = rig.Model.AddComponent<BipedIK>();
        grounder.enabled = biped.enabled = false;
        // Configuring enables the grounder at once but leaves BipedIK off until eight frames have
        // run.
        footIK.ConfigureFootIK(rig.Player.CurrentClass);
        Assert.True(grounder.enabled);
        Assert.False(biped.enabled);
        Steps(8);
        Assert.True(biped.enabled);

        rig.Classes.ForEachClass(pc =>
        {
            pc.umaDynamicAvatar.Initialize();
            pc.umaDynamicAvatar.umaData.myRenderer = new GameObject("Body").AddComponent<SkinnedMeshRenderer>();
        });
        rig.Root.gameObject.AddComponent<PlayerFadeHelper>();
        // At a camera distance of 0.5 the body renderer is hidden; at 4 it shows again.
        rig.Camera.distance = 0.5f;
        Engine.Step(Dt);
        Assert.False(rig.Player.CurrentClass.umaDynamicAvatar.umaData.myRenderer.enabled);
        rig.Camera.distance = 4f;
        Engine.Step(Dt);
        Assert.True(rig.Player.CurrentClass.umaDynamicAvatar.umaData.myRenderer.enabled);

        rig.Model.AddComponent<GravityWeightAdapter>();
        // The adapter copies the animator's GravityWeight into the land motor within two frames.
        rig.Animator.SetFloat("GravityWeight", 0.25f);
        Steps(2);
        Assert.Equal(0.25f, rig.Model.GetComponent<PlayerLandMotor>().GravityWeight);
    }

    [Fact]
    public void QuickSwapTradesTheWeaponAtOnceOnFootAndThroughTheAnimatorInCombat()
    {
        var rig = Build();
        PlayerClass warrior = rig.Player.CurrentClass;
        // On foot the swap is immediate: the bow becomes the weapon, the sword the quick-swap
        // weapon, and a weapon still counts as equipped.
        Press("QuickSwapWeapons");
        Assert.Equal(EquipableType.Bow, warrior.weapon.type);
        Assert.Equal(EquipableType.Sword, warrior.quickSwapWeapon.type);
        Assert.True(rig.Animator.GetBool("IsWeaponEquipped"));

        Press("SheatheWeapon");
        rig.Event("OnCombatStanceEnter");
        Engine.Step(Dt);
        // In combat the swap only sets the trigger; the weapons change when OnReadyToSwapWeapons
        // is sent.
        Press("QuickSwapWeapons");
        Assert.True(rig.Animator.IsTriggerSet("SwapWeapons"));
        Assert.Equal(EquipableType.Bow, warrior.weapon.type);
        rig.Event("OnReadyToSwapWeapons");
        Engine.Step(Dt);
        Assert.Equal(EquipableType.Sword, warrior.weapon.type);
    }
}
