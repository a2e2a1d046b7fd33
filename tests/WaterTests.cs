/*
 * Drives the player controller through swimming, diving, climbing out of water, saving and loading
 * a swim, and riding a summoned horse, using the rig and step helpers imported from
 * ControllerTests. Lake builds a trigger water volume with a unique id and a player rig with swim
 * depths, hand and mouth sockets, pooled particle effects and a breath meter. Swim then puts that
 * player into the swimming state. The test stands in for animation itself: it sets animator
 * booleans and deltaPosition and fires clip events through rig.Event, and it sends trigger
 * contacts by name through Touch.
 */
using System.Linq;
using Beldavik.Customization;
using Beldavik.Saving;
using Beldavik.UI;
using Beldavik.UI.Mobile;
using DarkTonic.MasterAudio;
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ControllerTests;

/// <summary>Issue 14: water and horses. The host plays animator and contacts.</summary>
public class WaterTests
{
    /// <summary>
    /// Holds the lake built by the latest Lake call. Tests touch it to enter or leave the water.
    /// </summary>
    WaterVolume m_lake;

    public WaterTests()
    {
        // The session's player storage is cleared, so a rig starts without saved data. Only the
        // swim-save test fills it, to load a saved swim.
        Engine.Reset();
        SaveSystem.Session.playerStorage = null;
    }

