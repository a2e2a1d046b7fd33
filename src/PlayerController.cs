/*
 * Provides the abstract base for the player: Awake records the newest instance in a static field,
 * spawns the camera and gem shop, caches sibling components, restores class data from the save
 * session and starts an initialization coroutine. Until that coroutine has waited for class setup,
 * save restoration and one extra frame, the player is hidden from AI, not controllable and has
 * gravity off; it then turns on HUD, AI visibility, control and gravity and sets
 * IsFullyInitialized. Class-manager callbacks and animation events move weapon and shield models
 * between holster and hand sockets and toggle their hit colliders. When health runs out, the
 * player switches to another living class or, if there is none, goes through the death path.
 * Subclasses supply movement, swimming, riding and projectile behaviour through the abstract
 * members.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RAIN.Entities;
using Beldavik.UI;
using UnityEngine.Serialization;
using Beldavik;
using Beldavik.Saving;

/// <summary>
/// Base class for player controllers; concrete subclasses implement the abstract movement, swim,
/// ride and projectile members and may override the virtual hooks, which then replace this class's
/// handling unless they call base.
/// </summary>
public abstract class PlayerController : MonoBehaviour
{
    #region Instance Variables
    /// <summary>
    /// Instantiated once in Awake; the prefab must carry a SimpleRpgCamera component, whose target
    /// is set to m_targetLookAt.
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs("mainCameraPrefab")]
    private GameObject m_mainCameraPrefab;

    /// <summary>
    /// Optional; instantiated in Start only when assigned. The HUD is hidden at once and shown
    /// again when initialization finishes.
    /// </summary>
    [FormerlySerializedAs("uiPrefab")]
    [SerializeField]
    private GameObject m_uiPrefab;

    /// <summary>
    /// Instantiated in Awake, and its GemShop component is exposed through GemItemShop.
    /// </summary>
    [SerializeField]
    private GameObject m_gemShopPrefab;

    [SerializeField]
    private Transform m_targetLookAt;

    [SerializeField]
    private Collider m_hitbox;

    /// <summary>
    /// Read-only through SheatheWeaponDelay. FormerlySerializedAs keeps values saved under the
    /// older field name, as on the other renamed fields here.
    /// </summary>
    [FormerlySerializedAs("sheatheWeaponDelay")]
    [SerializeField]
    private float m_sheatheWeaponDelay = 10.0f;

    /// <summary>
    /// Inspector default. Awake overwrites it with the saved start class when session player
    /// storage exists, then passes it to ChangeClass.
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs("startClass")]
    private PlayerClassType m_startClass;

    /// <summary>
    /// Gives each companion its follow offset by slot index. When it is null, every companion
    /// follows at a zero offset.
    /// </summary>
    [SerializeField]
    private CharacterFormation m_partyFormation;

    /// <summary>
    /// These events are raised through the Raise helpers below, which invoke them only when at
    /// least one handler is attached.
    /// </summary>
    public event System.Action JumpWillBegin;
    public event System.Action Dead;
    public event System.Action<GameObject> ProjectileFired;

    public event System.Action HorseMounted;
    public event System.Action HorseDismounted;

    public event System.Action SwimStarted;
    public event System.Action SwimEnded;

    public event System.Action UnderwaterSwimStarted;
    public event System.Action UnderwaterSwimEnded;

    /// <summary>
    /// SetAIVisibility toggles this rig's Entity.IsActive. It is separate from the child rig that
    /// Awake looks up and deactivates directly.
    /// </summary>
    [SerializeField]
    private EntityRig m_entityRig;

    public abstract WaterVolume WaterVolume { get; }

    /// <summary>
    /// True from Awake until the registered instance is destroyed. OnDestroy clears the field only
    /// when the destroyed object is the registered one.
    /// </summary>
    public static bool Exists
    {
        get { return m_instance != null; }
    }

    /// <summary>
    /// Static, so the value is shared by all instances and survives the player being destroyed.
    /// </summary>
    public static bool AllowFastTravel { get; set; }

    /// <summary>
    /// Runs before the first use of the type, so fast travel starts out allowed.
    /// </summary>
    static PlayerController()
    {
        AllowFastTravel = true;
    }

    public GameObject UI
    {
        get { return m_uiInstance; }
    }
    public GemShop GemItemShop { get; private set; }

    public GameObject Camera
    {
        get { return m_cameraInstance; }
    }

    public PlayerClass CurrentClass
    {
        get { return m_currentClass; }
    }

    public Transform TargetLookAt
    {
        get { return m_targetLookAt; }
    }

    public Collider Hitbox
    {
        get { return m_hitbox; }
    }

    public Inventory Inventory
    {
        get { return m_inventory; }
    }

    /// <summary>
    /// Taken from a sibling component in Awake. Unity's GetComponent leaves it null if that
    /// component is absent.
    /// </summary>
    public FetchQuestTrackingSystem FetchQuestTrackingSystem { get; private set; }

    public PlayerCharacter Character
    {
        get { return m_character; }
    }

    public PlayerClassManager ClassManager
    {
        get { return m_classManager; }
    }

    public SkillManager SkillManager
    {
        get { return m_skillManager; }
    }

    public CharacterController CharacterController
    {
        get { return m_characterController; }
    }

    public float SheatheWeaponDelay
    {
        get { return m_sheatheWeaponDelay; }
    }

    /// <summary>
    /// Awake sets this to false and OnPlayerDeath sets it to true. Subclasses can also set it.
    /// </summary>
    public bool IsDead { get; protected set; }

    /// <summary>
    /// Stays false until OnInitializeAsync has finished every step, so CanGameBeSaved also stays
    /// false during loading.
    /// </summary>
    public bool IsFullyInitialized { get; private set; }

    /// <summary>
    /// When true, OnHealthDepleted skips switching to another living class and goes straight to the
    /// death path.
    /// </summary>
    public bool IsTakingLethalDamage { get; set; }

    public abstract bool IsControllable { get; protected set; }

    public abstract bool IsInCombatStance { get; set; }

    public abstract bool IsInCombat { get; }

    public abstract bool IsAutoAiming { get; }

    public abstract bool IsRiding { get; }

    public abstract bool IsSwimming { get; }

    public abstract bool CanRideHorse { get; }

    public IIntractableItem InteractionTarget
    {
        get { return m_interactionTarget; }
    }

    public PlayerCombatController CombatController
    {
        get { return m_combatController; }
    }

    public virtual bool CanGameBeSaved
    {
        get
        {
            // For example, alive, out of combat, initialized and grounded gives true. The same
            // state in mid-air on foot gives false, because none of grounded, riding or swimming
            // holds.
            return !IsInCombat && !IsDead && IsFullyInitialized && (m_characterController.isGrounded || IsRiding || IsSwimming);
        }
    }

    public virtual bool CanInteract
    {
        get { return !IsInCombat; }
    }

    public bool CanSwapWeapons
    {
        get
        {
            // Each empty slot counts as no weapon. For example, an empty main slot with a weapon
            // item in the quick-swap slot still allows swapping.
            bool isWeapon = m_currentClass.weapon == null ? false : m_currentClass.weapon.IsWeapon;
            bool isQuickWeapon = m_currentClass.quickSwapWeapon == null ? false : m_currentClass.quickSwapWeapon.IsWeapon;
            return isWeapon || isQuickWeapon;
        }
    }

    public abstract bool HasArrowInHand { get; }

    public abstract bool IsProjectileVisible { get; }

    private GameObject m_uiInstance;

    private GameObject m_cameraInstance;

    private PlayerClassManager m_classManager;

    private SkillManager m_skillManager;

    private PlayerClass m_currentClass;

    private Inventory m_inventory;

    private PlayerCharacter m_character;

    private CharacterController m_characterController;

    private PlayerCombatController m_combatController;

    private IIntractableItem m_interactionTarget;

    /// <summary>
    /// Created in Awake. A companion's position in this list is its formation slot.
    /// </summary>
    private List<ICompanionNPC> m_companions;

    private static PlayerController m_instance;

    /// <summary>
    /// Gets or sets which class the player will begin the game as
    /// </summary>
    public PlayerClassType StartClass
    {
        get { return m_startClass; }
        set { m_startClass = value; }
    }

    #endregion Instance Variables

    #region Methods

    #region Unity Methods

    /// <summary>
    /// Called when the player GameObject is created
    /// </summary>
    protected virtual void Awake()
    {
        // A second instance only logs a warning and then replaces the first as the static
        // instance.
        if (m_instance != null)
        {
            Debug.LogWarning("You shouldn't have more than one player instance in a scene!");
        }

        m_instance = this;

        m_cameraInstance = Instantiate(m_mainCameraPrefab);

        SimpleRpgCamera rpgCamera = m_cameraInstance.GetComponent<SimpleRpgCamera>();
        rpgCamera.target = m_targetLookAt;

        m_characterController = GetComponent<CharacterController>();
        m_combatController = GetComponent<PlayerCombatController>();
        m_inventory = GetComponent<Inventory>();
        m_character = GetComponent<PlayerCharacter>();
        m_classManager = GetComponent<PlayerClassManager>();
        m_skillManager = GetComponent<SkillManager>();
        FetchQuestTrackingSystem = GetComponent<FetchQuestTrackingSystem>();

        m_companions = new List<ICompanionNPC>();

        GameObject gemShop = Instantiate(m_gemShopPrefab);
        GemItemShop = gemShop.GetComponent<GemShop>();

        // Loading into the class manager before ChangeClass means the switch works on restored
        // class data, and the saved start class overrides the inspector value.
        if (SaveSystem.Session.playerStorage != null)
        {
            m_startClass = SaveSystem.Session.playerStorage.startClass;
            m_classManager.Load(SaveSystem.Session.playerStorage.playerClassManagerSaveData);
        }

        // StartCoroutine runs OnInitializeAsync right away up to its first yield, so
        // InitializeClasses and SetGravityEnabled(false) happen before the ChangeClass call below.
        StartCoroutine(OnInitializeAsync());

        m_classManager.ChangeClass(m_startClass);

        // Unsubscribed nowhere in the code shown. The handler either switches to a living class or
        // starts the death path.
        m_character.HealthDepleted += OnHealthDepleted;

        // Optional child rig, deactivated directly. SetAIVisibility below works on the serialized
        // m_entityRig instead.
        var entityRig = GetComponentInChildren<EntityRig>();
        if(entityRig != null)
        {
            entityRig.Entity.IsActive = false;
        }

        // Together these keep the player unseen by AI and not controllable until OnInitializeAsync
        // turns both back on.
        SetAIVisibility(false);

        SetControllable(false);

        // Goes through the subclass's abstract setter, so the subclass's own stance handling runs
        // during Awake.
        IsInCombatStance = false;

        IsDead = false;

        IsFullyInitialized = false;

        CharacterMarker characterMarker = GetComponent<CharacterMarker>();
        if (characterMarker != null)
        {
            characterMarker.DrawGizmo = false;
        }
    }

    private void OnDestroy()
    {
        // Checking identity keeps the destruction of a duplicate from unregistering the active
        // player.
        if(m_instance == this) {
            m_instance = null;
        }
    }

    /// <summary>
    /// Initialize the player asynchronously
    /// </summary>
    private IEnumerator OnInitializeAsync()
    {
        // Gravity is disabled before the first yield and stays off for all of loading.
        PlayerDataCollector pdc = GetComponent<PlayerDataCollector>();
        AsyncTask classInitTask = m_classManager.InitializeClasses();
        SetGravityEnabled(false);

        // Wait while the player class manager does its things
        yield return classInitTask;

        // Stop waiting only after save data has been loaded (if it exists)
        SaveSystem.RestoreData(pdc);
        // Polls once per frame. If the collector never reports itself as fully loaded, the player
        // stays uncontrollable and IsFullyInitialized stays false.
        while (!pdc.IsFullyLoaded)
        {
            yield return null;
        }

        // This is so that the horse's mount collider has time to correct position
        yield return null;

        // Finally, the class has been created and loaded. We can now do the rest 
        // of the player's initialization
        SetHUDVisibility(true);
        // These are the counterparts of the switches made in Awake and at the start of this
        // coroutine, and they are applied only after all loading waits have passed.
        SetAIVisibility(true);
        SetControllable(true);
        SetGravityEnabled(true);
        IsFullyInitialized = true;
    }

    protected virtual void Start()
    {
        // Without a UI prefab, m_uiInstance stays null. SetHUDVisibility works through
        // UIInterface.Instance rather than this instance.
        if (m_uiPrefab != null)
        {
            m_uiInstance = Instantiate(m_uiPrefab);
            SetHUDVisibility(false);
        }
    }

    public void MoveWeaponModelInMountSlot(PlayerClass playerClass)
    {
        // Null weapons and fists have no model to holster. Model 0 goes to the primary holster
        // socket and model 1 to the secondary; any further models are left alone.
        if (playerClass.weapon != null && playerClass.weapon.type != EquipableType.Fists)
        {
            if (playerClass.weaponModels.Count > 0)
            {
                Transform primarySocket = playerClass.FindWeaponSocket(playerClass.weapon.primaryHolsterSocket.name);
                // SetParent with worldPositionStays false makes the offsets below relative to the
                // socket.
                playerClass.weaponModels[0].SetParent(primarySocket, false);
                playerClass.weaponModels[0].localPosition = playerClass.weapon.primaryHolsterSocket.positionOffset;
                playerClass.weaponModels[0].localRotation = Quaternion.Euler(playerClass.weapon.primaryHolsterSocket.rotationOffset);
            }

            if (playerClass.weaponModels.Count > 1)
            {
                Transform secondarySocket = playerClass.FindWeaponSocket(playerClass.weapon.secondaryHolsterSocket.name);
                playerClass.weaponModels[1].SetParent(secondarySocket, false);
                playerClass.weaponModels[1].localPosition = playerClass.weapon.secondaryHolsterSocket.positionOffset;
                playerClass.weaponModels[1].localRotation = Quaternion.Euler(playerClass.weapon.secondaryHolsterSocket.rotationOffset);
            }
        }
    }

    public void MoveShieldModelInMountSlot(PlayerClass playerClass)
    {
        // When a shield is set, shieldModel is required because it is moved without a check.
        if (playerClass.shield != null)
        {
            Transform primarySocket = playerClass.FindWeaponSocket(playerClass.shield.primaryHolsterSocket.name);
            playerClass.shieldModel.SetParent(primarySocket, false);
            playerClass.shieldModel.localPosition = playerClass.shield.primaryHolsterSocket.positionOffset;
            playerClass.shieldModel.localRotation = Quaternion.Euler(playerClass.shield.primaryHolsterSocket.rotationOffset);
        }
    }

    public void MoveWeaponModelInHandSlot(PlayerClass playerClass)
    {
        // Passive weapons are excluded as well, so they stay in whatever socket they were in.
        if (playerClass.weapon != null && playerClass.weapon.type != EquipableType.Fists && !playerClass.weapon.isPassive)
        {
            if (playerClass.weaponModels.Count > 0)
            {
                Transform primarySocket = playerClass.FindWeaponSocket(playerClass.weapon.primaryHandSocket.name);
                playerClass.weaponModels[0].SetParent(primarySocket, false);
                playerClass.weaponModels[0].localPosition = playerClass.weapon.primaryHandSocket.positionOffset;
                playerClass.weaponModels[0].localRotation = Quaternion.Euler(playerClass.weapon.primaryHandSocket.rotationOffset);
            }

            if (playerClass.weaponModels.Count > 1)
            {
                Transform secondarySocket = playerClass.FindWeaponSocket(playerClass.weapon.secondaryHandSocket.name);
                playerClass.weaponModels[1].SetParent(secondarySocket, false);
                playerClass.weaponModels[1].localPosition = playerClass.weapon.secondaryHandSocket.positionOffset;
                playerClass.weaponModels[1].localRotation = Quaternion.Euler(playerClass.weapon.secondaryHandSocket.rotationOffset);
            }
        }
    }

    public void MoveShieldModelInHandSlot(PlayerClass playerClass)
    {
        // Places the shield in its hand socket using the same local-offset scheme as the holster
        // version.
        if (playerClass.shield != null)
        {
            Transform primarySocket = playerClass.FindWeaponSocket(playerClass.shield.primaryHandSocket.name);
            playerClass.shieldModel.SetParent(primarySocket, false);
            playerClass.shieldModel.localPosition = playerClass.shield.primaryHandSocket.positionOffset;
            playerClass.shieldModel.localRotation = Quaternion.Euler(playerClass.shield.primaryHandSocket.rotationOffset);
        }
    }

    #endregion Unity Methods

    /// <summary>
    /// The public raisers let other components fire these events; the protected ones are fired by
    /// this class and its subclasses.
    /// </summary>
    public void RaiseJumpWillBeginEvent()
    {
        if (JumpWillBegin != null)
        {
            JumpWillBegin();
        }
    }

    protected void RaiseDeadEvent()
    {
        if (Dead != null)
        {
            Dead();
        }
    }

    protected void RaiseProjectileFiredEvent(GameObject projectile)
    {
        if (ProjectileFired != null)
        {
            ProjectileFired(projectile);
        }
    }

    public void RaiseHorseMountedEvent()
    {
        if (HorseMounted != null)
        {
            HorseMounted();
        }
    }

    public void RaiseHorseDismountedEvent()
    {
        if (HorseDismounted != null)
        {
            HorseDismounted();
        }
    }

    public void RaiseSwimStartedEvent()
    {
        if (SwimStarted != null)
        {
            SwimStarted();
        }
    }

    public void RaiseSwimEndedEvent()
    {
        if (SwimEnded != null)
        {
            SwimEnded();
        }
    }

    #region Event Handlers

    private void OnHealthDepleted(Character character)
    {
        // For example, with IsTakingLethalDamage false and another class still alive, the switch
        // succeeds and nothing below runs; with the flag true, or no living class left, the player
        // dies.
        bool foundAvailableClass = !IsTakingLethalDamage ? m_classManager.ChangeToNextLivingClass() : false;

        if (!foundAvailableClass)
        {
            RaiseDeadEvent();

            gameObject.layer = LayerMask.NameToLayer("Default");

            SetControllable(false);

            // SendMessage reaches every component on this GameObject that has OnPlayerDeath,
            // including this class's own virtual handler below.
            SendMessage("OnPlayerDeath", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Reached through the SendMessage in OnHealthDepleted. The loop enumerates the characters held
    /// by the combat controller and has each character's CombatController unregister the player
    /// character.
    /// </summary>
    protected virtual void OnPlayerDeath()
    {
        SetAIVisibility(false);
        SetColliderEnabled(false);
        IsDead = true;

        foreach (Character character in m_combatController)
        {
            CombatController controller = character.GetComponent<CombatController>();
            if (controller != null)
            {
                controller.OnUnregisterEnemy(m_character);
            }
        }
    }

    public virtual void OnUnderwaterEnter()
    {
        // Notifies sibling components by message and code subscribers by event. Overrides drop
        // both unless they call base.
        SendMessage("OnPlayerUnderwaterEnter", SendMessageOptions.DontRequireReceiver);
        if (UnderwaterSwimStarted != null)
        {
            UnderwaterSwimStarted();
        }
    }

    public virtual void OnUnderwaterExit()
    {
        SendMessage("OnPlayerUnderwaterExit", SendMessageOptions.DontRequireReceiver);
        if (UnderwaterSwimEnded != null)
        {
            UnderwaterSwimEnded();
        }
    }

    public virtual void OnTakeWeaponFromMountSlot()
    {
        // Requires the current class to have a weapon, because weapon is read directly on the next
        // line.
        MoveWeaponModelInHandSlot(m_currentClass);

        // The shield comes into the hand only for a one-handed, non-dual-wield melee weapon;
        // otherwise it stays holstered.
        if (m_currentClass.weapon.IsMeleeWeapon && !m_currentClass.weapon.dualWield && !m_currentClass.weapon.twoHanded)
        {
            MoveShieldModelInHandSlot(m_currentClass);
        }
    }

    public virtual void OnPutWeaponInMountSlot()
    {
        // Holsters the weapon and the shield together. Each move method skips its own missing
        // item.
        MoveWeaponModelInMountSlot(m_currentClass);
        MoveShieldModelInMountSlot(m_currentClass);
    }

    public virtual void OnEnableSwordCollision(int sword)
    {
        // Right maps to model 0 and left to model 1. For example, SWORD_BOTH with a single model
        // enables only the right blade.
        bool enableRightSword = sword == SwordStatus.SWORD_RIGHT || sword == SwordStatus.SWORD_BOTH;
        bool enableLeftSword = sword == SwordStatus.SWORD_LEFT || sword == SwordStatus.SWORD_BOTH;

        if (CurrentClass.weaponModels.Count > 0 && enableRightSword)
        {
            var swordStatus = CurrentClass.weaponModels[0].GetComponent<SwordStatus>();
            if (swordStatus != null)
            {
                swordStatus.OnEnableCollision();
            }
        }
        
        if (CurrentClass.weaponModels.Count > 1 && enableLeftSword)
        {
            var swordStatus = CurrentClass.weaponModels[1].GetComponent<SwordStatus>();
            if (swordStatus != null)
            {
                swordStatus.OnEnableCollision();
            }
        }
    }

    public virtual void OnDisableSwordCollision(int sword)
    {
        // This mirrors OnEnableSwordCollision with the same flag-to-model mapping. Models without
        // a SwordStatus are skipped.
        bool disableRightSword = sword == SwordStatus.SWORD_RIGHT || sword == SwordStatus.SWORD_BOTH;
        bool disableLeftSword = sword == SwordStatus.SWORD_LEFT || sword == SwordStatus.SWORD_BOTH;

        if (CurrentClass.weaponModels.Count > 0 && disableRightSword)
        {
            var swordStatus = CurrentClass.weaponModels[0].GetComponent<SwordStatus>();
            if (swordStatus != null)
            {
                swordStatus.OnDisableCollision();
            }
        }

        if (CurrentClass.weaponModels.Count > 1 && disableLeftSword)
        {
            var swordStatus = CurrentClass.weaponModels[1].GetComponent<SwordStatus>();
            if (swordStatus != null)
            {
                swordStatus.OnDisableCollision();
            }
        }
    }

    public virtual void OnEnableShieldCollision()
    {
        // Does nothing when the class has no shield model or the model has no ShieldStatus.
        if (CurrentClass.shieldModel != null)
        {
            var shieldStatus = CurrentClass.shieldModel.GetComponent<ShieldStatus>();
            if (shieldStatus != null)
            {
                shieldStatus.OnEnableCollision();
            }
        }
    }

    public virtual void OnDisableShieldCollision()
    {
        if (CurrentClass.shieldModel != null)
        {
            var shieldStatus = CurrentClass.shieldModel.GetComponent<ShieldStatus>();
            if (shieldStatus != null)
            {
                shieldStatus.OnDisableCollision();
            }
        }
    }

    public void OnPlayerMeleeAttackBegin(int hand)
    {
        // Hand 0 is model 0 and hand 1 is model 1. Any other value enables nothing.
        bool primaryHand = hand == 0;
        bool secondaryHand = hand == 1;
        if (CurrentClass.weaponModels.Count > 0 && primaryHand)
        {
            UnarmedAttackStatus status = CurrentClass.weaponModels[0].GetComponent<UnarmedAttackStatus>();
            if (status != null)
            {
                status.OnEnableCollision();
            }
        }
        if (CurrentClass.weaponModels.Count > 1 && secondaryHand)
        {
            UnarmedAttackStatus status = CurrentClass.weaponModels[1].GetComponent<UnarmedAttackStatus>();
            if (status != null)
            {
                status.OnEnableCollision();
            }
        }
    }

    public void OnPlayerMeleeAttackEnd(int hand)
    {
        // This is the counterpart of OnPlayerMeleeAttackBegin and disables the same
        // UnarmedAttackStatus collider for the hand.
        bool primaryHand = hand == 0;
        bool secondaryHand = hand == 1;
        if (CurrentClass.weaponModels.Count > 0 && primaryHand)
        {
            UnarmedAttackStatus status = CurrentClass.weaponModels[0].GetComponent<UnarmedAttackStatus>();
            if (status != null)
            {
                status.OnDisableCollision();
            }
        }
        if (CurrentClass.weaponModels.Count > 1 && secondaryHand)
        {
            UnarmedAttackStatus status = CurrentClass.weaponModels[1].GetComponent<UnarmedAttackStatus>();
            if (status != null)
            {
                status.OnDisableCollision();
            }
        }
    }

    #endregion Event Handlers

    #region Public Methods

    /// <summary>
    /// Set's the player's gravity enable flag. The game's gravity controller will respond accordingly.
    /// </summary>
    public abstract void SetGravityEnabled(bool enabled);


	public abstract void OnBeginTouchPlatformMountAnchor(PlatformMountAnchor anchor);

    public abstract void OnEndTouchPlatformMountAnchor(PlatformMountAnchor anchor);

    public abstract void OnWaterVolumeEnter(WaterVolume volume);

    public abstract void OnWaterVolumeExit(WaterVolume volume);

    /// <summary>
    /// Tells the player controller to mount the player's horse. The player must already be in
    /// mounting range of the horse.
    /// </summary>
    public abstract void MountHorse(HorseController horseController);

    /// <summary>
    /// Forces the player to Mount a horse, even if they're not currently close enough to do so
    /// </summary>
    public abstract void OnForceMountHorse(HorseController horseController);

    /// <summary>
    /// Awake and the death path pass false, and the end of OnInitializeAsync passes true.
    /// </summary>
    public abstract void SetControllable(bool controllable);

    /// <summary>
    /// Stops the projectile from flying, such as when the player stops drawing
    /// the bow back.
    /// </summary>
    public abstract void OnCancelProjectile();

    public abstract void OnHideProjectile();

    public abstract void OnShowProjectile();

    public abstract void OnAcknowledgeJumpDive();

    /// <summary>
    /// Pairs with OnRestoreSwimState, which takes the same save data type back.
    /// </summary>
    public abstract PlayerSwimmingSaveData GetSwimmingSaveData();

    public abstract void OnRestoreSwimState(PlayerSwimmingSaveData saveData);

    public abstract void OnAttackStart(string clipID);

    public abstract void OnSynchroniseWithOpponentAttack(string clipID);

    #region Animation Events (Based on animation clip name)

    /// <summary>
    /// Called during animation after the user has made an aggressive action of some sort
    /// e.g. fired an arrow, cast a spell, start capacitating a casterProjectile, or initiated
    /// melee combat
    /// </summary>
    public abstract void OnInstantiateProjectile();

    public abstract void OnFireProjectile();

    #endregion Animation Events

    #endregion Public Methods

    /// <summary>
    /// First come, first served. While one target is held, every other registration returns false
    /// until that target unregisters.
    /// </summary>
    public bool RegisterInteractionTarget(IIntractableItem interactionTarget)
    {
        if (m_interactionTarget == null)
        {
            m_interactionTarget = interactionTarget;
            return true;
        }
        return false;
    }

    public bool UnregisterInteractionTarget(IIntractableItem interactionTarget)
    {
        // Only the held target can clear itself, so a leaving item that never got registered does
        // not drop the current one.
        if (m_interactionTarget == interactionTarget)
        {
            m_interactionTarget = null;
            return true;
        }
        return false;
    }

    [SerializeField]
    private int m_maxCompanions = 2;

    /// <summary>
    /// Duplicates and registrations beyond m_maxCompanions return false. For example, with an empty
    /// list, registering A makes Count 1 and gives A formation slot 0.
    /// </summary>
    public bool RegisterCompanion(ICompanionNPC companion)
    {
        if (!m_companions.Contains(companion) && m_companions.Count < m_maxCompanions)
        {
            m_companions.Add(companion);

            if(m_partyFormation != null)
            {
                companion.FollowOffset = m_partyFormation.GetPosition(m_companions.Count - 1);
            }
            else
            {
                companion.FollowOffset = Vector3.zero;
            }

            return true;
        }
        return false;
    }

    public bool UnregisterCompanion(ICompanionNPC companion)
    {
        bool found = m_companions.Remove(companion);

        // Every remaining companion is reassigned its slot even if nothing was removed. For
        // example, after removing A from A, B, C, B takes slot 0 and C takes slot 1.
        for (int i = 0; i < m_companions.Count; ++i)
        {
            if (m_partyFormation != null)
            {
                m_companions[i].FollowOffset = m_partyFormation.GetPosition(i);
            }
            else
            {
                m_companions[i].FollowOffset = Vector3.zero;
            }
            
        }
        return found;
    }

    public void SetHUDVisibility(bool visible)
    {
        // Acts on the UI singleton, so it works even when this controller spawned no UI prefab.
        UIInterface.Instance.VisibleSelf = visible;
    }

    public void SetAIVisibility(bool visible)
    {
        m_entityRig.Entity.IsActive = visible;
    }

    public void SetColliderEnabled(bool enabled)
    {
        // Turning off the CharacterController removes the player's collider. The death path uses
        // this.
        m_characterController.enabled = enabled;
    }

    public virtual void OnPlayerExitCombat()
    {
        // Only a living player gets dead classes and dead companions revived when combat ends.
        if(!IsDead)
        {
            m_classManager.ReviveDeadClasses();

            foreach (ICompanionNPC companion in m_companions)
            {
                if(companion.IsDead)
                {
                    companion.Resurect();
                }
            }
        }
    }

    /// <summary>
    /// This handler moves only the shield. In combat stance, the shield's socket follows the same
    /// one-handed-melee rule used elsewhere, and an in-progress projectile is cancelled only when
    /// the changed class is the active one.
    /// </summary>
    public virtual void OnClassWeaponChanged(PlayerClass playerClass)
    {
        if (IsInCombatStance)
        {
            if(playerClass.shield != null)
            {
                if(playerClass.weapon == null || !playerClass.weapon.IsMeleeWeapon || playerClass.weapon.dualWield || playerClass.weapon.twoHanded)
                {
                    MoveShieldModelInMountSlot(playerClass);
                }
                else
                {
                    MoveShieldModelInHandSlot(playerClass);
                }
            }

            if (playerClass == m_currentClass)
            {
                OnCancelProjectile();
            }
        }
        else
        {
            MoveShieldModelInMountSlot(playerClass);
        }
    }

    public virtual void OnPlayerClassChanged()
    {
        // This is the only place m_currentClass is assigned, so CurrentClass and the members that
        // read it need this callback to have run at least once.
        m_currentClass = m_classManager.CurrentClass;

        if (IsInCombatStance)
        {
            MoveWeaponModelInHandSlot(m_currentClass);

            if (m_currentClass.shield != null)
            {
                if(m_currentClass.weapon == null || !m_currentClass.weapon.IsMeleeWeapon || m_currentClass.weapon.dualWield || m_currentClass.weapon.twoHanded)
                {
                    MoveShieldModelInMountSlot(m_currentClass);
                }
                else
                {
                    MoveShieldModelInHandSlot(m_currentClass);
                }
            }

            OnCancelProjectile();
        }
        else
        {
            MoveWeaponModelInMountSlot(m_currentClass);
            MoveShieldModelInMountSlot(m_currentClass);
        }
    }

    public void QuickSwapWeapons()
    {
        if (CanSwapWeapons)
        {
            // Does nothing unless at least one of the two slots holds a weapon.
            PlayerEquipUtils.QuickSwapWeapons(m_currentClass);
        }
    }

    private void OnControllerColliderHit(ControllerColliderHit hitInfo)
    {
        PushCharacterController pcc = hitInfo.collider.GetComponent<PushCharacterController>();
        if (pcc != null)
        {
            // For example, with the player at y 3 and a character at y 1 with height 1.8, the
            // difference is 0.2. With a MaxOffset of 0.5, that is above -0.5, so it counts as
            // jumped on; at player y 2, the difference of -0.8 does not.
            float yDifference = transform.position.y - (pcc.transform.position.y + pcc.CharacterController.height);
            if (yDifference > -pcc.MaxOffset)
            {
                pcc.OnWasJumpedOn(m_characterController);
            }
        }
    }

    public static PlayerController GetInstance()
    {
        // Returns null when no player is registered or after the registered one is destroyed.
        return m_instance;
    }

    #endregion Methods

    public static GameObject GetGameObject()
    {
        // This is the null-tolerant companion to GetInstance and returns null instead of throwing
        // when no player exists.
        return m_instance != null ? m_instance.gameObject : null;
    }
}
