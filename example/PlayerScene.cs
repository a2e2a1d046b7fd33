// Issue 4's part of the Main scene, as the scene file holds it: the player object with its class manager and its three
// classes (Warrior with sword and shield, Ranger with bow, Mage with staff), built from prefabs, with the camera and
// gem-shop prefabs, regeneration and fall damage, standing on the ground. The HUD is HudScene's: build it right after
// this, before the first frame. Each class change, level up, hit and death is logged. A class's motion controller
// reports a fall (OnPlayerFallStart/OnPlayerFallEnd) when the player drops from a height, and the fall damage follows.
// The player has its hitbox (Player/Hitbox) and aim (auto-aim keeps its target until the mouse moves right:
// `axis Mouse X 1` is a flick, and `axis Mouse X 0` brings it back for the next); the main camera shakes on the
// player's critical hits ("SwordShake": 0.1 m for 0.3 s), which is logged; the sword and shield prefabs hit through
// their trigger colliders; the Ranger's arrows and the Mage's spells come from projectile sources under the player;
// each class has one skill (Warrior: Battle Cry, +5 attack power; Ranger: Hunter's Hide, +10 armor; Mage: Arcane Surge,
// +5 spell power, for 10-15 s), and the Warrior blocks half the hits at random (the shield then takes off 20%).
// Animation events and contacts are sent:
//   send Player OnEnableSwordCollision 1, send Player OnDisableSwordCollision 1    a swing's start and end
//   send Player/Warrior(Clone)/Hip/IronSword(Clone) OnTriggerEnter Orc/Hitbox     the blade meets the orc (once drawn,
//       with button SheatheWeapon and send Player OnTakeWeaponFromMountSlot, it is under RightHand instead of Hip)
//   button Skill_0, then send Player/Warrior(Clone) OnSkillAnimationStart, OnExecuteSkill, OnSkillAnimationEnd
//   button Class_Ranger or Class_Mage, then send Player OnInstantiateProjectile, send Player OnFireProjectile: the shot
//       flies at the target (CombatScene reports its contacts)
// Each class model holds its UMA avatar, built from the class's look saved at character creation (the AvatarGenerator
// object holds the male and female templates and the UMA generator each avatar gets); what each avatar wears is logged
// when the scene starts. The player's fade helper hides the body while the camera is within its fade distance (1 m):
// the mouse wheel is `send MainCamera(Clone) Zoom 0.5` (a distance, with a decimal point), and the body's hiding and
// showing is logged.
using System;
using System.IO;
using System.Linq;
using Beldavik.Customization;
using RAIN.Entities;
using RootMotion.FinalIK;
using UMA;
using UnityEngine;
using UnityEngine.Events;

