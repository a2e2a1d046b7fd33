using UnityEngine;

/// <summary>
/// This class copies the float value of the character animator's GravityWeight
/// parameter to the character's PlayerLandMotor. Having this logic separate in
/// its own class allows the Animator and Motors components to be on different 
/// objects if needed.
/// </summary>

public class GravityWeightAdapter : MonoBehaviour {
	#region Fields

	Animator m_animator = null;
	PlayerLandMotor m_motor = null;

	#endregion

	#region Event Handlers

	void Start() {
		m_animator = GetComponent<Animator>();
		m_motor = GetComponent<PlayerLandMotor>();
	}

	/// <summary>
	/// Re-fetches the Animator each frame until found, so an Animator added after Start still gets
	/// picked up.
	/// </summary>
	void Update() {
		if ( m_motor != null ) {
			if ( m_animator == null ) {
				m_animator = GetComponent<Animator>();
			}

			if ( m_animator != null ) {
				// The parameter name must match the Animator controller's float parameter exactly.
				m_motor.GravityWeight = m_animator.GetFloat("GravityWeight");
			}
		}
	}

	#endregion
}
