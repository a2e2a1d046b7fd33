/*
 * Drives the player character's movement and animation through the Exploration, Combat,
 * HorseRiding, Swimming and Diving states, with the animator as the hub. Requests to change state
 * set animator triggers through SetStateTrigger, and m_state itself changes only in ChangeState,
 * which handlers such as OnCombatStanceEnter, OnStartSwimming and OnHorseDismounted call. Each
 * frame Update reads input and refreshes animator parameters for the current state. OnAnimatorMove
 * then applies that frame's root motion through the active motor, which is the land motor or the
 * swim motor as ChangeState picks. The same class also picks the auto-aim target, starts skill
 * casts, plays hit reactions, mounts horses and platforms, and saves and restores the swim state.
 */
using Beldavik.Saving;
using Beldavik.UI;
using System.Collections;
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Subclasses supply the weapon, class type and save checks, and can override the per-state update
/// hooks and the trigger calls.
/// </summary>
public abstract class PlayerMotionController : MonoBehaviour
{
    /// <summary>
    /// Maps an opponent's attack clip ID to a hit animation ID for OnSynchroniseWithOpponentAttack.
    /// </summary>
    [SerializeField]
    private AnimationSyncLookup m_attackToHitLookup;

    [SerializeField]
    private LayerMask m_groundMask;

    /// <summary>
    /// Maximum ray length in CheckFallDistance, and the value it returns when the ray hits nothing.
    /// </summary>
    [SerializeField]
    private float m_groundCheckDistance;

    /// <summary>
    /// Threshold on the dot product between the camera-to-player and camera-to-enemy directions; an
    /// enemy must score above it to become the auto-aim target.
    /// </summary>
    [SerializeField]
    [Range(-1, 1)]
    private float m_minHeadingToAim = 0.5f;

    /// <summary>
    /// Subtracted from the water level to give the swim surface height used by AllowSwimIK, swim-up
    /// clamping and OnDeepWaterEnter.
    /// </summary>
    [SerializeField]
    private float m_startSwimDepth;

    [SerializeField]
    private float m_stopSwimDepth;

    /// <summary>
    /// Subtracted from the water level to give the height at or below which CheckIfSubmerged
    /// reports the player as underwater.
    /// </summary>
    [SerializeField]
    private float m_startSubmergeDepth;

    [SerializeField]
    private float m_swimUpSpeed;

    /// <summary>
    /// The turn speeds are multiplied by deltaTime and used as Quaternion.Lerp factors, so larger
    /// values close the gap to the goal rotation faster.
    /// </summary>
    [SerializeField]
    private float m_turnSpeedInExploration;

    [SerializeField]
    private float m_turnSpeedInCombat;

    [SerializeField]
    private float m_turnSpeedAutoAim;

    [SerializeField]
    private float m_turnSpeedAlignAttackInIdle;

    /// <summary>
    /// Horizontal distance limit for auto-aim candidates; heights are flattened to the player's
    /// before the measurement.
    /// </summary>
    [SerializeField]
    private float m_autoAimRange;

    [SerializeField]
    private float m_minMouseDeltaToUpdateAutoAimTarget;

    /// <summary>
    /// Seconds after a qualifying mouse movement before the camera may again hold itself behind the
    /// target.
    /// </summary>
    [SerializeField]
    private float m_cameraAutoAimDelay;

    [SerializeField]
    [FormerlySerializedAs("m_rightHandBone")]
    private Transform m_rightHand;

    [FormerlySerializedAs("m_leftHandBone")]
    [SerializeField]
    private Transform m_leftHand;

    private PlayerController m_playerController;

    private PlayerCombatController m_combatController;

    private PlayerClass m_playerClass;

    private PlayerCharacter m_playerCharacter;

    private PlayerLandMotor m_landMotor;

    private PlayerSwimmingMotor m_swimMotor;

    /// <summary>
    /// Either m_landMotor or m_swimMotor once ChangeState has run in Awake; null before that, so
    /// IsGrounded, IsJumping and Update depend on Awake having run.
    /// </summary>
    private IPlayerMotor m_activeMotor;

    private SimpleRpgCamera m_mainCamera;

    private Transform m_rootTransform;

    private Animator m_animator;

    private PlayerState m_state;

    private HorseController m_horseController;

    private WaterVolume m_waterVolume;

    private PlatformMountAnchor m_platformAnchor;

    /// <summary>
    /// Smoothed copy of the animator's Swim_SpeedScale that scales swimming root motion.
    /// </summary>
    private float m_swimSpeedScale;

    /// <summary>
    /// Mouse X reading from the previous frame, used to compute a per-frame change in
    /// UpdateAutoAimTarget.
    /// </summary>
    private float m_lastMouseX;

    /// <summary>
    /// Game time until which AllowCameraAutoAim stays false.
    /// </summary>
    private float m_timeToAllowCameraAutoAim;

    private bool m_isOnHorse;

    private bool m_allowAutoAim;

    private bool m_canMountPlatformFromWater;

    /// <summary>
    /// Set by OnAcknowledgeJumpDive and read in Jump to choose the dive jump.
    /// </summary>
    private bool m_canDoJumpDive;

    private bool m_isUnderwater;

    /// <summary>
    /// Hit animation ID chosen from the opponent's attack clip; -1 means none, and OnHitByAttack
    /// then picks a hit by direction.
    /// </summary>
    private int m_syncedHitID;

    private PlayerSwimIKController m_swimIKController;

    /// <summary>
    /// Written to the animator's IsWeaponEquipped parameter whenever the weapon or class state is
    /// reset.
    /// </summary>
    protected abstract bool IsWeaponEquipped
    {
        get;
    }

    protected abstract PlayerClassType PlayerClassType
    {
        get;
    }

    public abstract bool CanGameBeSaved
    {
        get;
    }

    protected PlayerController PlayerController
    {
        get
        {
            return m_playerController;
        }
    }

    protected Transform RootTransform
    {
        get
        {
            return m_rootTransform;
        }
    }

    protected SimpleRpgCamera MainCamera
    {
        get
        {
            return m_mainCamera;
        }
    }

    protected Character PlayerCharacter
    {
        get
        {
            return m_playerCharacter;
        }
    }

    public float StartSwimDepth
    {
        get
        {
            return m_startSwimDepth;
        }
    }

    public float StopSwimDepth
    {
        get
        {
            return m_stopSwimDepth;
        }
    }

    public bool IsUnderWater
    {
        get
        {
            return m_isUnderwater;
        }
    }

    public bool ApplyRootMotion
    {
        get; set;
    }

    public bool IsDiving
    {
        get; protected set;
    }

    /// <summary>
    /// Fetched lazily, so callers that run before Awake still get the component.
    /// </summary>
    protected Animator Animator
    {
        get
        {
            if (m_animator == null)
            {
                m_animator = GetComponent<Animator>();
            }
            return m_animator;
        }
    }

