using UnityEngine;

/// <summary>
/// This motor provides a simple, humanoid character controller with gravity
/// and jump support.
/// </summary>

public class HumanoidMotor : MonoBehaviour {
	#region Fields

	/// <summary>
	/// Jump speed is derived from this height and m_gravity, so both must be positive for a jump to
	/// rise.
	/// </summary>
	[SerializeField] float m_jumpHeight			= 0;	// configures max jump height
	[SerializeField] float m_gravity;					// acceleration
	[SerializeField] float m_terminalVelocity;			// max fall speed

	CharacterController m_characterController;

	Vector3 m_lastDeltaPosition;
	float m_verticalVelocity	= 0;
	bool m_isJumping			= false;
	bool m_allowGravity;

	[Range(0,1f)] [SerializeField] float m_gravityWeight	= 1f;

	#endregion

	#region Properties

	public bool IsJumping { get { return m_isJumping; } }
	/// <summary>
	/// With gravity disabled or no controller, the character always counts as grounded.
	/// </summary>
	public bool IsGrounded { 
		get {
			if ( !m_allowGravity ) return true;
			return m_characterController != null ? m_characterController.isGrounded : true;
		}
	}

	public CharacterController CharacterController { 
		get { return m_characterController; }
		set { m_characterController = value; }
	}

	public float GravityWeight {
		get { return m_gravityWeight; }
		set { m_gravityWeight = value; }
	}

	#endregion

	#region Event Handlers

	void Awake() {
		m_lastDeltaPosition = Vector3.zero;
		// A small downward speed keeps the controller pressed against the ground so isGrounded
		// stays true.
		m_verticalVelocity = -1f;
		m_isJumping = false;
		m_allowGravity = true;
	}

	void Start() {
		if ( m_characterController == null ) {
			m_characterController = GetComponent<CharacterController>();
		}

		ForcedGroundingCheck();
	}

	#endregion

	#region Public Interface

	/// <summary>Moves the character down one unit to force IsGrounded check.</summary>
	public void ForcedGroundingCheck() {
		if ( m_characterController != null && m_characterController.enabled ) {
			// A one-frame downward move lets CharacterController update isGrounded before the
			// first OnUpdate.
			m_characterController.Move(-Vector3.up * TimeManager.deltaTime);
		}
	}

	/// <summary>Handles the gravity/jump update.</summary>
	public void OnUpdate() {
		
		if ( m_characterController == null || !m_characterController.enabled ) return;

		// accumulate gravitational force downward to determine vertical velocity
		m_verticalVelocity -= m_gravity * TimeManager.deltaTime;

		// clamp to max downward speed
		if ( m_verticalVelocity < -m_terminalVelocity ) {
			m_verticalVelocity = -m_terminalVelocity;
		}

		if ( IsGrounded ) {
			// While grounded the accumulated fall speed is discarded, so a fall always starts
			// again from -1.
			m_verticalVelocity = -1f;
		}

		// The jump ends at the apex, once vertical speed is no longer upward.
		if ( m_isJumping && m_verticalVelocity <= 0f ) {
			m_isJumping = false;
		}

	}

	/// <summary>Handles the actual player movement in the world.</summary>
	/// <param name="deltaPosition">The delta position.</param>
	public void Move(Vector3 deltaPosition) {
		if ( m_characterController == null || !m_characterController.enabled ) return;

		float gravityWeight = m_allowGravity ? m_gravityWeight : 0f;

		// Horizontal motion is only refreshed on the ground or with gravity off, so the last
		// ground delta carries the character through the air.
		if ( (IsGrounded && !m_isJumping) || gravityWeight <= 0f ) {
			m_lastDeltaPosition = deltaPosition;
		}

		Vector3 newDelta = m_lastDeltaPosition;
		// gravityWeight 0 keeps the given vertical delta, 1 uses gravity fully; 0.5 with delta.y 0
		// and velocity -10 at 0.02 s gives -0.1.
		newDelta.y = Mathf.Lerp(m_lastDeltaPosition.y, m_verticalVelocity * TimeManager.deltaTime, gravityWeight);

		// Pushes down by at least the horizontal distance moved, so walking down a 45 degree slope
		// keeps contact instead of stepping off it.
		float stepOffset = Mathf.Max(m_characterController.stepOffset, new Vector3(newDelta.x, 0f, newDelta.z).magnitude);
		if ( IsGrounded && !m_isJumping && gravityWeight > 0f ) {
			newDelta -= stepOffset * Vector3.up;
		}

		m_characterController.Move(newDelta);
	}

	/// <summary>Handles the player rotation in the world.</summary>
	/// <param name="deltaRotation">The delta rotation.</param>
	public void Rotate(Quaternion deltaRotation) {
		if ( m_characterController != null && m_characterController.enabled ) {
			m_characterController.transform.rotation *= deltaRotation;
		}
	}

	/// <summary>Triggers the player jump.</summary>
	public void Jump() {
		if ( m_characterController == null || !m_characterController.enabled ) return;

		m_isJumping = true;
		m_verticalVelocity = GetJumpSpeed(m_jumpHeight);
	}

	/// <summary>Enables or disables the gravity effect on motion.</summary>
	/// <param name="enabled">If set to <c>true</c> enabled.</param>
	public void SetGravityEnabled(bool enabled) {
		m_allowGravity = enabled;
	}

	#endregion

	#region Private Methods

	private float GetJumpSpeed(float jumpHeight) {
		// From v^2 = 2gh: gravity 20 and height 2 give sqrt(80), about 8.94 units per second.
		return Mathf.Sqrt(2f * m_gravity * jumpHeight);
	}

	#endregion
}
