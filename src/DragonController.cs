using UnityEngine;
using System.Collections;

/// <summary>
/// Dragon specific implementation of enemy controller
/// </summary>
public class DragonController : MonoBehaviour {

	/// <summary>
	/// Enemy projectile configuration
	/// </summary>
	[SerializeField]
	private int m_fireBreathDamage;
	[SerializeField]
	private int m_fireballDamage;
	[SerializeField]
	private GameObject m_fireBreathPrefab;
	[SerializeField]
	private GameObject m_fireballPrefab;
	[SerializeField]
	private Transform m_fireBreathSocket;
	[SerializeField]
	private Transform m_fireballSocket;

	[SerializeField]
	private UnarmedAttackController m_unarmedAttackController;

	/// <summary>
	/// States
	/// </summary>
	private CombatProjectile m_fireballProjectile;
	private DragonFireBreath m_fireBreathStatus;

	/// <summary>
	/// The character component.
	/// </summary>
	private Character m_character;

	/// <summary>
	/// The rain ai rig.
	/// </summary>
	private RAIN.Core.AIRig m_aiRig;

	/// <summary>
	/// Gets the combat module.
	/// </summary>
	/// <value>The combat module.</value>
	public DragonCombatModule CombatModule{
		// Looked up on every access rather than cached, so callers get null if the rig has no such
		// element and must null-check each use.
		get{ return m_aiRig.AI.GetCustomElement<DragonCombatModule>(); }
	}

	/// <summary>
	/// Gets the animtion module.
	/// </summary>
	/// <value>The animtion module.</value>
	public DragonAnimationModule AnimationModule{
		get{ return m_aiRig.AI.GetCustomElement<DragonAnimationModule>(); }
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake(){
		m_character = GetComponent<Character>();
		m_aiRig = GetComponentInChildren<RAIN.Core.AIRig>();

		// Instantiate projectiles
		m_fireballProjectile = CombatUtils.InstantiateProjectile(m_fireballPrefab);

		// Initialize the fire breath
		InitializeFireBreath();
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy(){

		// Fire breath is parented under a socket of this object, so it is destroyed explicitly
		// here alongside the pooled fireball.
		if(m_fireBreathStatus != null){
			Destroy(m_fireBreathStatus.gameObject);
		}

		CombatUtils.DestroyProjectile(m_fireballProjectile);
	}

	/// <summary>
	/// Initializes the fire breath.
	/// </summary>
	void InitializeFireBreath(){

		// Spawn
		GameObject fireBreathInstance = GameObject.Instantiate(m_fireBreathPrefab);
		// Passing false keeps local values, so the next two lines snap the breath exactly onto the
		// socket.
		fireBreathInstance.transform.SetParent(m_fireBreathSocket, false);
		fireBreathInstance.transform.localPosition = Vector3.zero;
		fireBreathInstance.transform.localRotation = Quaternion.identity;

		// Initialize status
		m_fireBreathStatus = fireBreathInstance.GetComponent<DragonFireBreath>();
		// Without a DragonFireBreath component the breath is never registered as an unarmed
		// trigger and never deals damage.
		if(m_fireBreathStatus != null){
			m_fireBreathStatus.SetAttacker(m_character);
			m_fireBreathStatus.SetDamage(m_fireBreathDamage);

			m_unarmedAttackController.UnarmedAttackTriggers.Add(m_fireBreathStatus);
		}
	}

	/// <summary>
	/// Raises the on hit by attack event.
	/// </summary>
	/// <param name="hitInfo">Hit info.</param>
	public void OnHitByAttack(AttackHitInfo hitInfo){
		if(CombatModule != null){
			CombatModule.OnHit(hitInfo.attacker);
		}
		if(AnimationModule != null){
			AnimationModule.OnHit(hitInfo);
		}
	}

	/// <summary>
	/// Raises the find new opponent event.
	/// </summary>
	void OnValidateOpponents(){
		if(CombatModule != null){
			CombatModule.OnValidateOpponents();
		}
	}

	/// <summary>
	/// Raises the on dead event.
	/// </summary>
	void OnDead(){
		if(CombatModule != null){
			CombatModule.OnDead();
		}
		if(AnimationModule != null){
			AnimationModule.OnDead();
		}
	}

	/// <summary>
	/// Raises the fire breath attack begin event.
	/// </summary>
	void OnFireBreathAttackBegin(){
		// Assumes InitializeFireBreath found the component; a null status here throws when the
		// animation event fires.
		m_unarmedAttackController.OnMeleeAttackBegin(this.m_fireBreathStatus.ID);
	}

	/// <summary>
	/// Raises the fire breath attack end event.
	/// </summary>
	void OnFireBreathAttackEnd(){
		m_unarmedAttackController.OnMeleeAttackEnd();
	}

	/// <summary>
	/// Raises the spawn fireball event.
	/// </summary>
	IEnumerator OnSpawnFireball(){
		// Waiting to end of frame lets the socket reach its animated pose for this frame before
		// the fireball spawns there.
		yield return new WaitForEndOfFrame();

		// Spawn fireball
		GameObject opponent = m_aiRig.AI.WorkingMemory.GetItem<GameObject>("opponent");
		Transform hitMarker = null;
		if(opponent != null){
			// Aims at a child named "hit_marker" when present, otherwise at the opponent's root
			// transform.
			hitMarker = opponent.transform.Find("hit_marker");
			if(hitMarker == null){
				hitMarker = opponent.transform;
			}
		}
		// No opponent in working memory means no target, so nothing is fired.
		if(hitMarker == null){
			yield break;
		}
		PooledProjectile projectileInstance = m_fireballProjectile.SpawnAndFire(
			m_character, 
			m_fireballSocket.position, 
			m_fireballSocket.rotation,
			hitMarker.position
		);

		// Initialize the fireball
		DragonFireballStatus fireballStatus = projectileInstance.GetComponent<DragonFireballStatus>();
		// Damage is set after firing, so the projectile is already live for that instant.
		if(fireballStatus != null){
			fireballStatus.SetDamage(this.m_fireballDamage);
		}
	}
}