    /// <summary>
    /// Resolved lazily from the class manager when first read; Awake also resolves it.
    /// </summary>
    protected PlayerClass PlayerClass
    {
        get
        {
            if (m_playerClass == null)
            {
                SetPlayerClass(PlayerClassType);
            }
            return m_playerClass;
        }
    }

    /// <summary>
    /// Transform of the combat controller's current target, or null when there is none;
    /// IsAutoAiming is just a null test on this.
    /// </summary>
    protected Transform Target
    {
        get
        {
            return m_combatController.CurrentTarget != null ? m_combatController.CurrentTarget.transform : null;
        }
    }

    /// <summary>
    /// False for m_cameraAutoAimDelay seconds after each qualifying mouse movement, because
    /// UpdateAutoAimTarget pushes the allowed time forward.
    /// </summary>
    protected bool AllowCameraAutoAim
    {
        get
        {
            return global::TimeManager.time >= m_timeToAllowCameraAutoAim;
        }
    }

    protected bool IsJumping
    {
        get
        {
            return m_activeMotor.IsJumping;
        }
    }

    public bool IsGrounded
    {
        get
        {
            return m_activeMotor.IsGrounded;
        }
    }

    /// <summary>
    /// True only inside a water volume while the swim motor is stabilised and the root is more than
    /// 0.2 below the swim surface. Example: water level 10 and start depth 1.5 give a surface of
    /// 8.5, so IK is allowed below 8.3.
    /// </summary>
    protected bool AllowSwimIK
    {
        get
        {
            if (m_waterVolume != null)
            {
                var surface = m_waterVolume.WaterLevel - m_startSwimDepth;
                return (m_swimMotor.IsStabilised && RootTransform.position.y < surface - 0.2f);
            }
            return false;
        }
    }

    public PlayerState State
    {
        get { return m_state; }
    }

    public bool IsAutoAiming
    {
        get
        {
            return Target != null;
        }
    }

    public bool IsSwappingWeapons
    {
        get; protected set;
    }

    /// <summary>
    /// Read straight from the swim motor, whatever the current state.
    /// </summary>
    public float DesiredSwimDepth
    {
        get { return m_swimMotor.DesiredDepth; }
    }

    /// <summary>
    /// Caches the player components and motors, then picks the initial state. ChangeState comes
    /// after both motors and their CharacterController are assigned, since it calls OnEnter and
    /// ForcedGroundingCheck on the land motor.
    /// </summary>
    protected virtual void Awake()
    {
        m_playerController = PlayerController.GetInstance();
        m_animator = GetComponent<Animator>();
        m_combatController = m_playerController.GetComponent<PlayerCombatController>();
        // Unsubscribed in OnDestroy so the combat controller holds no handler for a destroyed
        // object.
        m_combatController.TargetChanged += OnPlayerTargetChanged;

        m_playerCharacter = m_playerController.GetComponent<PlayerCharacter>();
        m_landMotor = GetComponent<PlayerLandMotor>();
        m_swimMotor = GetComponent<PlayerSwimmingMotor>();
        m_lastMouseX = 0;
        m_timeToAllowCameraAutoAim = 0;

        m_rootTransform = m_playerController.transform;
        
        m_mainCamera = m_playerController.Camera.GetComponent<SimpleRpgCamera>();
        m_landMotor.CharacterController = m_playerController.GetComponent<CharacterController>();
        m_swimMotor.CharacterController = m_playerController.GetComponent<CharacterController>();
        m_swimIKController = GetComponent<PlayerSwimIKController>();
        m_isOnHorse = false;
        m_isUnderwater = false;
        m_canMountPlatformFromWater = false;
        m_syncedHitID = -1;

        m_swimSpeedScale = 1.0f;

        // Auto-aim is a global saved setting read once here; it defaults to on when nothing is
        // stored.
        m_allowAutoAim = SaveSystem.GlobalState.Get<bool>("AutoAim", true);

        ApplyRootMotion = true;

        ChangeState(PlayerState.Exploration);

        if (m_playerClass == null)
        {
            SetPlayerClass(PlayerClassType);
        }
    }

    protected virtual void OnDestroy()
    {
        if (m_combatController != null)
        {
            m_combatController.TargetChanged -= OnPlayerTargetChanged;
        }
    }

    private void SetPlayerClass(PlayerClassType playerClassType)
    {
        PlayerClassManager classManager = m_playerController.GetComponent<PlayerClassManager>();
        m_playerClass = classManager.GetPlayerClass(playerClassType);
    }

    /// <summary>
    /// Per-frame input and animator work. Auto-aim targeting runs outside the pause and animator
    /// check, so it keeps running while paused.
    /// </summary>
    protected virtual void Update()
    {
        // Mirrors the animator's swap flag so other code can read it without the animator.
        IsSwappingWeapons = Animator != null ? Animator.GetBool("IsSwappingWeapon") : false;
        if (Animator != null && !TimeManager.IsPaused)
        {
            m_activeMotor.OnUpdate();

            // The sheathe button toggles: in Combat it triggers exploration, in Exploration it
            // triggers combat. Other states ignore it.
            if (InputManager.GetButtonDown("SheatheWeapon"))
            {
                if (m_state == PlayerState.Combat)
                {
                    SheatheWeapon();
                }
                else if(m_state == PlayerState.Exploration)
                {
                    UnsheatheWeapon();
                }
            }

            if (m_state == PlayerState.Exploration)
            {
                UpdateAnimatorExploration();
            }
            else if (m_state == PlayerState.Combat)
            {
                UpdateAnimatorCombat();
            }
            else if (m_state == PlayerState.HorseRiding)
            {
                UpdateAnimatorHorseRiding();
            }
            else if (m_state == PlayerState.Swimming)
            {
                UpdateAnimatorSwimming();
            }
            else if (m_state == PlayerState.Diving)
            {
                UpdateAnimatorDiving();
            }
        }

        if ( m_allowAutoAim )
        {
            UpdateAutoAimTarget();
        }
    }

    /// <summary>
    /// Only sets the trigger; the state becomes Exploration when OnCombatStanceExit runs.
    /// </summary>
    protected virtual void SheatheWeapon()
    {
        SetStateTrigger("EnterExploration");
    }

    /// <summary>
    /// With no weapon on the class nothing happens, so the player stays in Exploration.
    /// </summary>
    protected virtual void UnsheatheWeapon()
    {
        if (m_playerClass.weapon != null)
        {
            SetStateTrigger("EnterCombat");
        }
    }

    /// <summary>
    /// Clears the other state triggers first, so an earlier trigger that has not been consumed
    /// cannot fire after this one.
    /// </summary>
    private void SetStateTrigger(string name)
    {
        ResetStateTriggers();
        AnimSetTrigger(name);
    }

    private void ResetStateTriggers()
    {
        AnimResetTrigger("EnterExploration");
        AnimResetTrigger("EnterCombat");
        AnimResetTrigger("EnterHorseRiding");
        AnimResetTrigger("EnterSwimming");
    }

