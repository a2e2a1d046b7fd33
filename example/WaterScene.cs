// Issue 14's part of the Main scene, as the scene file holds it: a lake west of the player (surface y 3) with a ledge to
// climb onto, the water effects on the player, the breath meter and the riding buttons on the HUD, and the classes'
// horse. Build it after PlayerScene and HudScene, before the first frame. Contacts and clips are the host's part:
//   send Lake OnTriggerEnter Player               the player wades in (it swims below y 1.5, so at once)
//   send Player/Warrior(Clone) OnStartSwimming    the swim clip starts; hold Dive / SwimUp to dive and rise
//   send LakeLedge OnTriggerEnter Player          the ledge is in reach: the climb prompt shows
//   button SummonHorse                            the horse appears beside the player
//   send Horse(Clone) OnTriggerEnter Player, button Interact, send Player/Warrior(Clone) OnHorseMountingStart; the rider
//   is then at R = Horse(Clone)/LeftMountSpot/Player/Warrior(Clone): send R OnHorseMounted, axis Vertical 1 to ride,
//   send Horse(Clone) OnFootOnGround (a hoof), button DismountHorse, send R OnHorseDismountingStart, OnHorseDismounted
// The class models' animator controller is played by SwimClips: the swim speed curve, and the dive and swim-up states
// (their curves and the dive's root motion) while Swim_Dive / Swim_SwimUp ask for them.
using Beldavik.Saving;
using Beldavik.UI;
using Beldavik.UI.Mobile;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public static class WaterScene
{
    public static void Build()
    {
        PlayerController player = PlayerController.GetInstance();
        BuildLake();
        BuildPlayerWaterParts(player);
        BuildHud();
        BuildHorse(player);
        player.gameObject.AddComponent<SwimClips>();

        var breath = player.GetComponent<PlayerBreathController>();
        player.SwimStarted += () => Debug.Log("Player swims");
        player.SwimEnded += () => Debug.Log("Player back on foot");
        player.UnderwaterSwimStarted += () => Debug.Log("Player under water, air " + breath.GetAirSupply().ToString("0.0") + " s");
        player.UnderwaterSwimEnded += () => Debug.Log("Player surfaced, air " + breath.GetAirSupply().ToString("0.0") + " s");
        player.HorseMounted += () => Debug.Log("Player rides the horse");
        player.HorseDismounted += () => Debug.Log("Player left the horse");
        Debug.Log("Lake ready: surface y 3, ledge on its east shore; horse prefab " + player.CurrentClass.mount.mountPrefabPath);
    }

    static void BuildLake()
    {
        if (UniqueIDRegistry.Find() == null)
            new GameObject("UniqueIDRegistry").AddComponent<UniqueIDRegistry>();

        var lake = Box("Lake", new Vector3(20f, 6f, 20f), new Vector3(-15f, -3f, 0f), true);
        lake.transform.position = new Vector3(0f, 3f, 0f);
        lake.SetActive(false);
        lake.AddComponent<WaterVolume>();
        Inspector.Set(lake.AddComponent<UniqueID>(), "m_id", "MainLake");
        lake.SetActive(true);

        // The east shore: a ledge 0.2 m above the water, its anchor on the edge facing onto it.
        Box("LakeShore", new Vector3(2f, 3.2f, 20f), new Vector3(-4f, 1.6f, 0f), false);
        var anchor = Box("LakeLedge", new Vector3(1f, 1f, 2f), Vector3.zero, true);
        anchor.transform.position = new Vector3(-5f, 3.2f, 0f);
        anchor.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        anchor.AddComponent<PlatformMountAnchor>();
    }

    /// <summary>What the player and its class models hold for the water: depths, hands and the water effects.</summary>
    static void BuildPlayerWaterParts(PlayerController player)
    {
        player.ClassManager.ForEachClass(pc =>
        {
            Inspector.Set(pc.controller, "m_startSwimDepth", 1.5f);
            Inspector.Set(pc.controller, "m_stopSwimDepth", 1.3f);
            Inspector.Set(pc.controller, "m_startSubmergeDepth", 2f);
            Inspector.Set(pc.controller, "m_swimUpSpeed", 1f);
            Inspector.Set(pc.controller, "m_leftHand", pc.model.transform.Find("LeftHand"));
            Inspector.Set(pc.controller, "m_rightHand", pc.model.transform.Find("RightHand"));
        });

        var effects = player.gameObject.AddComponent<PlayerParticleController>();
        foreach (string effect in new[] { "waterSplash", "waterRipple", "swimRipple", "waterBubbles" })
        {
            var particles = Asset("Effects/" + effect + "Particles");
            particles.AddComponent<ParticleSystem>();
            Inspector.Set(particles.AddComponent<PooledParticleEffect>(), "m_duration", effect == "waterSplash" ? 1f : 0f);
            var source = Asset("Effects/" + effect);
            Inspector.Set(source.AddComponent<CombatVisualEffect>(), "m_particleEffectTemplate", particles);
            Inspector.Set(effects, "m_" + effect + "Prefab", source);
        }
        Inspector.Set(effects, "m_rippleOffset", 0.05f);
    }

    /// <summary>The breath meter and the touch riding buttons, on the HUD.</summary>
    static void BuildHud()
    {
        Transform hud = UIInterface.Instance.transform;
        var meter = Ui("BreathMeter", hud).AddComponent<UIBreathMeter>();
        Inspector.Set(meter, "m_breathBar", Ui("Fill", meter.transform).AddComponent<Image>());
        Inspector.Set(UIInterface.Instance, "m_breathMeter", meter);
        meter.Hide();

        var dismount = Ui("Dismount", hud);
        dismount.AddComponent<Button>().onClick.AddListener(dismount.AddComponent<DismountButton>().Dismount);
        var gallop = Ui("Gallop", hud);
        gallop.AddComponent<Button>().onClick.AddListener(gallop.AddComponent<GallopingButton>().ToggleGalloping);
    }

    /// <summary>The horse prefab every class summons, and the Master Audio groups of its hooves.</summary>
    static void BuildHorse(PlayerController player)
    {
        GameObject prefab = Asset("Prefabs/Horse");
        prefab.name = "Horse";
        prefab.AddComponent<Animator>();
        prefab.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
        var trigger = prefab.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(4f, 2f, 3f);
        trigger.center = new Vector3(0f, 1f, 0f);
        var horse = prefab.AddComponent<HorseController>();
        Inspector.Set(horse, "m_riderLink", Child(prefab, "RiderLink", new Vector3(0f, 1.5f, 0f)));
        Inspector.Set(horse, "m_leftMountSpot", Child(prefab, "LeftMountSpot", new Vector3(-0.9f, 0f, 0f)));
        Inspector.Set(horse, "m_rightMountSpot", Child(prefab, "RightMountSpot", new Vector3(0.9f, 0f, 0f)));
        Inspector.Set(horse, "m_targetLookAt", Child(prefab, "TargetLookAt", new Vector3(0f, 2.4f, 0f)));
        Inspector.Set(horse, "m_mountTriggers", new Collider[] { trigger });
        var hooves = prefab.AddComponent<HorseFootstepsController>();
        Inspector.Set(hooves, "m_allowFootsteps", true);
        Inspector.Set(hooves, "m_groundFootstepsGroup", "HoovesGround");
        Inspector.Set(hooves, "m_waterFootstepsGroup", "HoovesWater");
        prefab.SetActive(true);

        var mount = ScriptableObject.CreateInstance<PlayerMount>();
        mount.name = "Horse";
        mount.mountPrefabPath = "Prefabs/Horse";
        player.ClassManager.ForEachClass(pc => pc.mount = mount);

        foreach (string group in new[] { "HoovesGround", "HoovesWater" })
        {
            var variation = new GameObject(group + " 1");
            variation.transform.SetParent(new GameObject(group).transform, false);
            variation.AddComponent<SoundGroupVariation>();
        }
    }

    /// <summary>The host's part: the swim states of the current class model's animator controller.</summary>
    class SwimClips : MonoBehaviour
    {
        void Update()
        {
            Animator animator = PlayerController.GetInstance().CurrentClass.model.GetComponent<Animator>();
            bool diving = animator.GetBool("Swim_Dive");
            animator.SetFloat("Swim_SpeedScale", 1f);
            animator.SetBool("Swim_IsDiving", diving);
            animator.SetBool("Swim_IsSwimmingUp", animator.GetBool("Swim_SwimUp"));
            animator.deltaPosition = diving ? Vector3.down * 1.5f * Time.deltaTime : Vector3.zero;
        }
    }

    /// <summary>An inactive object registered under Resources: a prefab asset, outside the scene.</summary>
    static GameObject Asset(string path)
    {
        var go = new GameObject(System.IO.Path.GetFileName(path));
        go.SetActive(false);
        Resources.Register(path, go);
        return go;
    }

    static GameObject Box(string name, Vector3 size, Vector3 center, bool trigger)
    {
        var box = new GameObject(name).AddComponent<BoxCollider>();
        box.size = size;
        box.center = center;
        box.isTrigger = trigger;
        return box.gameObject;
    }

    static Transform Child(GameObject parent, string name, Vector3 position)
    {
        var child = new GameObject(name).transform;
        child.SetParent(parent.transform, false);
        child.localPosition = position;
        return child;
    }

    static GameObject Ui(string name, Transform parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }
}
