/*
 * Ground motor around a CharacterController. OnEnter enables it and applies the collider size, and
 * OnExit disables it. OnUpdate integrates gravity into a vertical velocity that is clamped at
 * terminal velocity and pinned to -1 when grounded. Move blends that velocity into the supplied
 * delta by gravity weight, and Jump sets an upward velocity. Turning gravity off makes IsGrounded
 * report true and drops the blend weight to zero.
 */
using UnityEngine;

/**
 * Motor for movement on the ground.
 */
public class PlayerLandMotor : MonoBehaviour, IPlayerMotor 
{
    [SerializeField] private float m_colliderRadius;
    [SerializeField] private float m_colliderHeight;
    [SerializeField] private float m_jumpHeight;
    [SerializeField] private float m_gravity;
    [SerializeField] private float m_terminalVelocity;
    /// <summary>
    /// At 0, Move keeps the supplied vertical delta; at 1, it uses the gravity velocity alone.
    /// </summary>
    [Range(0, 1)]
    [SerializeField] private float m_gravityWeight = 1f;

    private CharacterController m_characterController;
    /// <summary>
    /// Horizontal delta reused while airborne, so jumps and falls carry the last grounded motion.
    /// </summary>
    private Vector3 m_lastDeltaPosition;
    private float m_verticalVelocity;
    private bool m_isJumping;
    private bool m_allowGravity;

    public bool IsJumping
    {
        get { return m_isJumping; }
    }

    public bool IsGrounded
    {
        get
        {
            // With gravity off, or with no controller, the motor always counts as grounded.
            if (!m_allowGravity)
            {
                return true;
            }

            return m_characterController != null ? m_characterController.isGrounded : true;
        }
    }
    
    public CharacterController CharacterController
    {
        get { return m_characterController; }
        set { m_characterController = value; }
    }

    public float GravityWeight 
    {
        get { return m_gravityWeight; }
        set { m_gravityWeight = value; }
    }

    void Awake()
    {
        m_lastDeltaPosition = Vector3.zero;
        // A small downward speed that keeps the controller pressed to the ground; OnUpdate resets
        // to it whenever grounded.
        m_verticalVelocity = -1f;
        m_isJumping = false;
        m_allowGravity = true;
    }

    void Start()
    {
        if (m_characterController == null)
        {
            m_characterController = GetComponent<CharacterController>();
        }

        ForcedGroundingCheck();
    }

    public void ForcedGroundingCheck()
    {
        // This check is done to force the character controller to be grounded when it's enabled
        if (m_characterController != null)
        {
            // Moves down by one frame's deltaTime in units, so the collision sets isGrounded.
            m_characterController.Move(-Vector3.up * TimeManager.deltaTime);
        }
    }

    public void OnEnter()
    {
        if (m_characterController != null)
        {
            m_characterController.enabled = true;
            m_characterController.radius = m_colliderRadius;
            m_characterController.height = m_colliderHeight;
        }
    }

    public void OnExit()
    {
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

        // Gravity
        m_verticalVelocity -= m_gravity * TimeManager.deltaTime;

        if (m_verticalVelocity < -m_terminalVelocity)
        {
            m_verticalVelocity = -m_terminalVelocity;
        }

        if (IsGrounded)
        {
            m_verticalVelocity = -1f;
        }

        // Reset jumping if we're going down or grounded
        if (m_isJumping && m_verticalVelocity <= 0f)
        {
            m_isJumping = false;
        }
    }

    public void Move(Vector3 deltaPosition)
    {
        if (m_characterController == null)
        {
            return;
        }

        float gravityWeight = m_allowGravity ? m_gravityWeight : 0f;

        // A new delta is only taken when grounded and not jumping, or when gravity has no weight.
        if ((IsGrounded && !m_isJumping) || gravityWeight <= 0f)
        {
            m_lastDeltaPosition = deltaPosition;
        }

        Vector3 finalDeltaPosition = m_lastDeltaPosition;
        // Example: weight 1, velocity -1 and deltaTime 0.02 give a y of -0.02; weight 0 keeps the
        // delta's own y.
        finalDeltaPosition.y = Mathf.Lerp(m_lastDeltaPosition.y, m_verticalVelocity * TimeManager.deltaTime, gravityWeight);

        // The extra downward push is the larger of stepOffset and the horizontal step, e.g. 0.3
        // against 0.1 gives 0.3, so the controller follows slopes and steps down.
        float relaxGroundingForce = Mathf.Max(m_characterController.stepOffset, new Vector3(finalDeltaPosition.x, 0f, finalDeltaPosition.z).magnitude);
        if (IsGrounded && !m_isJumping && gravityWeight > 0f)
        {
            finalDeltaPosition -= relaxGroundingForce * Vector3.up;
        }

        m_characterController.Move(finalDeltaPosition);
    }

    /// <summary>
    /// Bypasses gravity, kept momentum and grounding.
    /// </summary>
    public void MoveSimple(Vector3 deltaPosition)
    {
        if (m_characterController != null)
        {
            m_characterController.Move(deltaPosition);
        }
    }

    public void Rotate(Quaternion deltaRotation)
    {
        if (m_characterController != null)
        {
            // Multiplying on the right applies the rotation in the character's local frame.
            m_characterController.transform.rotation *= deltaRotation;
        }
    }

    public void Jump()
    {
        if (m_characterController != null)
        {
            m_isJumping = true;
            m_verticalVelocity = GetJumpSpeed(m_jumpHeight);
        }
    }

    public void SetGravityEnabled(bool enabled)
    {
        m_allowGravity = enabled;
    }

    float GetJumpSpeed(float jumpHeight)
    {
        // v = sqrt(2 g h) is the speed that reaches zero at height h under constant gravity; g 20
        // and h 1.5 give sqrt(60), about 7.75.
        return Mathf.Sqrt(2f * m_gravity * jumpHeight);
    }
}
