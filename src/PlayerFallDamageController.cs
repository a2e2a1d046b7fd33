/*
 * Measures the height the player drops between fall start and fall end. Unless the player lands in
 * water, it deals a curve value for that drop multiplied by max health.
 */
using UnityEngine;

public class PlayerFallDamageController : MonoBehaviour {

	[SerializeField] private AnimationCurve m_damagePerHeight;
	private PlayerController m_playerController;
	private PlayerCharacter m_playerCharacter;
	private float m_startHeight;
	

	private void Awake() {
		m_playerController = PlayerController.GetInstance();
		m_playerCharacter = m_playerController.Character;
		m_startHeight = 0.0f;
	}




	private void OnPlayerFallStart() {
		m_startHeight = transform.position.y;
	}

	private void OnPlayerFallEnd() {
		bool isInWater = ( m_playerController.WaterVolume != null );
		if ( !isInWater ) {
			// Example: falling from y 20 to y 8 gives a drop of 12. A curve value of 0.2495 with
			// 200 max health gives 49.9, which the cast truncates to 49.
			int damage = (int)( m_damagePerHeight.Evaluate( m_startHeight - transform.position.y ) * m_playerCharacter.Stats.MaxHealth );
			m_playerController.IsTakingLethalDamage = true;
			m_playerCharacter.TakeDamage( null, damage );
			m_playerController.IsTakingLethalDamage = false;
		}
	}
}