    /// <summary>
    /// Picks the combat target the player is facing through the camera. It reselects only when the
    /// Mouse X reading rises by at least the threshold since last frame, or when there is no
    /// current target. Otherwise the target is kept.
    /// </summary>
    private void UpdateAutoAimTarget()
    {
        var mouseDelta = InputManager.GetAxis("Mouse X") - m_lastMouseX;
        m_lastMouseX = InputManager.GetAxis("Mouse X");
        if (mouseDelta >= m_minMouseDeltaToUpdateAutoAimTarget)
        {
            // A mouse movement also delays camera auto-aim, so the player can look around freely
            // for m_cameraAutoAimDelay seconds.
            m_timeToAllowCameraAutoAim = (TimeManager.time + m_cameraAutoAimDelay);
        }

        if (m_combatController.IsInCombat && m_combatController.EnemyCount > 0)
        {
            if (mouseDelta >= m_minMouseDeltaToUpdateAutoAimTarget || m_combatController.CurrentTarget == null)
            {
                // Starts at the threshold so an enemy must beat it. Example: threshold 0.5,
                // enemies at dots 0.7 and 0.9 in range gives the 0.9 enemy; if none passes, the
                // target is set to null.
                var minHeading = m_minHeadingToAim;
                Character bestEnemy = null;

                foreach (var opponent in m_combatController)
                {
                    var targetPosition = m_rootTransform.position;
                    var npcPosition = opponent.transform.position;
                    var cameraPosition = m_mainCamera.transform.position;
                    // Heights are flattened to the player's so the range test and the heading
                    // compare only horizontal positions.
                    npcPosition.y = targetPosition.y;
                    cameraPosition.y = targetPosition.y;

                    if (Vector3.Distance(targetPosition, npcPosition) <= m_autoAimRange)
                    {
                        var aimDirection = targetPosition - cameraPosition;
                        var targetDirection = npcPosition - cameraPosition;
                        float heading = Vector3.Dot(targetDirection.normalized, aimDirection.normalized);

                        if (heading > minHeading)
                        {
                            minHeading = heading;
                            bestEnemy = opponent;
                        }
                    }
                }

                m_combatController.CurrentTarget = bestEnemy;
            }
        }
    }

    /// <summary>
    /// Applies the animator's root motion for this frame according to state; skipped while paused,
    /// while root motion is off, and until the player controller reports itself fully initialized.
    /// </summary>
    private void OnAnimatorMove()
    {
        if (Animator != null && ApplyRootMotion && !TimeManager.IsPaused && m_playerController.IsFullyInitialized)
        {
            if (m_state == PlayerState.Exploration)
            {
                UpdatePositionExploration();
                UpdateRotationExploration();
            }
            else if (m_state == PlayerState.Combat)
            {
                UpdatePositionCombat();
                UpdateRotationCombat();
            }
            else if (m_state == PlayerState.HorseRiding)
            {
                UpdatePositionHorseRiding();
                UpdateRotationHorseRiding();
            }
            else if (m_state == PlayerState.Swimming)
            {
                UpdatePositionSwimming();
                UpdateRotationSwimming();
            }
            else if (m_state == PlayerState.Diving)
            {
                UpdatePositionDiving();
                UpdateRotationDiving();
            }
        }
    }

    protected virtual void UpdateAnimatorExploration()
    {
    }

    protected virtual void UpdatePositionExploration()
    {
        m_activeMotor.Move(Animator.deltaPosition);
    }

    /// <summary>
    /// Applies the animator's rotation, then, when the player has control, turns toward the
    /// camera-relative input direction.
    /// </summary>
    protected virtual void UpdateRotationExploration()
    {
        m_activeMotor.Rotate(Animator.deltaRotation);

        if (!m_playerController.IsControllable)
        {
            return;
        }

        float horizontalAxis = InputManager.GetAxis("Horizontal");
        float verticalAxis = InputManager.GetAxis("Vertical");
        float horizontalRaw = InputManager.GetAxisRaw("Horizontal");
        float verticalRaw = InputManager.GetAxisRaw("Vertical");
        // Raw input length must exceed 0.2 to turn. Example: raw (0.1, 0.1) has length about 0.14,
        // so no turn; the facing then comes from the smoothed axes.
        bool shouldRotateCharacter = Mathf.Sqrt(horizontalRaw * horizontalRaw + verticalRaw * verticalRaw) > 0.2f;

        if (shouldRotateCharacter)
        {
            Vector3 orientation = m_mainCamera.transform.forward * verticalAxis + m_mainCamera.transform.right * horizontalAxis;
            // Flattening keeps the character upright; the goal rotation only turns around the
            // vertical axis.
            orientation.y = 0;

            Quaternion lookRotation = Quaternion.LookRotation(orientation);
            m_rootTransform.rotation = Quaternion.Lerp(m_rootTransform.rotation, lookRotation, m_turnSpeedInExploration * TimeManager.deltaTime);
        }
    }

    protected virtual void UpdateAnimatorCombat()
    {
        // Attack speed stat is a percentage on top of 1. Example: a stat of 25 gives an
        // AttackSpeed of 1.25.
        Animator.SetFloat("AttackSpeed", 1.0f + (m_playerCharacter.Stats.AttackSpeed / 100.0f));
    }

    protected virtual void UpdatePositionCombat()
    {
        m_activeMotor.Move(Animator.deltaPosition);
    }

    /// <summary>
    /// Builds the goal rotation in steps, and later steps override earlier ones. It starts at the
    /// current rotation, then turns toward the camera yaw on move input or auto-aim weight. Without
    /// move input it uses the idle align speed, and with a target it uses the auto-aim blend.
    /// </summary>
    protected virtual void UpdateRotationCombat()
    {
        m_activeMotor.Rotate(Animator.deltaRotation);

        if (!m_playerController.IsControllable)
        {
            return;
        }

        var yRotation = Quaternion.Euler(Vector3.up * m_mainCamera.transform.eulerAngles.y);
        var desiredCameraRotation = yRotation;
        var currentRotation = m_rootTransform.rotation;
        var desiredRotation = m_rootTransform.rotation;
        var autoAimWeight = Animator.GetFloat("AutoAimWeight");
        var hasMoveInput = !Mathf.Approximately(InputManager.GetAxis("Horizontal"), 0) || !Mathf.Approximately(InputManager.GetAxis("Vertical"), 0);

        // The camera stays behind the player and stops free rotation only while aiming at a target
        // with positive weight and after the auto-aim delay.
        m_mainCamera.stayBehindTarget = AllowCameraAutoAim && autoAimWeight > 0 && Target != null;
        m_mainCamera.allowRotation = !m_mainCamera.stayBehindTarget;

        if (hasMoveInput || autoAimWeight > 0)
        {
            desiredRotation = Quaternion.Lerp(currentRotation, yRotation, m_turnSpeedInCombat * TimeManager.deltaTime);
        }

        if (!hasMoveInput && autoAimWeight > 0)
        {
            desiredRotation = Quaternion.Lerp(currentRotation, yRotation, m_turnSpeedAlignAttackInIdle * TimeManager.deltaTime);
        }

        if (Target != null)
        {
            var currentPosition = m_rootTransform.position;
            var targetPosition = Target.position;
            targetPosition.y = currentPosition.y;
            var directionToTarget = targetPosition - currentPosition;

            if (autoAimWeight > 0)
            {
                desiredCameraRotation = Quaternion.LookRotation(directionToTarget.normalized);
                // Turn speed blends with the weight. Example: combat speed 5, auto-aim speed 15
                // and weight 0.5 give 10.
                var autoAimTurnSpeed = Mathf.Lerp(m_turnSpeedInCombat, m_turnSpeedAutoAim, autoAimWeight);
                // The goal rotation lies between the camera yaw and the direction to the target,
                // weighted by AutoAimWeight.
                var turnInput = Quaternion.Lerp(yRotation, desiredCameraRotation, autoAimWeight);
                desiredRotation = Quaternion.Lerp(currentRotation, turnInput, autoAimTurnSpeed * TimeManager.deltaTime);
            }
        }

        m_rootTransform.rotation = desiredRotation;
    }

