using UnityEngine;

/// <summary>
/// Motor for movement in water. The swimmer is held at a desired depth (a world height) by depth
/// correction; root motion only moves it across the water. A push down carries an entry from the
/// air under the surface before the correction brings it back.
/// </summary>
public class PlayerSwimmingMotor : MonoBehaviour, IPlayerMotor
{
    [SerializeField] private float m_colliderRadius = 0.4f;
    [SerializeField] private float m_colliderHeight = 1.2f;
    /// <summary>
    /// Speed, in metres per second, at which depth correction moves the swimmer to the desired depth.
    /// </summary>
    [SerializeField] private float m_depthCorrectionSpeed = 1.5f;
    /// <summary>
    /// Downward speed given by PushDown, in metres per second.
    /// </summary>
    [SerializeField] private float m_pushDownSpeed = 4f;
    /// <summary>
    /// How fast the water slows a push down, in metres per second per second.
    /// </summary>
    [SerializeField] private float m_pushDownDrag = 8f;
    /// <summary>
    /// Within this distance of the desired depth the swimmer counts as stabilised.
    /// </summary>
    [SerializeField] private float m_stabiliseDistance = 0.05f;

    private CharacterController m_characterController;
    private float m_desiredDepth;
    private float m_pushDownVelocity;
    private bool m_useDepthCorrection;
    private bool m_useNoCollisionMovement;
    private bool m_isStabilised;

    /// <summary>
    /// Swimmers never jump.
    /// </summary>
    public bool IsJumping
    {
        get { return false; }
    }

    /// <summary>
    /// True while the swimmer rests on the bottom.
    /// </summary>
    public bool IsGrounded
    {
        get { return m_characterController != null && m_characterController.enabled && m_characterController.isGrounded; }
    }

    public CharacterController CharacterController
    {
        get { return m_characterController; }
        set { m_characterController = value; }
    }

    /// <summary>
    /// The world height at which depth correction holds the swimmer's root.
    /// </summary>
    public float DesiredDepth
    {
        get { return m_desiredDepth; }
        set { m_desiredDepth = value; }
    }

    /// <summary>
    /// True once the swimmer has settled at the desired depth, with no push down left and depth
    /// correction on.
    /// </summary>
    public bool IsStabilised
    {
        get { return m_isStabilised; }
    }

    /// <summary>
    /// While set, moves are applied to the transform directly and pass through colliders, as a
    /// climb out of the water over a ledge needs.
    /// </summary>
    public bool UseNoCollsionMovement
    {
        get { return m_useNoCollisionMovement; }
        set { m_useNoCollisionMovement = value; }
    }

    void Awake()
    {
        m_useDepthCorrection = true;
        m_isStabilised = false;
        m_pushDownVelocity = 0f;
    }

    void Start()
    {
        if (m_characterController == null)
        {
            m_characterController = GetComponent<CharacterController>();
        }
    }

    public void EnableDepthCorrection()
    {
        m_useDepthCorrection = true;
    }

    public void DisableDepthCorrection()
    {
        m_useDepthCorrection = false;
        m_isStabilised = false;
    }

    /// <summary>
    /// Carries the swimmer down under the surface, as a fall into the water does.
    /// </summary>
    public void PushDown()
    {
        m_pushDownVelocity = m_pushDownSpeed;
        m_isStabilised = false;
    }

    public void OnEnter()
    {
        if (m_characterController != null)
        {
            m_characterController.enabled = true;
            m_characterController.radius = m_colliderRadius;
            m_characterController.height = m_colliderHeight;
        }
        m_isStabilised = false;
    }

    public void OnExit()
    {
        m_pushDownVelocity = 0f;
        m_isStabilised = false;
        m_useNoCollisionMovement = false;
        if (m_characterController != null)
        {
            m_characterController.enabled = false;
        }
    }

    public void OnUpdate()
    {
        if (m_characterController == null)
        {
            return;
        }

        Transform root = m_characterController.transform;
        float deltaTime = TimeManager.deltaTime;

        if (m_pushDownVelocity > 0f)
        {
            // The push carries the swimmer down and the water slows it; the desired depth is not
            // touched, so the correction brings the swimmer back up afterwards.
            Displace(-m_pushDownVelocity * deltaTime * Vector3.up);
            m_pushDownVelocity = Mathf.Max(0f, m_pushDownVelocity - m_pushDownDrag * deltaTime);

            // Reaching the bottom ends the push.
            if (IsGrounded)
            {
                m_pushDownVelocity = 0f;
            }
        }
        else if (m_useDepthCorrection)
        {
            float y = root.position.y;
            float step = Mathf.MoveTowards(y, m_desiredDepth, m_depthCorrectionSpeed * deltaTime) - y;
            if (step != 0f)
            {
                Displace(step * Vector3.up);
            }

            // The bottom stops a correction downwards: the swimmer then holds where it rests.
            if (step < 0f && IsGrounded && root.position.y > m_desiredDepth)
            {
                m_desiredDepth = root.position.y;
            }
        }

        m_isStabilised = m_useDepthCorrection
            && m_pushDownVelocity <= 0f
            && Mathf.Abs(root.position.y - m_desiredDepth) <= m_stabiliseDistance;
    }

    /// <summary>
    /// Moves across the water. While depth correction holds the depth, the vertical part of the
    /// delta is dropped; without it (a climb) the whole delta is applied.
    /// </summary>
    public void Move(Vector3 deltaPosition)
    {
        if (m_characterController == null)
        {
            return;
        }

        if (m_useDepthCorrection)
        {
            deltaPosition.y = 0f;
        }

        Displace(deltaPosition);
    }

    public void MoveSimple(Vector3 deltaPosition)
    {
        if (m_characterController != null)
        {
            Displace(deltaPosition);
        }
    }

    public void Rotate(Quaternion deltaRotation)
    {
        if (m_characterController != null)
        {
            m_characterController.transform.rotation *= deltaRotation;
        }
    }

    private void Displace(Vector3 deltaPosition)
    {
        // Without collisions, or with the controller switched off, the transform is moved directly.
        if (m_useNoCollisionMovement || !m_characterController.enabled)
        {
            m_characterController.transform.position += deltaPosition;
        }
        else
        {
            m_characterController.Move(deltaPosition);
        }
    }
}
