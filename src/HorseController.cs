using Beldavik.UI;
using TeamUtility.IO;
using UnityEngine;

/// <summary>
/// The player's horse. Standing free, it offers the player to mount it from the side the player
/// stands on (its mount triggers). Ridden, it turns the rider's movement input into its animator
/// parameters, whose root motion moves it. In deep water it swims at the surface.
/// </summary>
public class HorseController : MonoBehaviour, IIntractableItem
{
    /// <summary>
    /// The side of the horse the rider mounts from.
    /// </summary>
    public enum MountingSide
    {
        Left = 0,
        Right = 1
    }

    /// <summary>
    /// Where the rider sits once mounted.
    /// </summary>
    [SerializeField]
    private Transform m_riderLink;

    /// <summary>
    /// Where the rider stands to mount from the left side.
    /// </summary>
    [SerializeField]
    private Transform m_leftMountSpot;

    /// <summary>
    /// Where the rider stands to mount from the right side.
    /// </summary>
    [SerializeField]
    private Transform m_rightMountSpot;

    /// <summary>
    /// The point the camera follows while the horse is ridden.
    /// </summary>
    [SerializeField]
    private Transform m_targetLookAt;

    /// <summary>
    /// The trigger colliders that put the player within mounting range.
    /// </summary>
    [SerializeField]
    private Collider[] m_mountTriggers;

    /// <summary>
    /// Depth under the water surface at which the horse starts swimming; it then floats there.
    /// </summary>
    [SerializeField]
    private float m_startSwimDepth = 1.2f;

    /// <summary>
    /// Depth under the water surface above which the horse stops swimming (less than the start
    /// depth).
    /// </summary>
    [SerializeField]
    private float m_stopSwimDepth = 0.8f;

    /// <summary>
    /// Speed, in metres per second, at which the horse is kept on the ground.
    /// </summary>
    [SerializeField]
    private float m_groundingSpeed = 2f;

    private Animator m_animator;
    private CharacterController m_characterController;
    private PlayerController m_playerController;
    private WaterVolume m_waterVolume;
    private HorseState m_state;
    private MountingSide m_mountingDirection;
    private bool m_isSwimming;
    private bool m_isGalloping;
    private bool m_isInteractionTarget;

    public event System.Action SwimStarted;

    public event System.Action SwimEnded;

    public bool IsSwimming
    {
        get { return m_isSwimming; }
    }

    public HorseState State
    {
        get { return m_state; }
    }

    public Animator Animator
    {
        get { return m_animator; }
    }

    public Transform RiderLink
    {
        get { return m_riderLink; }
    }

    /// <summary>
    /// The mount spot on the side the rider mounts from.
    /// </summary>
    public Transform MountSpot
    {
        get { return m_mountingDirection == MountingSide.Left ? m_leftMountSpot : m_rightMountSpot; }
    }

    public Transform TargetLookAt
    {
        get { return m_targetLookAt; }
    }

    public MountingSide MountingDirection
    {
        get { return m_mountingDirection; }
    }

    void Awake()
    {
        m_animator = GetComponent<Animator>();
        if (m_animator == null)
        {
            m_animator = GetComponentInChildren<Animator>();
        }
        m_characterController = GetComponent<CharacterController>();
        m_state = HorseState.Idle;
        m_mountingDirection = MountingSide.Left;
        m_isSwimming = false;
        m_isGalloping = false;
    }

    void Start()
    {
        m_playerController = PlayerController.GetInstance();
    }

    void OnDestroy()
    {
        LeaveMountingRange();
    }

    void Update()
    {
        CheckWaterLevel();

        if (m_animator == null)
        {
            return;
        }

        if (m_state == HorseState.Exploration)
        {
            UpdateAnimatorRiding();
        }
        else
        {
            SetMoveParameters(0f, 0f);
        }
        m_animator.SetBool("Horse_IsSwimming", m_isSwimming);
    }

    void OnAnimatorMove()
    {
        if (TimeManager.IsPaused)
        {
            return;
        }

        Vector3 deltaPosition = m_animator.deltaPosition;
        if (m_isSwimming)
        {
            // A swimming horse floats at its swim depth; only the ground of a shore lifts it out.
            deltaPosition.y = (m_waterVolume.WaterLevel - m_startSwimDepth) - transform.position.y;
        }
        else if (m_characterController != null)
        {
            deltaPosition.y -= m_groundingSpeed * TimeManager.deltaTime;
        }

        if (m_characterController != null && m_characterController.enabled)
        {
            m_characterController.Move(deltaPosition);
        }
        else
        {
            transform.position += deltaPosition;
        }
        transform.rotation *= m_animator.deltaRotation;
    }

    public void ChangeState(HorseState state)
    {
        m_state = state;

        // Galloping is a ride's pace: any other state ends it.
        if (state != HorseState.Exploration)
        {
            m_isGalloping = false;
        }
    }

    public void EnableMountTriggers()
    {
        foreach (Collider trigger in m_mountTriggers)
        {
            if (trigger != null)
            {
                trigger.enabled = true;
            }
        }
    }

