using UnityEngine;

/// <summary>
/// Controller dragon's particle effects.
/// </summary>
public class DragonParticleController : MonoBehaviour {

	/// <summary>
	/// Foot id
	/// </summary>
	private const int FRONT_LEFT_FOOT_ID = 0;
	private const int FRONT_RIGHT_FOOT_ID = 1;
	private const int BACK_LEFT_FOOT_ID = 2;
	private const int BACK_RIGHT_FOOT_ID = 3;


	/// <summary>
	/// Camera's shake profile.
	/// </summary>
	[SerializeField]
	private string m_cameraShakeProfile;

	/// <summary>
	/// Minimal speed to show effects.
	/// </summary>
	[SerializeField]
	private float m_minSpeedToShowEffects;

	/// <summary>
	/// Particle effect sockets.
	/// </summary>
	[SerializeField]
	private Transform[] m_particleEffectSockets;

	/// <summary>
	/// Particle effects.
	/// </summary>
	[SerializeField]
	private ParticleSystem[] m_particleEffects;


	// States
	private GameObject m_camera;
	private Animator m_animator;

	/// <summary>
	/// Raises the start event.
	/// </summary>
	void Start(){
		PlayerController player = PlayerController.GetInstance();
		this.m_camera = player.Camera;
		this.m_animator = GetComponentInChildren<Animator>();
	}

	/// <summary>
	/// Raises the dragon foot on ground event.
	/// </summary>
	void OnDragonFootOnGround(int foot){
		// Effects and shake only play while the animator's "MoveInput" is at least the threshold,
		// so idle steps stay quiet.
		float moveInput = m_animator.GetFloat("MoveInput");
		if(moveInput >= m_minSpeedToShowEffects){
			// The foot argument is a bit mask: bit 0 front left, 1 front right, 2 back left, 3
			// back right. Example: 5 (0b0101) plays effects 0 and 2.
			bool frontLeftFoot = (foot & (1 << FRONT_LEFT_FOOT_ID)) != 0;
			bool frontRightFoot = (foot & (1 << FRONT_RIGHT_FOOT_ID)) != 0;
			bool backLeftFoot = (foot & (1 << BACK_LEFT_FOOT_ID)) != 0;
			bool backRightFoot = (foot & (1 << BACK_RIGHT_FOOT_ID)) != 0;
			if(frontLeftFoot){
				PlayParticleEffect(FRONT_LEFT_FOOT_ID);
			}
			if(frontRightFoot){
				PlayParticleEffect(FRONT_RIGHT_FOOT_ID);
			}
			if(backLeftFoot){
				PlayParticleEffect(BACK_LEFT_FOOT_ID);
			}
			if(backRightFoot){
				PlayParticleEffect(BACK_RIGHT_FOOT_ID);
			}
			if(m_camera != null){
				// One shake per event no matter how many feet landed together.
				if(frontLeftFoot || frontRightFoot || backLeftFoot || backRightFoot){
					m_camera.SendMessage("OnCameraShake", this.m_cameraShakeProfile, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	/// <summary>
	/// Plaies the effect.
	/// </summary>
	/// <param name="footID">Foot ID.</param>
	void PlayParticleEffect(int footID){
		// Indices past either array are ignored, so both arrays must hold an entry per foot to
		// show every effect.
		if(footID < 0 || footID >= m_particleEffectSockets.Length || footID  >= m_particleEffects.Length){
			return;
		}

		// Get socket and particle effect
		Transform socket = m_particleEffectSockets[footID];
		ParticleSystem effect = m_particleEffects[footID];
		if(socket == null || effect == null){
			return;
		}

		// Stopping first restarts an effect that is still playing from the previous step.
		effect.Stop();
		// Detaching leaves the dust where the foot landed instead of dragging it with the moving
		// dragon.
		effect.transform.parent = null;
		effect.transform.position = socket.position;
		effect.transform.rotation = Quaternion.identity;

		// Start particle effect
		effect.Play();
	}
}
