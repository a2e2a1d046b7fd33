/*
 * Drives the player's water effects: a splash on diving, a surface ripple that follows the player,
 * and bubbles at the mouth while underwater. Each effect is created once in Start. Update keeps at
 * most one ripple running, switching between the swimming ripple and the plain ripple as
 * IsSwimming changes, and stops both when the player is out of the water or below the surface.
 */
using UnityEngine;

public class PlayerParticleController : MonoBehaviour {

	[SerializeField] private GameObject m_waterSplashPrefab;
	[SerializeField] private GameObject m_waterRipplePrefab;
	[SerializeField] private GameObject m_swimRipplePrefab;
	[SerializeField] private GameObject m_waterBubblesPrefab;
	[SerializeField, UnityEngine.Serialization.FormerlySerializedAs("m_waterRippleOffset")] private float m_rippleOffset;

	private PlayerController m_playerController;
	private PooledParticleEffect m_waterRippleInstance;
	private PooledParticleEffect m_swimRippleInstance;
	private PooledParticleEffect m_waterBubbleInstance;
	private CombatVisualEffect m_waterRipple;
	private CombatVisualEffect m_swimRipple;
	private CombatVisualEffect m_waterSplash;
	private CombatVisualEffect m_waterBubbles;
	private Vector3 m_lastPosition;
	

	private void Start() {

		m_waterSplash = CombatUtils.InstantiateVisualEffect( m_waterSplashPrefab );
		m_waterRipple = CombatUtils.InstantiateVisualEffect( m_waterRipplePrefab );
		m_swimRipple = CombatUtils.InstantiateVisualEffect( m_swimRipplePrefab );
		m_waterBubbles = CombatUtils.InstantiateVisualEffect( m_waterBubblesPrefab );

		m_playerController = PlayerController.GetInstance();
		m_lastPosition = m_playerController.transform.position;
		m_lastPosition.y = 0.0f;
	}


	private void Update() {
		bool isInWater = ( m_playerController.WaterVolume != null );
		bool isOverWater = !m_playerController.CurrentClass.controller.IsUnderWater;

		bool swimStroke = m_playerController.IsSwimming;

		// At the surface the current ripple is stopped before the other one starts, so the ??
		// below picks the one that is running.
		if ( isInWater && isOverWater ) {
			if ( swimStroke ) {
				if ( m_waterRippleInstance != null ) {
					OnMovingInWaterEnd();
				}
				if ( m_swimRippleInstance == null ) {
					OnSwimmingInWaterBegin();
				}
			} else {
				if ( m_swimRippleInstance != null ) {
					OnSwimmingInWaterEnd();
				}
				if ( m_waterRippleInstance == null ) {
					OnMovingInWaterBegin();
				}
			}
		} else {

			// Leaving the water or going under stops both ripples.
			if ( m_waterRippleInstance != null ) {
				OnMovingInWaterEnd();
			}
			if ( m_swimRippleInstance != null ) {
				OnSwimmingInWaterEnd();
			}
		}

		

		// A ripple instance is only still set when the player was in water this frame, so
		// WaterVolume is not null here.
		if ( m_waterRippleInstance != null || m_swimRippleInstance != null ) {
			var ripple = m_waterRippleInstance ?? m_swimRippleInstance;

			var position = transform.position;
			// GetPosition moves the player's position to the water surface, and the result is then
			// raised by m_rippleOffset.
			position = m_playerController.WaterVolume.GetPosition( position ) + Vector3.up * m_rippleOffset;
			ripple.transform.position = position;
		}

		m_lastPosition = m_playerController.transform.position;
		m_lastPosition.y = 0.0f;
	}

	private void OnPlayerDiveSplash() {
		var position = transform.position;
		position = m_playerController.WaterVolume.GetPosition( position );
		m_waterSplash.Play( position );
	}

	private void OnMovingInWaterBegin() {
		var position = transform.position;
		position = m_playerController.WaterVolume.GetPosition( position ) + Vector3.up * m_rippleOffset;
		m_waterRippleInstance = m_waterRipple.Play( position );
	}
	
	/// <summary>
	/// Clearing the reference is what lets Update start a new ripple later.
	/// </summary>
	private void OnMovingInWaterEnd() {
		m_waterRippleInstance.Stop();
		m_waterRippleInstance = null;
	}

	private void OnSwimmingInWaterBegin() {
		var position = transform.position;
		position = m_playerController.WaterVolume.GetPosition( position ) + Vector3.up * m_rippleOffset;
		m_swimRippleInstance = m_swimRipple.Play( position );
	}

	private void OnSwimmingInWaterEnd() {
		m_swimRippleInstance.Stop();
		m_swimRippleInstance = null;
	}

	private void OnPlayerUnderwaterEnter() {
		var mouthSocket = m_playerController.CurrentClass.avatarProperties.mouthSocket;
		m_waterBubbleInstance = m_waterBubbles.Play( mouthSocket, true );
	}

	private void OnPlayerUnderwaterExit() {
		m_waterBubbleInstance.Stop();
	}
}