public static class PlayerScene
{
    public static PlayerHumanoidController Build()
    {
        // The item data the game ships (src/Data/Items.xml, copied beside the program) and the items' models.
        Resources.Register(ItemDatabase.ResourcePath, new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "Items.xml"))));
        // The sword and the shield hit through their trigger colliders, which the swing's animation events switch on.
        Prefab("Items/IronSword", go => { go.AddComponent<BoxCollider>().isTrigger = true; go.AddComponent<SwordStatus>(); });
        Prefab("Items/WoodenShield", go => { go.AddComponent<BoxCollider>().isTrigger = true; go.AddComponent<ShieldStatus>(); });
        foreach (string item in new[] { "HuntingBow", "OakStaff" })
            Prefab("Items/" + item, go => { });

        var ground = new GameObject("Ground").AddComponent<BoxCollider>();
        ground.size = new Vector3(200f, 1f, 200f);
        ground.center = new Vector3(0f, -0.5f, 0f);

        GameObject camera = Prefab("Prefabs/MainCamera", go =>
        {
            go.tag = "MainCamera";
            go.AddComponent<Camera>();
            var rpgCamera = go.AddComponent<SimpleRpgCamera>();
            rpgCamera.aimTarget = Child(go, "AimTarget").transform;
            rpgCamera.aimTarget.localPosition = new Vector3(0f, 0f, 50f);
            rpgCamera.presets.Add(new SimpleRpgCamera.Preset());
            rpgCamera.fadeDistance = 1f;
            go.AddComponent<MouseWheel>();
            // After the rig, so that each frame it shakes the camera about where the rig put it.
            go.AddComponent<CameraShake>().profiles.Add(new CameraShake.Profile { name = "SwordShake", strength = 0.1f, time = 0.3f });
        });
        GameObject gemShop = Prefab("Prefabs/GemShop", go => go.AddComponent<GemShop>());

        var root = new GameObject("Player");
        root.SetActive(false);
        root.tag = "Player";
        root.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
        PlayerCharacter character = root.AddComponent<PlayerCharacter>();
        root.AddComponent<PlayerCombatController>();
        root.AddComponent<Inventory>();
        root.AddComponent<SkillManager>();
        root.AddComponent<FetchQuestTrackingSystem>();
        root.AddComponent<Beldavik.Saving.PlayerDataCollector>();
        root.AddComponent<PlayerBreathController>();
        PlayerClassManager classes = root.AddComponent<PlayerClassManager>();

        PlayerClass warrior = Class(PlayerClassType.Warrior, 1, 2, new CharacterStats { MaxHealth = 150, MaxEnergy = 40, HealthRegenRate = 2, EnergyRegenRate = 1, Armor = 10, AttackPower = 3, AttackSpeed = 100 },
            LearntSkill("Battle Cry", 1, new SkillRank { energyCost = 30, cooldown = 10f, buffDuration = 10f, attackPower = 5 }));
        PlayerClass ranger = Class(PlayerClassType.Ranger, 3, -1, new CharacterStats { MaxHealth = 110, MaxEnergy = 60, HealthRegenRate = 1, EnergyRegenRate = 2, Armor = 5, AttackPower = 2, AttackSpeed = 100 },
            LearntSkill("Hunter's Hide", 2, new SkillRank { energyCost = 20, cooldown = 30f, buffDuration = 15f, armor = 10 }));
        PlayerClass mage = Class(PlayerClassType.Mage, 5, -1, new CharacterStats { MaxHealth = 90, MaxEnergy = 100, HealthRegenRate = 1, EnergyRegenRate = 3, SpellPower = 4, AttackSpeed = 100 },
            LearntSkill("Arcane Surge", 3, new SkillRank { energyCost = 30, cooldown = 30f, buffDuration = 15f, spellPower = 5 }));
        Inspector.Set(warrior, "m_chanceForRandomBlock", 50);
        Inspector.Set(ranger, "quiverProjectile", Projectile(root, "Arrow"));
        Inspector.Set(mage, "weaponProjectile", Projectile(root, "Spell"));
        Inspector.Set(classes, "m_warrior", warrior);
        Inspector.Set(classes, "m_ranger", ranger);
        Inspector.Set(classes, "m_mage", mage);

        var look = Child(root, "TargetLookAt");
        look.transform.localPosition = new Vector3(0f, 1.6f, 0f);
        var hitbox = Child(root, "Hitbox");
        var body = hitbox.AddComponent<BoxCollider>();
        body.size = new Vector3(0.8f, 2f, 0.8f);
        body.center = new Vector3(0f, 1f, 0f);
        hitbox.AddComponent<CharacterHitbox>();
        var aim = root.AddComponent<PlayerAimController>();
        Inspector.Set(aim, "m_aimStrengthByDistance", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(20f, 0.5f)));
        var player = root.AddComponent<PlayerHumanoidController>();
        Inspector.Set(player, "m_hitbox", body);
        Inspector.Set(player, "m_mainCameraPrefab", camera);
        Inspector.Set(player, "m_gemShopPrefab", gemShop);
        Inspector.Set(player, "m_targetLookAt", look.transform);
        Inspector.Set(player, "m_entityRig", Child(root, "Entity").AddComponent<EntityRig>());

        root.AddComponent<PlayerHealthAndEnergyRegen>();
        // Safe up to 3 m; each further metre costs a tenth of maximum health.
        var fall = root.AddComponent<PlayerFallDamageController>();
        Inspector.Set(fall, "m_damagePerHeight", new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(3f, 0f, 0f, 0.1f), new Keyframe(13f, 1f, 0.1f, 0f)));

        classes.ClassChanged += pc => Debug.Log("Class: " + pc.Type + ", health " + pc.Health + "/" + pc.Stats.MaxHealth + ", energy " + pc.Energy + "/" + pc.Stats.MaxEnergy);
        character.LeveledUp += c => Debug.Log("Level up: " + character.Level);
        character.DamageTaken += (attacker, amount) => Debug.Log("Player health " + character.Health + " (" + amount + ")");
        player.Dead += () => Debug.Log("Player died");

        // The avatar context holds the player's templates, as the creation screen's inspector does; each class's
        // avatar is built from its saved look, and the fade helper hides the bodies when the camera comes too close.
        var avatars = new GameObject("AvatarGenerator").AddComponent<AvatarGeneratorContext>();
        Inspector.Set(avatars, "m_umaGenerator", avatars.gameObject.AddComponent<UMAGeneratorBase>());
        Inspector.Set(avatars, "m_maleAvatarTemplate", CustomizationScene.Template("Male"));
        Inspector.Set(avatars, "m_femaleAvatarTemplate", CustomizationScene.Template("Female"));
        root.AddComponent<PlayerFadeHelper>();

        root.SetActive(true);
        classes.ForEachClass(pc =>
        {
            UMAData.UMARecipe recipe = pc.umaDynamicAvatar.umaData.umaRecipe;
            string[] hair = recipe.slotDataList.Select(slot => slot.asset.name).Where(name => name.Contains("Hair") || name.Contains("Beard")).ToArray();
            Debug.Log("Avatar of the " + pc.Type + ": generator " + (pc.umaDynamicAvatar.umaGenerator != null ? pc.umaDynamicAvatar.umaGenerator.name : "none")
                + ", race " + recipe.raceData.name + ", hair and beard " + (hair.Length > 0 ? string.Join(" ", hair) : "none")
                + ", height " + recipe.GetDna<UMADnaHumanoid>().height);
        });
        return player;
    }

    /// <summary>A class with its model prefab (motion controller, aim IK and weapon sockets), stats, the items it wears
    /// and its skill.</summary>
    static PlayerClass Class(PlayerClassType type, int weaponID, int shieldID, CharacterStats stats, Skill skill)
    {
        GameObject model = Prefab("Prefabs/" + type, go =>
        {
            go.AddComponent<Animator>();
            var landMotor = go.AddComponent<PlayerLandMotor>();
            Inspector.Set(landMotor, "m_colliderRadius", 0.4f);
            Inspector.Set(landMotor, "m_colliderHeight", 2f);
            Inspector.Set(landMotor, "m_jumpHeight", 1.5f);
            Inspector.Set(landMotor, "m_gravity", 20f);
            Inspector.Set(landMotor, "m_terminalVelocity", 30f);
            go.AddComponent<PlayerSwimmingMotor>();
            go.AddComponent<PlayerSwimIKController>();
            go.AddComponent<UMADynamicAvatar>();
            var settings = go.AddComponent<AvatarPrefabSettings>();
            string[] sockets = { "Hip", "Back", "RightHand", "LeftHand" };
            settings.weaponSockets = new Transform[sockets.Length];
            for (int i = 0; i < sockets.Length; i++) settings.weaponSockets[i] = Child(go, sockets[i]).transform;
            settings.mouthSocket = Child(go, "Mouth").transform;
            var motion = go.AddComponent<PlayerClassMotionController>();
            Inspector.Set(motion, "m_playerClassType", type);
            Inspector.Set(motion, "m_groundMask", (LayerMask)1);
            Inspector.Set(motion, "m_groundCheckDistance", 20f);
            Inspector.Set(motion, "m_turnSpeedInExploration", 10f);
            Inspector.Set(motion, "m_autoAimRange", 20f);
            Inspector.Set(motion, "m_minMouseDeltaToUpdateAutoAimTarget", 0.5f);
            go.AddComponent<LandScene.LandClips>();
            go.AddComponent<AimIK>();
        });

        var playerClass = new PlayerClass();
        Inspector.Set(playerClass, "m_modelPrefab", model);
        Inspector.Set(playerClass, "m_icon", new Sprite { name = type + "Icon" });
        Inspector.Set(playerClass, "m_baseStats", stats);
        Inspector.Set(playerClass, "m_maxHealthPerLevel", 10);
        Inspector.Set(playerClass, "m_maxEnergyPerLevel", 5);
        Inspector.Set(playerClass, "m_weaponItemID", weaponID);
        Inspector.Set(playerClass, "m_shieldItemID", shieldID);
        Inspector.Set(playerClass, "skills", new[] { skill });
        return playerClass;
    }

    /// <summary>A learnt skill of one rank, with its icon.</summary>
    static Skill LearntSkill(string name, int animationID, SkillRank rank)
    {
        var skill = new Skill();
        Inspector.Set(skill, "m_name", name);
        Inspector.Set(skill, "m_icon", new Sprite { name = name + " icon" });
        Inspector.Set(skill, "m_animationID", animationID);
        Inspector.Set(skill, "m_ranks", new[] { rank });
        Inspector.Set(skill, "m_rank", 1);
        return skill;
    }

    /// <summary>
    /// A projectile source under the player, whose pool spawns copies of a projectile prefab that flies forward at
    /// 30 m/s once fired, hits characters and returns to the pool after 2 s.
    /// </summary>
    static CombatProjectile Projectile(GameObject player, string name)
    {
        var template = new GameObject(name);
        template.SetActive(false);
        template.AddComponent<SphereCollider>().radius = 0.1f;
        var projectile = template.AddComponent<PooledProjectile>();
        var mover = template.AddComponent<ProjectileController>();
        var status = template.AddComponent<ProjectileStatus>();
        Inspector.Set(projectile, "m_lifespan", 2f);
        Inspector.Set(mover, "m_direction", Vector3.forward);
        Inspector.Set(mover, "m_speed", 30f);
        var onFired = new UnityEvent();
        onFired.AddListener(mover.OnFired);
        var onFreed = new UnityEvent();
        onFreed.AddListener(mover.OnExpired);
        onFreed.AddListener(status.OnExpired);
        Inspector.Set(projectile, "m_onFired", onFired);
        Inspector.Set(projectile, "m_onPooledInstanceFreed", onFreed);

        var source = Child(player, name + "Source").AddComponent<CombatProjectile>();
        Inspector.Set(source, "m_projectileTemplate", template);
        return source;
    }

    /// <summary>A prefab asset registered under its Resources path.</summary>
    static GameObject Prefab(string path, Action<GameObject> build)
    {
        var go = new GameObject(Path.GetFileName(path));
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

    /// <summary>
    /// The mouse wheel over the camera: `send MainCamera(Clone) Zoom 0.5` puts the camera at that distance. Logs when
    /// the current class's body is hidden or shown again.
    /// </summary>
    class MouseWheel : MonoBehaviour
    {
        bool m_shown = true;

        void Zoom(float distance)
        {
            GetComponent<SimpleRpgCamera>().distance = distance;
        }

        void LateUpdate()
        {
            PlayerClass current = PlayerController.GetInstance().CurrentClass;
            Renderer body = current.umaDynamicAvatar.umaData.myRenderer;
            if (body != null && body.enabled != m_shown)
                Debug.Log("Camera at " + GetComponent<SimpleRpgCamera>().distance + " m: the " + current.Type + "'s body is " + ((m_shown = body.enabled) ? "shown" : "hidden"));
        }
    }
}