    /// <summary>
    /// Switches the mount triggers off, and takes the horse out of the player's mounting range.
    /// </summary>
    public void DisableMountTriggers()
    {
        foreach (Collider trigger in m_mountTriggers)
        {
            if (trigger != null)
            {
                trigger.enabled = false;
            }
        }
        LeaveMountingRange();
    }

    /// <summary>
    /// The player pressed Interact within mounting range.
    /// </summary>
    public void Interact()
    {
        if (m_state == HorseState.Idle && m_playerController != null && m_playerController.CanRideHorse)
        {
            LeaveMountingRange();
            m_playerController.MountHorse(this);
        }
    }

    public void OnWaterVolumeEnter(WaterVolume volume)
    {
        // Only the first volume entered is tracked, as for the player.
        if (m_waterVolume == null)
        {
            m_waterVolume = volume;
            BroadcastMessage("OnHorseEnterWater", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnWaterVolumeExit(WaterVolume volume)
    {
        if (m_waterVolume == volume)
        {
            if (m_isSwimming)
            {
                EndSwimming();
            }
            m_waterVolume = null;
            BroadcastMessage("OnHorseExitWater", SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (m_playerController == null || other.GetComponentInParent<PlayerController>() != m_playerController)
        {
            return;
        }

        if (m_state == HorseState.Idle && m_playerController.CanInteract && m_playerController.RegisterInteractionTarget(this))
        {
            m_isInteractionTarget = true;

            // The side is that of the player, seen from the horse.
            float side = transform.InverseTransformPoint(m_playerController.transform.position).x;
            m_mountingDirection = side < 0f ? MountingSide.Left : MountingSide.Right;

            if (UIInterface.Instance != null)
            {
                UIInterface.Instance.ShowInteractPrompt();
                UIInterface.Instance.SetInteractMessage("Mount");
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (m_playerController != null && other.GetComponentInParent<PlayerController>() == m_playerController)
        {
            LeaveMountingRange();
        }
    }

    private void LeaveMountingRange()
    {
        if (m_isInteractionTarget)
        {
            m_isInteractionTarget = false;
            if (m_playerController != null && m_playerController.UnregisterInteractionTarget(this) && UIInterface.Instance != null)
            {
                UIInterface.Instance.HideInteractPrompt();
            }
        }
    }

    /// <summary>
    /// Hysteresis as for the player: swimming starts below the water level minus the start depth
    /// and ends above the water level minus the stop depth.
    /// </summary>
    private void CheckWaterLevel()
    {
        if (m_waterVolume == null)
        {
            return;
        }

        float y = transform.position.y;
        if (m_isSwimming)
        {
            if (y >= m_waterVolume.WaterLevel - m_stopSwimDepth)
            {
                EndSwimming();
            }
        }
        else if (y <= m_waterVolume.WaterLevel - m_startSwimDepth)
        {
            m_isSwimming = true;
            m_isGalloping = false;
            if (SwimStarted != null)
            {
                SwimStarted();
            }
        }
    }

    private void EndSwimming()
    {
        m_isSwimming = false;
        if (SwimEnded != null)
        {
            SwimEnded();
        }
    }

    /// <summary>
    /// The rider's input drives the ride: Vertical moves forward or back, Horizontal turns, and
    /// HorseSpeedToggle switches between trot and gallop. Stopping or swimming ends a gallop.
    /// </summary>
    private void UpdateAnimatorRiding()
    {
        float horizontal = 0f;
        float vertical = 0f;
        if (m_playerController != null && m_playerController.IsControllable)
        {
            horizontal = InputManager.GetAxis("Horizontal");
            vertical = InputManager.GetAxis("Vertical");

            if (InputManager.GetButtonDown("HorseSpeedToggle"))
            {
                m_isGalloping = !m_isGalloping;
            }
        }

        bool forward = vertical > 0.1f;
        bool forceEndGallop = m_isGalloping && (!forward || m_isSwimming);
        if (forceEndGallop)
        {
            m_isGalloping = false;
        }

        SetMoveParameters(horizontal, vertical);
        m_animator.SetBool("Horse_ForceEndGallop", forceEndGallop);
        m_animator.SetBool("Horse_IsGalloping", m_isGalloping);
        m_animator.SetBool("Horse_IsTrotting", forward && !m_isGalloping);
    }

    private void SetMoveParameters(float horizontal, float vertical)
    {
        bool forward = vertical > 0.1f;
        bool backward = vertical < -0.1f;
        bool turn = Mathf.Abs(horizontal) > 0.1f;

        m_animator.SetFloat("Horse_MoveVertical", vertical);
        m_animator.SetFloat("Horse_MoveHorizontal", horizontal);
        m_animator.SetBool("Horse_ShouldMoveForward", forward);
        m_animator.SetBool("Horse_ShouldMoveBackward", backward);
        m_animator.SetBool("Horse_ShouldTurn", turn);
        m_animator.SetBool("Horse_ShouldMove", forward || backward || turn);

        if (m_state != HorseState.Exploration)
        {
            m_animator.SetBool("Horse_IsGalloping", false);
            m_animator.SetBool("Horse_IsTrotting", false);
            m_animator.SetBool("Horse_ForceEndGallop", false);
        }
    }
}