    /// <summary>
    /// A held or released button takes effect after one step.
    /// </summary>
    static void Hold(string button, bool down) { InputManager.SetButton(button, down); Steps(1); }
    static void Set(Object target, string field, object value) => Inspector.Set(target, field, value);
    /// <summary>
    /// Sends the trigger message with other's Collider as its argument, as the physics engine
    /// would.
    /// </summary>
    static void Touch(Component volume, Component other, string message = "OnTriggerEnter") => volume.SendMessage(message, other.GetComponent<Collider>());
    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);
    /// <summary>
    /// A 5 cm tolerance is allowed because the positions come from motion integrated step by step.
    /// </summary>
    static void Near(Vector3 expected, Transform actual) => Assert.True(Vector3.Distance(expected, actual.position) < 0.05f);
    static void Is(Rig rig, PlayerState state) => Assert.Equal(state, rig.Player.CurrentClass.controller.State);
    static bool UnderWater(Rig rig) => rig.Player.CurrentClass.controller.IsUnderWater;

    static Transform Child(GameObject parent, string name, Vector3 position)
    {
        var child = new GameObject(name).transform;
        child.SetParent(parent.transform, false);
        child.localPosition = position;
        return child;
    }

    /// <summary>
    /// Returns the T on a new box collider. That is the collider itself when T is BoxCollider, and
    /// otherwise a newly added T.
    /// </summary>
    static T Box<T>(string name, Vector3 size, Vector3 center, bool trigger = false) where T : Component
    {
        var box = new GameObject(name).AddComponent<BoxCollider>();
        box.size = size;
        box.center = center;
        box.isTrigger = trigger;
        return box.GetComponent<T>() ?? box.gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Returns the transform of a pooled effect whose name contains "_" plus the effect name and
    /// whose ParticleSystem is playing, or null if there is none.
    /// </summary>
    static Transform Playing(string effect)
    {
        return Object.FindObjectsOfType<PooledParticleEffect>().FirstOrDefault(e => e.name.Contains("_" + effect) && e.GetComponent<ParticleSystem>().isPlaying)?.transform;
    }

    /// <summary>A lake (surface y 3; swim below 1.5, walk above 1.7, under water below 1) by the player; breath meter, effects.</summary>
    Rig Lake()
    {
        // A box 6 high whose centre is 3 below its origin, placed at y 3, spans y -3 to 3. Its top
        // is therefore the surface at y 3.
        m_lake = Box<WaterVolume>("Lake", V(40f, 6f, 40f), V(0, -3f, 0), true);
        m_lake.transform.position = V(0, 3f, 0);
        // The registry exists before the lake's UniqueID is activated, and the id is written while
        // the lake is inactive. A swim save then records this volume as "lake".
        new GameObject("Registry").AddComponent<UniqueIDRegistry>();
        m_lake.gameObject.SetActive(false);
        Set(m_lake.gameObject.AddComponent<UniqueID>(), "m_id", "lake");
        m_lake.gameObject.SetActive(true);

        var rig = Build(initialise: false);
        var motion = rig.Model.GetComponent<PlayerMotionController>();
        // With the surface at y 3, these depths give the heights in the summary: swimming at 3 -
        // 1.5 = 1.5, walking above 3 - 1.3 = 1.7 and under water below 3 - 2 = 1.
        Set(motion, "m_startSwimDepth", 1.5f);
        Set(motion, "m_stopSwimDepth", 1.3f);
        Set(motion, "m_startSubmergeDepth", 2f);
        Set(motion, "m_swimUpSpeed", 1f);
        // The hands sit 1.8 up and 0.3 forward of the model, which the climb test lines up with
        // the ledge anchor.
        Set(motion, "m_leftHand", Child(rig.Model, "L", V(-0.2f, 1.8f, 0.3f)));
        Set(motion, "m_rightHand", Child(rig.Model, "R", V(0.2f, 1.8f, 0.3f)));
        var avatar = rig.Model.AddComponent<AvatarPrefabSettings>();
        // The mouth socket is where the diving test expects bubbles while the player is under
        // water.
        avatar.mouthSocket = Child(rig.Model, "Mouth", V(0, 1.7f, 0.1f));
        rig.Player.CurrentClass.avatarProperties = avatar;
        rig.Animator.SetFloat("Swim_SpeedScale", 1f);

        var effects = rig.Root.gameObject.AddComponent<PlayerParticleController>();
        // Each effect gets an inactive zero-duration particle template wrapped in a
        // CombatVisualEffect source, assigned to the controller field m_<effect>Prefab.
        foreach (string effect in new[] { "waterSplash", "waterRipple", "swimRipple", "waterBubbles" })
        {
            var particles = new GameObject(effect + "P");
            particles.SetActive(false);
            particles.AddComponent<ParticleSystem>();
            Set(particles.AddComponent<PooledParticleEffect>(), "m_duration", 0f);
            var source = new GameObject(effect);
            source.SetActive(false);
            Set(source.AddComponent<CombatVisualEffect>(), "m_particleEffectTemplate", particles);
            Set(effects, "m_" + effect + "Prefab", source);
        }
        // Ripples appear this far above the surface, so the swim ripple is expected at y 3.05.
        Set(effects, "m_rippleOffset", 0.05f);
        Steps(8);

        var meter = new GameObject("BreathMeter").AddComponent<UIBreathMeter>();
        Set(meter, "m_breathBar", meter.gameObject.AddComponent<Image>());
        // UIInterface.Instance.BreathMeter returns this meter in the diving test.
        Set(UIInterface.Instance, "m_breathMeter", meter);
        return rig;
    }

    Rig Swim()
    {
        var rig = Lake();
        // The player touches the lake, and the OnStartSwimming clip event then follows. After 45
        // steps the player floats at the swim height of y 1.5.
        Touch(m_lake, rig.Root);
        Steps(1);
        rig.Event("OnStartSwimming");
        Steps(45);
        return rig;
    }

    /// <summary>Dive held while the dive clip plays: down to y 0.7.</summary>
    static void Dive(Rig rig)
    {
        Hold("Dive", true);
        Assert.True(rig.Animator.GetBool("Swim_Dive"));
        // Swim_IsDiving and a downward deltaPosition of 0.05 per step take the place of the dive
        // clip. Sixteen steps take y from 1.5 to about 1.5 - 16 × 0.05 = 0.7.
        rig.Animator.SetBool("Swim_IsDiving", true);
        rig.Animator.deltaPosition = V(0, -0.05f, 0);
        Steps(16);
        rig.Animator.SetBool("Swim_IsDiving", false);
        rig.Animator.deltaPosition = Vector3.zero;
        Hold("Dive", false);
        // Ten steps with Dive released let the controller settle at that depth.
        Steps(10);
    }

    [Fact]
    public void DeepWaterSwimsSheathingAndADiveSplashes()
    {
        var rig = Lake();
        int started = 0;
        rig.Player.SwimStarted += () => started++;
        Press("SheatheWeapon");
        rig.Event("OnCombatStanceEnter");
        // The player is placed at y 6 in combat stance, above the water, so entering can be seen
        // to leave combat stance.
        rig.Root.position = V(0, 6f, 0);
        Steps(2);
        Assert.True(rig.Player.IsInCombatStance);

        Touch(m_lake, rig.Root);
        // The splash plays where the player meets the surface, at y 3.
        Near(V(0, 3f, 0), Playing("waterSplash"));
        Steps(25);
        Assert.True(rig.Animator.IsTriggerSet("EnterSwimming") && !rig.Player.IsInCombatStance);
        rig.Event("OnStartSwimming");
        Steps(60);
        Is(rig, PlayerState.Swimming);
        Near(V(0, 1.5f, 0), rig.Root);
        // SwimStarted fires exactly once, and rig.Entity.Entity is inactive while the player
        // swims.
        Assert.True(started == 1 && !rig.Entity.Entity.IsActive);
    }

    [Fact]
    public void DivingRunsTheBreathDownWithBubblesSwimmingUpRefills()
    {
        var rig = Swim();
        var meter = UIInterface.Instance.BreathMeter;
        Near(V(0, 3.05f, 0), Playing("swimRipple"));
        Dive(rig);
        Near(V(0, 0.7f, 0), rig.Root);
        // At y 0.7, below the under-water line at y 1, the swim ripple stops and bubbles play at
        // the mouth socket.
        Assert.True(UnderWater(rig) && Playing("swimRipple") == null);
        Near(rig.Player.CurrentClass.avatarProperties.mouthSocket.position, Playing("waterBubbles"));
        Steps(30);
        Assert.True(meter.gameObject.activeSelf);
        // Thirty steps under water must bring the bar to between 0.9 and 0.98 of full, and the
        // meter shows while air is being used.
        Assert.InRange(meter.GetComponent<Image>().fillAmount, 0.9f, 0.98f);

        Hold("SwimUp", true);
        Assert.True(rig.Animator.GetBool("Swim_SwimUp"));
        rig.Animator.SetBool("Swim_IsSwimmingUp", true);
        Steps(60);
        Near(V(0, 1.5f, 0), rig.Root);
        Assert.True(!UnderWater(rig) && Playing("waterBubbles") == null && Playing("swimRipple") != null);
        // Once the player is back at y 1.5, the air supply reads 30 again and the meter is hidden.
        Assert.Equal(30f, rig.Root.GetComponent<PlayerBreathController>().GetAirSupply());
        Assert.False(meter.gameObject.activeSelf);

        // Still swimming up, the shallows lift the swimmer out of deep water before the clip's OnStopSwimming.
        var log = Log();
        // y 1.8 is above the walk line at 1.7, so the player leaves deep water while
        // Swim_IsSwimmingUp is still set.
        rig.Root.position = V(0, 1.8f, 0);
        Steps(2);
        Assert.True(rig.Animator.IsTriggerSet("EnterExploration"));
        Assert.DoesNotContain(log, line => line.Contains("Exception"));
    }

    [Fact]
    public void ClimbLiftsTheSwimmerOutOntoTheLedge()
    {
        var rig = Swim();
        // The solid ledge spans y 0 to 3.2 and z 2 to 6, so its edge is at z 2 and its top is 0.2
        // above the surface.
        Box<BoxCollider>("Ledge", V(10f, 3.2f, 4f), V(0, 1.6f, 4f));
        var anchor = Box<PlatformMountAnchor>("Edge", Vector3.one, Vector3.zero, true);
        anchor.transform.position = V(0, 3.2f, 2f);
        GameObject prompt = rig.Player.UI.transform.Find("m_climbPrompt").gameObject;
        Touch(anchor, rig.Root);
        Steps(1);
        Assert.True(prompt.activeSelf);
        Press("Climb");
        Assert.True(rig.Animator.GetBool("Swim_GrabEdge"));

        // The climb clip: hands on the edge, body lifted above the stop depth.
        rig.Event("OnBeginClimbPlatformFromWater");
        rig.Event("OnAlignPlayerWithPlatformAnchor");
        Steps(1);
        // With the body at (0, 1.4, 1.7), the hands at 1.8 up and 0.3 forward reach (0, 3.2, 2),
        // which is the anchor on the edge.
        Near(V(0, 1.4f, 1.7f), rig.Root);
        // The lift raises the body above the 1.7 walk line, which sets EnterExploration before the
        // end-of-climb events.
        rig.Animator.deltaPosition = V(0, 0.1f, 0.02f);
        Steps(25);
        rig.Animator.deltaPosition = Vector3.zero;
        Assert.True(rig.Animator.IsTriggerSet("EnterExploration"));
        rig.Event("OnEndClimbPlatformFromWater");
        rig.Event("OnStopSwimming");
        Steps(20);
        Is(rig, PlayerState.Exploration);
        // The player ends up standing on the ledge top at y 3.2, just past the edge at z 2.
        Near(V(0, 3.2f, 2.2f), rig.Root);
    }

    [Fact]
    public void ASwimSaveLoadsBackSwimming()
    {
        var rig = Swim();
        Dive(rig);
        // Ninety more steps under water use some of the air before the save records the volume id,
        // depth and air.
        Steps(90);
        var storage = new PlayerStorage();
        rig.Root.GetComponent<PlayerDataCollector>().Save(storage, SavePass.SaveGame);
        PlayerSwimmingSaveData saved = storage.swimmingSaveData;
        Assert.Equal("lake", saved.waterVolumeID);
        Assert.InRange(saved.desiredDepth, 0.65f, 0.75f);
        Assert.InRange(saved.airSupply, 25f, 28.5f);

        // A fresh engine with the saved storage in the session: the rebuilt rig resumes the swim
        // without touching the lake.
        Engine.Reset();
        SaveSystem.Session.playerStorage = storage;
        rig = Lake();
        // The restored air is at least the saved amount and below 29.
        Assert.InRange(rig.Root.GetComponent<PlayerBreathController>().GetAirSupply(), saved.airSupply, 29f);
        Assert.True(rig.Animator.IsTriggerSet("EnterSwimming"));
        rig.Event("OnStartSwimming");
        Steps(30);
        // The OnStartSwimming event and 30 steps bring the player back to the saved depth of about
        // y 0.7.
        Near(V(0, 0.7f, 0), rig.Root);
        Assert.True(UnderWater(rig));
    }

    [Fact]
    public void TheSummonedHorseIsRiddenAndLeftButNotWhileSwimming()
    {
        var rig = Lake();
        // The horse prefab is built while inactive and given a mount trigger, four spots and its
        // footstep group names. It is then registered at the Resources path that the class's mount
        // points to.
        var prefab = new GameObject("Bay");
        prefab.SetActive(false);
        prefab.AddComponent<Animator>();
        var horse = prefab.AddComponent<HorseController>();
        var trigger = prefab.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        Set(horse, "m_mountTriggers", new Collider[] { trigger });
        foreach (string spot in new[] { "riderLink", "leftMountSpot", "rightMountSpot", "targetLookAt" })
            Set(horse, "m_" + spot, Child(prefab, spot, V(spot == "leftMountSpot" ? -0.8f : 0.8f, 0, 0)));
        var hooves = prefab.AddComponent<HorseFootstepsController>();
        Set(hooves, "m_allowFootsteps", true);
        Set(hooves, "m_groundFootstepsGroup", "Ground");
        Set(hooves, "m_waterFootstepsGroup", "Water");
        Resources.Register("Horses/Bay", prefab);
        prefab.SetActive(true);
        rig.Player.CurrentClass.mount = ScriptableObject.CreateInstance<PlayerMount>();
        rig.Player.CurrentClass.mount.mountPrefabPath = "Horses/Bay";
        // These variations are named after the footstep groups, so IsPlaying shows which group a
        // footstep used.
        SoundGroupVariation ground = new GameObject("Ground").AddComponent<SoundGroupVariation>(), water = new GameObject("Water").AddComponent<SoundGroupVariation>();
        // The active state of the dismount and gallop buttons shows when riding controls are
        // offered.
        GameObject dismount = new GameObject("D").AddComponent<DismountButton>().gameObject, gallop = new GameObject("G").AddComponent<GallopingButton>().gameObject;

        Press("SummonHorse");
        Steps(1);
        // The test continues with HorseManager.LoadedHorse, the horse summoned from the prefab,
        // and not the prefab itself.
        horse = HorseManager.LoadedHorse;
        Touch(horse, rig.Root);
        Press("Interact");
        Assert.True(rig.Animator.IsTriggerSet("EnterHorseRiding"));
        rig.Event("OnHorseMountingStart");
        rig.Event("OnHorseMounted");
        Steps(12);
        // Once mounted, the rider's root is parented to the horse's MountSpot.
        Assert.Same(horse.MountSpot, rig.Root.parent);
        Assert.True(dismount.activeSelf && gallop.activeSelf);

        // Mirrored: the stick's trot, the host's idle blend.
        InputManager.SetAxis("Vertical", 1f);
        horse.Animator.SetInteger("Horse_IdleBlend", 2);
        Steps(2);
        // Trotting follows the stick, and the idle blend follows the horse's animator.
        Assert.True(rig.Animator.GetBool("Horse_IsTrotting") && rig.Animator.GetInteger("Horse_IdleBlend") == 2);
        InputManager.SetAxis("Vertical", 0);
        horse.SendMessage("OnFootOnGround");
        Assert.True(ground.IsPlaying);

        Touch(m_lake, horse);
        Steps(2);
        // While swimming, the horse hides both buttons, and a dismount press sets no
        // EnterExploration.
        Assert.True(horse.IsSwimming && !dismount.activeSelf && !gallop.activeSelf);
        Press("DismountHorse");
        Assert.False(rig.Animator.IsTriggerSet("EnterExploration"));
        horse.SendMessage("OnFootOnGround");
        Assert.True(water.IsPlaying);

        // Leaving the water lets the next dismount press work.
        Touch(m_lake, horse, "OnTriggerExit");
        Press("DismountHorse");
        Assert.True(rig.Animator.IsTriggerSet("EnterExploration"));
        rig.Event("OnHorseDismountingStart");
        rig.Event("OnHorseDismounted");
        Steps(1);
        // After the dismount events, the rider is unparented, the horse is idle and both buttons
        // are hidden.
        Assert.Null(rig.Root.parent);
        Assert.Equal(HorseState.Idle, horse.State);
        Assert.True(!dismount.activeSelf && !gallop.activeSelf);
    }
}
