using UnityEngine;

//---------------------------------------------------------------
/// <summary>
/// Projectile controller.
/// 
/// This behavior is attached to a template projectile prefab.
/// This can be used for projectiles that have both status (e.g., IAttackStatus or IBulletProjectile) and behavior (e.g., moving forward,
/// or custom behavior).
/// 
/// If we want to, add child transform in the template, but don't set the PooledProjectile on child transform. You could have a more complex
/// hierarchy e.g. with mesh animations, trigger colliders, lights, etc.
/// </summary>
//---------------------------------------------------------------
public class ProjectileController : MonoBehaviour, IProjectileController
{
    //--------------------------------------------------------------
    // Attributes
    //--------------------------------------------------------------

    /// <summary>
    /// The projectile movement direction relative to the setup of the transform.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAs("relativeDirection")]
    [SerializeField] private Vector3 m_direction;

    /// <summary>
    /// The projectile movement speed.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAs("speed")]
    [SerializeField] private float m_speed;

    /// <summary>
    /// Attacking character that spawned the projectile.
    /// </summary>
    private Character m_attacker;

    /// <summary>
    /// Collider.
    /// </summary>
    private Collider m_collider;
    
    //--------------------------------------------------------------
    // Properties
    //--------------------------------------------------------------

    /// <summary>
    /// Gets the attacking character.
    /// </summary>
    public Character Attacker
    {
        get { return m_attacker; }
    }

    //--------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------

    private void Awake()
    {
        // A Collider on this object is required. It stays off until OnFired, so a spawned but
        // unfired projectile cannot trigger hits.
        m_collider = GetComponent<Collider>();
        m_collider.enabled = false;
    }

    private void Update()
    {
        // Move projectile forward.
        transform.position += transform.rotation * m_direction * m_speed * TimeManager.deltaTime;
    }

    /// <summary>
    /// Sets the attacking character.
    /// </summary>
    /// <param name="attacker">Attacker.</param>
    public void SetAttacker(Character attacker)
    {
        m_attacker = attacker;
    }

    /// <summary>
    /// Called when the projectile is fired from its pool.
    /// </summary>
    public void OnFired()
    {
        // Hits are possible only from firing until expiry.
        m_collider.enabled = true;
    }

    /// <summary>
    /// Called when the projectile is restored from its pool.
    /// </summary>
    public void OnRestored()
    {
        // Nothing to do.
    }

    /// <summary>
    /// Called when the projectile is expired and added to its pool.
    /// </summary>
    public void OnExpired()
    {
        m_collider.enabled = false;
        // Clearing the attacker keeps a reused instance from crediting its previous shooter.
        m_attacker = null;
    }

    //--------------------------------------------------------------
    // Messages
    //--------------------------------------------------------------

    private void Reset()
    {
        // These are editor defaults applied when the component is added or reset.
        m_direction = Vector3.forward;
        m_speed = 1.0f;
    }
}