    /// <summary>
    /// Copies the horse animator's movement parameters into the rider's each frame so both play
    /// matching clips. Swim entry and exit are triggered only when the horse's swim state and the
    /// rider's Horse_IsSwimming differ.
    /// </summary>
    protected virtual void UpdateAnimatorHorseRiding()
    {
        if (m_isOnHorse)
        {
            var isHorseSwimming = Animator.GetBool("Horse_IsSwimming");
            if (m_horseController.IsSwimming && !isHorseSwimming)
            {
                AnimSetTrigger("Horse_EnterSwimming");
            }
            if (isHorseSwimming && !m_horseController.IsSwimming)
            {
                AnimSetTrigger("Horse_EnterExploration");
            }

            Animator.SetBool("Horse_IsJumping", m_horseController.Animator.GetBool("Horse_IsJumping"));
            Animator.SetBool("Horse_ShouldMove", m_horseController.Animator.GetBool("Horse_ShouldMove"));
            Animator.SetBool("Horse_ShouldMoveForward", m_horseController.Animator.GetBool("Horse_ShouldMoveForward"));
            Animator.SetBool("Horse_ShouldMoveBackward", m_horseController.Animator.GetBool("Horse_ShouldMoveBackward"));
            Animator.SetBool("Horse_ShouldTurn", m_horseController.Animator.GetBool("Horse_ShouldTurn"));
            Animator.SetBool("Horse_ForceEndGallop", m_horseController.Animator.GetBool("Horse_ForceEndGallop"));
            Animator.SetBool("Horse_IsGalloping", m_horseController.Animator.GetBool("Horse_IsGalloping"));
            Animator.SetBool("Horse_IsTrotting", m_horseController.Animator.GetBool("Horse_IsTrotting"));
            Animator.SetInteger("Horse_IdleBlend", m_horseController.Animator.GetInteger("Horse_IdleBlend"));
            Animator.SetFloat("Horse_MoveVertical", m_horseController.Animator.GetFloat("Horse_MoveVertical"));
            Animator.SetFloat("Horse_MoveHorizontal", m_horseController.Animator.GetFloat("Horse_MoveHorizontal"));

            // Dismounting is refused in combat and while the horse swims.
            if (InputManager.GetButtonDown("DismountHorse") && !m_playerController.IsInCombat && !m_horseController.IsSwimming)
            {
                OnDismountHorse();
            }
        }

        // The on-foot move axes are zeroed every frame in this state, even when m_isOnHorse is
        // false.
        Animator.SetFloat("MoveHorizontal", 0.0f);
        Animator.SetFloat("MoveVertical", 0.0f);
    }

    /// <summary>
    /// Moves the transform directly instead of through a motor, as the root is parented to the
    /// horse while riding.
    /// </summary>
    protected virtual void UpdatePositionHorseRiding()
    {
        m_rootTransform.position += Animator.deltaPosition;
    }

    protected virtual void UpdateRotationHorseRiding()
    {
        m_rootTransform.rotation *= Animator.deltaRotation;
    }

    /// <summary>
    /// Computes the swim inputs and writes them to the animator. Dive needs the Dive button, no
    /// ground contact and a stabilised swim motor.
    /// </summary>
    protected virtual void UpdateAnimatorSwimming()
    {
        float horizontalRaw = InputManager.GetAxisRaw("Horizontal");
        float verticalRaw = InputManager.GetAxisRaw("Vertical");

        var inputMagnitude = Mathf.Sqrt(horizontalRaw * horizontalRaw + verticalRaw * verticalRaw);
        var isStable = m_swimMotor.IsStabilised;
        var shouldDive = InputManager.GetButton("Dive") && !m_activeMotor.IsGrounded && isStable;
        // Swimming up is offered only in a water volume, when the root is at least 0.1 below the swim
        // surface. This keeps the input from jittering right at the surface.
        var shouldSwimUp = InputManager.GetButton("SwimUp") && isStable && m_waterVolume != null && RootTransform.position.y < (m_waterVolume.WaterLevel - m_startSwimDepth - 0.1f);
        CheckIfSubmerged();

        if (!PlayerController.IsControllable)
        {
            horizontalRaw = verticalRaw = 0.0f;
        }

        // The climb prompt shows only while an anchor is touched and the swimmer is stabilised;
        // Swim_GrabEdge also needs Climb pressed this frame.
        UIInterface.Instance.ToggleClimbPrompt(m_canMountPlatformFromWater && isStable);

        m_swimIKController.IsEnabled = AllowSwimIK;
        // Eases toward the animator's speed scale at a factor of 5 per second so speed changes do
        // not jump.
        m_swimSpeedScale = Mathf.Lerp(m_swimSpeedScale, Animator.GetFloat("Swim_SpeedScale"), 5.0f * TimeManager.deltaTime);

        Animator.SetFloat("InputMagnitude", inputMagnitude);
        Animator.SetBool("Swim_Dive", shouldDive);
        Animator.SetBool("Swim_SwimUp", shouldSwimUp);
        Animator.SetBool("Swim_IsStabilised", isStable);
        Animator.SetBool("Swim_GrabEdge", m_canMountPlatformFromWater && isStable && InputManager.GetButtonDown("Climb"));
    }

    /// <summary>
    /// The animator's flags choose one of three moves: diving down, swimming up, or normal swimming
    /// with optional vertical steering by camera pitch.
    /// </summary>
    protected virtual void UpdatePositionSwimming()
    {
        float horizontalRaw = InputManager.GetAxisRaw("Horizontal");
        float verticalRaw = InputManager.GetAxisRaw("Vertical");

        bool shouldRotateCharacter = Mathf.Sqrt(horizontalRaw * horizontalRaw + verticalRaw * verticalRaw) > 0.2f;
        var isSwimmingUp = Animator.GetBool("Swim_IsSwimmingUp");
        var isDiving = Animator.GetBool("Swim_IsDiving");

        if (isDiving)
        {
            var startY = RootTransform.position.y;
            m_activeMotor.MoveSimple(Animator.deltaPosition * m_swimSpeedScale);
            // The desired depth drops by the vertical distance actually moved, so depth holding
            // keeps the new depth after the dive.
            m_swimMotor.DesiredDepth -= Mathf.Abs(RootTransform.position.y - startY);
        }
        else if (isSwimmingUp && m_waterVolume != null)
        {
            float swimUp = m_swimUpSpeed * TimeManager.deltaTime;
            var surface = m_waterVolume.WaterLevel - m_startSwimDepth;
            // Clamped so the rise cannot pass the swim surface. Example: speed 2 and deltaTime
            // 0.02 give 0.04, but a swimmer 0.01 below the surface rises only 0.01.
            swimUp = Mathf.Min(swimUp, Mathf.Abs(surface - RootTransform.position.y));
            m_activeMotor.MoveSimple(swimUp * Vector3.up);
            // Recording the current height as the desired depth keeps the swim motor from pulling
            // the swimmer back to the old depth.
            m_swimMotor.DesiredDepth = RootTransform.position.y;
        }
        else
        {
            if (shouldRotateCharacter)
            {
                // A camera InputRotation.y above 30 sinks the swimmer, but only where AllowSwimIK
                // holds; below -20 raises them toward the surface, clamped the same way as
                // swimming up.
                if (m_mainCamera.InputRotation.y > 30.0f)
                {
                    if (AllowSwimIK)
                    {
                        float swimUp = m_swimUpSpeed * TimeManager.deltaTime;
                        m_activeMotor.MoveSimple(-swimUp * Vector3.up);
                        m_swimMotor.DesiredDepth = RootTransform.position.y;
                    }
                }
                else if (m_mainCamera.InputRotation.y < -20.0f && m_waterVolume != null)
                {
                    var surface = m_waterVolume.WaterLevel - m_startSwimDepth;
                    if (RootTransform.position.y < surface)
                    {
                        float swimUp = m_swimUpSpeed * TimeManager.deltaTime;
                        swimUp = Mathf.Min(swimUp, Mathf.Abs(surface - RootTransform.position.y));
                        m_activeMotor.MoveSimple(swimUp * Vector3.up);
                        m_swimMotor.DesiredDepth = RootTransform.position.y;
                    }
                }
            }
            // Horizontal root motion is applied in every normal-swim case, after any vertical
            // step.
            m_activeMotor.Move(Animator.deltaPosition * m_swimSpeedScale);
        }
    }

    /// <summary>
    /// Same camera-relative turning as exploration, but blocked while diving or climbing so those
    /// animations keep their own facing.
    /// </summary>
    protected virtual void UpdateRotationSwimming()
    {
        m_activeMotor.Rotate(Animator.deltaRotation);

        if (!m_playerController.IsControllable)
        {
            return;
        }

        float horizontalAxis = InputManager.GetAxis("Horizontal");
        float verticalAxis = InputManager.GetAxis("Vertical");
        float horizontalRaw = InputManager.GetAxisRaw("Horizontal");
        float verticalRaw = InputManager.GetAxisRaw("Vertical");
        bool shouldRotateCharacter = Mathf.Sqrt(horizontalRaw * horizontalRaw + verticalRaw * verticalRaw) > 0.2f;
        var isDiving = Animator.GetBool("Swim_IsDiving");
        var isClimbing = Animator.GetBool("Swim_IsClimbing");

        if (shouldRotateCharacter && !isDiving && !isClimbing)
        {
            Vector3 orientation = m_mainCamera.transform.forward * verticalAxis + m_mainCamera.transform.right * horizontalAxis;
            orientation.y = 0;

            Quaternion lookRotation = Quaternion.LookRotation(orientation);
            m_rootTransform.rotation = Quaternion.Lerp(m_rootTransform.rotation, lookRotation, m_turnSpeedInExploration * TimeManager.deltaTime);
        }
    }

    protected virtual void UpdateAnimatorDiving()
    {
    }

    protected virtual void UpdatePositionDiving()
    {
        m_activeMotor.Move(Animator.deltaPosition);
    }

    protected virtual void UpdateRotationDiving()
    {
        m_activeMotor.Rotate(Animator.deltaRotation);
    }

    /// <summary>
    /// Sets the state and swaps motors. Swimming uses the swim motor with depth correction, Diving
    /// uses it without, and every other state, None included, uses the land motor. The land motor
    /// gets a forced grounding check on each such call, even if it was already active.
    /// </summary>
    private void ChangeState(PlayerState state)
    {
        m_state = state;

        if (state == PlayerState.Swimming)
        {
            ChangeToSwimMotor();
            m_swimMotor.EnableDepthCorrection();
        }
        else if (state == PlayerState.Diving)
        {
            ChangeToSwimMotor();
            m_swimMotor.DisableDepthCorrection();
        }
        else
        {
            ChangeToLandMotor();
        }

        if (m_activeMotor is PlayerLandMotor)
        {
            m_landMotor.ForcedGroundingCheck();
        }
    }

    /// <summary>
    /// Does nothing when the land motor is already active; otherwise the old motor's OnExit runs
    /// before the new motor's OnEnter.
    /// </summary>
    private void ChangeToLandMotor()
    {
        if (m_activeMotor != m_landMotor)
        {
            if (m_activeMotor != null)
            {
                m_activeMotor.OnExit();
            }

            m_activeMotor = m_landMotor;
            m_activeMotor.OnEnter();
        }
    }

    private void ChangeToSwimMotor()
    {
        if (m_activeMotor != m_swimMotor)
        {
            if (m_activeMotor != null)
            {
                m_activeMotor.OnExit();
            }

            m_activeMotor = m_swimMotor;
            m_activeMotor.OnEnter();
        }
    }

    protected void ResetSyncedHit()
    {
        m_syncedHitID = -1;
    }

    /// <summary>
    /// Casts from 0.1 above the root so a root sitting on the ground still hits, then removes that
    /// offset. Example: a hit at 0.6 returns 0.5; no hit returns m_groundCheckDistance.
    /// </summary>
    protected float CheckFallDistance()
    {
        RaycastHit hit;
        if(Physics.Raycast(RootTransform.position + (Vector3.up * 0.1f), Vector2.down, out hit, m_groundCheckDistance, m_groundMask))
        {
            return hit.distance - 0.1f;
        }
        return m_groundCheckDistance;
    }

    /// <summary>
    /// Fires OnUnderwaterEnter and OnUnderwaterExit once per change, using m_isUnderwater as the
    /// latch. Entering also needs the swim motor to be stabilised, and leaving the volume always
    /// counts as an exit.
    /// </summary>
    private void CheckIfSubmerged()
    {
        if (m_waterVolume != null)
        {
            var surface = m_waterVolume.WaterLevel - m_startSubmergeDepth;
            if (RootTransform.position.y <= surface && !m_isUnderwater && m_swimMotor.IsStabilised)
            {
                m_playerController.OnUnderwaterEnter();
                m_isUnderwater = true;
            }
            else if (RootTransform.position.y > surface && m_isUnderwater)
            {
                m_playerController.OnUnderwaterExit();
                m_isUnderwater = false;
            }
        }
        else if(m_isUnderwater)
        {
            m_playerController.OnUnderwaterExit();
            m_isUnderwater = false;
        }

    }

    /// <summary>
    /// Set for one second after a cast starts, blocking further CastSkill calls.
    /// </summary>
    private bool casting;
    
    /// <summary>
    /// Starts a skill only if no cast is running, the index names a skill, and the skill has a
    /// rank. Energy is checked before the weapon, so a skill lacking both reports only energy. If
    /// CanUse is false, nothing is shown. The skill is stored in castingSkill and used later by
    /// OnSkillAnimationStart.
    /// </summary>
    protected void CastSkill(int index)
    {
        if (casting || m_animator.GetBool("IsCastingSkill"))
            return;

        if (index >= 0 && index < m_playerClass.skills.Length && m_playerClass.skills[index] != null)
        {
            var skill = m_playerClass.skills[index];
            if (skill.CurrentRank != null)
            {
                var canCast = skill.HasEnoughEnergy(m_playerCharacter);

                var correctWeapon = skill.HasRightWeapon(PlayerClass);

                if (canCast && correctWeapon)
                {
                    if (skill.CanUse(m_playerCharacter))
                    {
                        m_animator.SetInteger("SkillID", skill.AnimationID);
                        m_animator.SetTrigger("CastSkill");
                        m_playerClass.castingSkill = skill;

                        StartCoroutine(InputCooldown());
                    }
                }
                else if (!canCast)
                {
                    UIInterface.Instance.PushNotification("You don't have enough energy for the {0} skill.", skill.Name);
                }
                else
                {
                    UIInterface.Instance.PushNotification("You can't use the {0} skill with the equipped weapon.", skill.Name);
                }
            }
        }
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so the one-second block lasts longer when time is slowed.
    /// </summary>
    private IEnumerator InputCooldown()
    { 
        casting = true;
        yield return new WaitForSeconds(1);
        casting = false;
    }

    /// <summary>
    /// Calls the skill's Use and keeps the returned instance, so OnExecuteSkill and
    /// OnSkillAnimationEnd can call back into it.
    /// </summary>
    private void OnSkillAnimationStart()
    {
        var skill = m_playerClass.castingSkill;
        if (skill != null)
        {
            m_playerClass.castingSkillInstance = skill.Use(m_playerCharacter);
            if (m_playerClass.castingSkillInstance != null)
            {
                m_playerClass.castingSkillInstance.OnAnimationStart();
            }
        }
    }

    /// <summary>
    /// Clears castingSkill even when no instance was made, so a failed Use does not leave a stale
    /// skill.
    /// </summary>
    private void OnSkillAnimationEnd()
    {
        m_playerClass.castingSkill = null;

        if (m_playerClass.castingSkillInstance != null)
        {
            m_playerClass.castingSkillInstance.OnAnimationEnd();
            m_playerClass.castingSkillInstance = null;
        }
    }

    private void OnExecuteSkill()
    {
        if (m_playerClass.castingSkillInstance != null)
        {
            m_playerClass.castingSkillInstance.OnExecute();
        }
    }

    /// <summary>
    /// The stance flag and the state change together here and in OnCombatStanceExit, and
    /// OnResetCombatState rebuilds the state from that flag.
    /// </summary>
    private void OnCombatStanceEnter()
    {
        m_playerController.IsInCombatStance = true;
        ChangeState(PlayerState.Combat);
    }

    private void OnCombatStanceExit()
    {
        m_playerController.IsInCombatStance = false;
        ChangeState(PlayerState.Exploration);
    }

    protected virtual void OnJump()
    {
        Animator.SetBool("IsJumping", true);
        m_landMotor.Jump();
    }

    /// <summary>
    /// In combat the weapon and shield models move to their mount slots before the dive. Pending
    /// state triggers are cleared and the state becomes Diving at once.
    /// </summary>
    protected virtual void OnJumpDive()
    {
        if (m_state == PlayerState.Combat)
        {
            m_playerController.MoveShieldModelInMountSlot(m_playerClass);
            m_playerController.MoveWeaponModelInMountSlot(m_playerClass);
        }

        ResetStateTriggers();
        ChangeState(PlayerState.Diving);
    }

    protected virtual void OnDivingStart()
    {
        IsDiving = true;
    }

    protected virtual void OnDivingEnd()
    {
        IsDiving = false;
    }

    protected virtual void OnClimbedOutOfWater()
    {
        RootTransform.gameObject.SendMessage("OnPlayerClimbOutOfWater", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Clears the jump-dive flag before raising the event, so only a call to OnAcknowledgeJumpDive
    /// made while the event is raised picks JumpDive. The flag is cleared again afterwards so it
    /// does not carry into the next jump.
    /// </summary>
    protected void Jump()
    {
        m_canDoJumpDive = false;
        m_playerController.RaiseJumpWillBeginEvent();
        if(m_canDoJumpDive)
        { 
            AnimSetTrigger("JumpDive");
        }
        else
        {
            AnimSetTrigger("Jump");
        }
        m_canDoJumpDive = false;
    }

    protected virtual void OnQuickSwapWeapons()
    {
        if (m_playerController.CanSwapWeapons)
        {
            if (m_state == PlayerState.Combat)
            {
                AnimSetTrigger("SwapWeapons");
            }
            else
            {
                OnReadyToSwapWeapons();
            }
        }
    }

    protected virtual void OnReadyToSwapWeapons()
    {
        PlayerController.QuickSwapWeapons();
    }

    /// <summary>
    /// The stored ID is used by the next staggering hit and then cleared.
    /// </summary>
    public virtual void OnSynchroniseWithOpponentAttack(string clipID)
    {
        if (m_attackToHitLookup != null)
        {
            m_syncedHitID = m_attackToHitLookup.Lookup(clipID, -1);
        }
    }

    /// <summary>
    /// Dodging or casting ignores the hit and drops any synced ID. A staggering hit uses the synced
    /// ID if there is one, else the direction. A dot of 0.9 or more plays the front hit (0). A dot
    /// of -0.5 or more plays side hit 1 for local x of 0 or more (Mathf.Sign gives 1 at 0), else 2.
    /// Hits from further behind play no animation.
    /// </summary>
    public virtual void OnHitByAttack(AttackHitInfo hitInfo)
    {
        if (Animator.GetBool("IsDodging") || Animator.GetBool("IsCastingSkill"))
        {
            m_syncedHitID = -1;
            return;
        }
        if (hitInfo.canStagger)
        {
            if (m_syncedHitID >= 0)
            {
                Animator.SetInteger("HitID", m_syncedHitID);
                AnimSetTrigger("Hit");
            }
            else
            {
                var hitPosition = hitInfo.position;
                hitPosition.y = RootTransform.position.y;
                var directionToTarget = hitPosition - RootTransform.position;
                var dotValue = Vector3.Dot(directionToTarget.normalized, RootTransform.forward);
                if (dotValue >= 0.9f)
                {
                    Animator.SetInteger("HitID", 0);
                    AnimSetTrigger("Hit");
                }
                else if (dotValue >= -0.5f)
                {
                    var localHitPosition = RootTransform.InverseTransformPoint(hitPosition);
                    Animator.SetInteger("HitID", Mathf.Sign(localHitPosition.x) >= 0 ? 1 : 2);
                    AnimSetTrigger("Hit");
                }
            }

            m_syncedHitID = -1;
            Debug.Log("Attack staggered the player!");
        }
        else
        {
            Debug.Log("Attack didn't stagger the player!");
        }
    }

    public virtual void OnDeath()
    {
        AnimSetTrigger("Die");
    }

    protected virtual void OnPlayerTargetChanged()
    {

    }

    public virtual void OnPlayerClassChanged()
    {
        OnResetCombatState();
    }

    /// <summary>
    /// In combat and outside a swap animation, pending attack, skill and kick triggers are cleared
    /// and combat is reset, so no queued attack plays with the new weapon.
    /// </summary>
    public virtual void OnClassWeaponChanged(EquipableItem weapon)
    {
        if (Animator != null)
        {
            Animator.SetBool("IsWeaponEquipped", IsWeaponEquipped);
            if (m_state == PlayerState.Combat && !Animator.GetBool("IsSwappingWeapon"))
            {
                AnimResetTrigger("Attack");
                AnimResetTrigger("CastSkill");
                AnimResetTrigger("Kick");

                Animator.SetBool("IsAttacking", false);
                AnimSetTrigger("ResetCombat");
            }
        }
    }

    /// <summary>
    /// On a horse the player dismounts first; on foot the weapon is drawn unless the player is
    /// already in combat stance.
    /// </summary>
    public virtual void OnEnterCombat()
    {
        if (m_state == PlayerState.HorseRiding)
        {
            OnDismountHorse();
        }
        else if (!PlayerController.IsInCombatStance)
        {
            UnsheatheWeapon();
        }
    }

    public virtual void OnExitCombat()
    {
    }

    /// <summary>
    /// Rebuilds the state from the stance flag, then restarts the matching animator branch.
    /// </summary>
    public virtual void OnResetCombatState()
    {
        if (PlayerController.IsInCombatStance)
        {
            ChangeState(PlayerState.Combat);
        }
        else
        {
            ChangeState(PlayerState.Exploration);
        }

        if (Animator != null)
        {
            Animator.SetBool("IsWeaponEquipped", IsWeaponEquipped);
            if (m_state == PlayerState.Combat)
            {
                AnimSetTrigger("ResetCombat");
            }
            else
            {
                AnimSetTrigger("ResetExploration");
            }
        }
    }

    /// <summary>
    /// Mounts at once with no mounting animation. It parents the root to the rider link, sets the
    /// horse to exploration unless it is swimming, and points the camera at the horse's look-at
    /// target.
    /// </summary>
    public virtual void OnForceMountHorse(HorseController horseController)
    {
        m_horseController = horseController;
        ChangeState(PlayerState.HorseRiding);
        m_rootTransform.SetParent(m_horseController.RiderLink, true);
        m_rootTransform.localPosition = Vector3.zero;
        m_rootTransform.localRotation = Quaternion.identity;
        m_horseController.DisableMountTriggers();

        if (!m_horseController.IsSwimming)
        {
            m_horseController.ChangeState(HorseState.Exploration);
        }
        m_playerController.RaiseHorseMountedEvent();
        m_isOnHorse = true;

        m_horseController.TargetLookAt.position = m_playerController.TargetLookAt.position;
        m_mainCamera.target = m_horseController.TargetLookAt;

        if (Animator != null)
        {
            AnimSetTrigger("ResetHorseRiding");
        }
    }

    /// <summary>
    /// Starts the animated mount. The mounting side goes to the animator, and the parenting happens
    /// later in OnHorseMountingStart.
    /// </summary>
    public void OnMountHorse(HorseController horseController)
    {
        m_horseController = horseController;
        m_animator.SetInteger("Horse_MountingSide", (int)m_horseController.MountingDirection);
        SetStateTrigger("EnterHorseRiding");
    }

    public void OnDismountHorse()
    {
        SetStateTrigger("EnterExploration");
    }

    private void OnHorseMountingStart()
    {
        ChangeState(PlayerState.HorseRiding);
        // Keeps the world pose while parenting, then snaps the root onto the mount spot.
        m_rootTransform.SetParent(m_horseController.MountSpot, true);
        m_rootTransform.localPosition = Vector3.zero;
        m_rootTransform.localRotation = Quaternion.identity;
        m_horseController.DisableMountTriggers();
        m_horseController.ChangeState(HorseState.Mounting);
    }

    /// <summary>
    /// The 0.3-second wait uses scaled time; the camera switches to the horse's look-at point only
    /// after it.
    /// </summary>
    private IEnumerator OnHorseMounted()
    {
        yield return new WaitForSeconds(0.3f);

        m_horseController.ChangeState(HorseState.Exploration);
        m_playerController.RaiseHorseMountedEvent();
        m_isOnHorse = true;

        m_horseController.TargetLookAt.position = m_playerController.TargetLookAt.position;
        m_mainCamera.target = m_horseController.TargetLookAt;
    }

    private void OnHorseDismountingStart()
    {
        m_mainCamera.target = m_playerController.TargetLookAt;
        m_horseController.ChangeState(HorseState.Dismounting);
    }

    /// <summary>
    /// Unparents the player and hands the horse back to idle with its mount triggers on.
    /// m_horseController is null afterwards, and UpdateAnimatorHorseRiding is guarded by
    /// m_isOnHorse, which is cleared here too.
    /// </summary>
    private void OnHorseDismounted()
    {
        m_rootTransform.parent = null;
        m_horseController.ChangeState(HorseState.Idle);
        m_horseController.EnableMountTriggers();
        m_horseController = null;
        ChangeState(PlayerState.Exploration);
        m_playerController.RaiseHorseDismountedEvent();
        m_isOnHorse = false;
    }

    /// <summary>
    /// Looks up the saved water volume by unique ID. If no registry is found, m_waterVolume keeps
    /// its previous value. With no volume it logs an error and does not enter swimming.
    /// </summary>
    public virtual void OnRestoreSwimState(PlayerSwimmingSaveData saveData)
    {
        UniqueIDRegistry registry = UniqueIDRegistry.Find();
        if (registry != null)
        {
            var volumeID = registry.GetByID(saveData.waterVolumeID);
            m_waterVolume = volumeID.GetComponent<WaterVolume>();
        }

        if (m_waterVolume == null)
        {
            Debug.LogError("Could not identity water volume when loading player data.");
            return;
        }

        m_swimMotor.DesiredDepth = saveData.desiredDepth;
        SetStateTrigger("EnterSwimming");
    }

    /// <summary>
    /// Returns data only while Swimming and only if the volume has a UniqueID; in every other
    /// state, Diving included, it returns null.
    /// </summary>
    public PlayerSwimmingSaveData GetSwimmingSaveData()
    {
        if (m_state == PlayerState.Swimming)
        {
            var volumeID = m_waterVolume.GetComponent<UniqueID>();
            if (volumeID != null)
            {
                return new PlayerSwimmingSaveData
                {
                    desiredDepth = m_swimMotor.DesiredDepth,
                    waterVolumeID = volumeID.ID
                };
            }
            else
            {
                Debug.LogError("Water volume game-object must have a UniqueID component.", m_waterVolume);
            }
        }
        return null;
    }

    /// <summary>
    /// Entering water in combat cancels the projectile, mounts the weapon and leaves combat stance,
    /// then sets None so no state branch runs until swimming starts. The surface becomes the
    /// desired depth. Outside Diving, swimming is triggered and an airborne player entering their
    /// first volume is pushed down.
    /// </summary>
    public virtual void OnDeepWaterEnter(WaterVolume volume)
    {
        if (!m_playerController.IsFullyInitialized)
        {
            return;
        }

        if (m_state == PlayerState.Combat)
        {
            m_playerController.OnCancelProjectile();
            m_playerController.OnPutWeaponInMountSlot();
            OnCombatStanceExit();
            ChangeState(PlayerState.None);
        }

        var surface = volume.WaterLevel - m_startSwimDepth;
        // Read before m_waterVolume is replaced, so it is true only when the player was already in
        // a volume.
        var hasSwimmingBegun = m_waterVolume != null;
        m_swimMotor.DesiredDepth = surface;
        m_waterVolume = volume;
        if (m_state != PlayerState.Diving)
        {
            if (!m_landMotor.IsGrounded && !hasSwimmingBegun)
            {
                m_swimMotor.PushDown();
            }
            SetStateTrigger("EnterSwimming");
        }
    }

    /// <summary>
    /// Clears the volume at once; the state returns to Exploration only when OnStopSwimming runs.
    /// </summary>
    public virtual void OnDeepWaterExit(WaterVolume volume)
    {
        if (!m_playerController.IsFullyInitialized)
        {
            return;
        }

        m_waterVolume = null;
        SetStateTrigger("EnterExploration");
    }

    /// <summary>
    /// Swimming hides the player from AI and turns on swim IK; OnStopSwimming undoes both.
    /// </summary>
    private void OnStartSwimming()
    {
        ChangeState(PlayerState.Swimming);
        m_playerController.SetAIVisibility(false);
        m_playerController.RaiseSwimStartedEvent();
        m_swimIKController.Enable();
    }

    private void OnStopSwimming()
    {
        ChangeState(PlayerState.Exploration);
        m_playerController.SetAIVisibility(true);
        m_playerController.RaiseSwimEndedEvent();
        m_swimIKController.Disable();
    }

    /// <summary>
    /// Depth correction and collision are switched off so the climb animation can lift the player
    /// out of the water.
    /// </summary>
    private void OnBeginClimbPlatformFromWater()
    {
        m_platformAnchor.OnMountBegin();
        m_swimMotor.DisableDepthCorrection();
        m_swimMotor.UseNoCollsionMovement = true;
    }

    /// <summary>
    /// Faces the anchor's grab angle, then moves along local up and forward so the hands' midpoint
    /// meets the grab edge. Example: anchor at local (0.3, 1.8, 0.5) and hands at (0, 1.5, 0.4)
    /// give a move of (0, 0.3, 0.1), with no sideways shift.
    /// </summary>
    private void OnAlignPlayerWithPlatformAnchor()
    {
        m_rootTransform.forward = m_platformAnchor.GrabAngle;

        var handsPosition = GetHandsLocalPosition();
        var anchorPosition = m_rootTransform.InverseTransformPoint(m_platformAnchor.GrabEdge);
        m_rootTransform.Translate(0, anchorPosition.y - handsPosition.y, anchorPosition.z - handsPosition.z, Space.Self);
    }

    /// <summary>
    /// Midpoint of both hands in root space, with x zeroed so the alignment ignores sideways
    /// offset.
    /// </summary>
    private Vector3 GetHandsLocalPosition()
    {
        var localLeftHand = m_rootTransform.InverseTransformPoint(m_leftHand.position);
        var localRightHand = m_rootTransform.InverseTransformPoint(m_rightHand.position);
        var handsPosition = (localLeftHand + localRightHand) / 2.0f;
        handsPosition.x = 0;
        return handsPosition;
    }

    private void OnEndClimbPlatformFromWater()
    {
        m_swimMotor.UseNoCollsionMovement = false;
        m_canMountPlatformFromWater = false;
        m_platformAnchor.OnMountEnd();
    }

    /// <summary>
    /// Only the first anchor touched is kept; others are ignored until it is released.
    /// </summary>
    public void OnBeginTouchPlatformMountAnchor(PlatformMountAnchor anchor)
    {
        if (m_platformAnchor == null)
        {
            m_platformAnchor = anchor;
            m_canMountPlatformFromWater = true;
        }
    }

    /// <summary>
    /// Only the held anchor can release itself, and releasing it hides the climb prompt.
    /// </summary>
    public void OnEndTouchPlatformMountAnchor(PlatformMountAnchor anchor)
    {
        if (m_platformAnchor == anchor)
        {
            m_canMountPlatformFromWater = false;
            m_platformAnchor = null;
            UIInterface.Instance.ToggleClimbPrompt(false);
        }
    }

    public void OnAcknowledgeJumpDive()
    {
        m_canDoJumpDive = true;
    }

    public void SetGravityEnabled(bool enabled)
    {
        m_landMotor.SetGravityEnabled(enabled);
    }

    /// <summary>
    /// Most trigger changes in this class go through these two virtual methods, so a subclass can
    /// intercept them.
    /// </summary>
    protected virtual void AnimSetTrigger(string name)
    {
        Animator.SetTrigger(name);
    }

    protected virtual void AnimResetTrigger(string name)
    {
        Animator.ResetTrigger(name);
    }
}
