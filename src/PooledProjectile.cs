using UnityEngine;

//---------------------------------------------------------------
/// <summary>
/// Base behavior for pooled projectiles.
/// </summary>
//---------------------------------------------------------------
public class PooledProjectile : MonoBehaviour, IPoolable<PooledProjectile>
{
    //---------------------------------------------------------------
    // Events
    //---------------------------------------------------------------

    /// <summary>
    /// Occurs when the projectile is expired.
    /// </summary>
    public event UnityEngine.Events.UnityAction<PooledProjectile> Expired;

    //--------------------------------------------------------------
    // Properties
    //--------------------------------------------------------------
    
    /// <summary>
    /// Lifespan of the projectile after fired.
    /// </summary>
    public float Lifespan
    {
        get { return m_lifespan; }
        set { m_lifespan = value; }
    }

    /// <summary>
    /// When set to true, the projectile will automatically expire after lifespan elapses.
    /// </summary>
    public bool AutoExpire
    {
        get { return m_autoExpire; }
        set { m_autoExpire = value; }
    }

    //--------------------------------------------------------------
    // Attributes
    //--------------------------------------------------------------
    
    /// <summary>
    /// When true, firing the projectile automatically expires it.
    /// This is typically used for projectiles that emit such as particle effects.
    /// </summary>
    [SerializeField] private bool m_instantFire;

    /// <summary>
    /// Lifespan of the projectile after being fired.
    /// </summary>
    [SerializeField] private float m_lifespan;

    /// <summary>
    /// When set to true, the object automatically queues for expiration after
    /// fired for m_lifespan seconds.
    /// </summary>
    [SerializeField] private bool m_autoExpire = true;

    /// <summary>
    /// Elapsed time after projectile fired.
    /// </summary>
    private float m_elapsedLifespan;
    
    /// <summary>
    /// Set to true after the projectile has been fired.
    /// </summary>
    private bool m_hasBeenFired;

    [Header("Events")]

    /// <summary>
    /// Raised when the projectile is fired.
    /// </summary>
    [SerializeField] private UnityEngine.Events.UnityEvent m_onFired;

    /// <summary>
    /// Raised when the object is restored from its pooled state.
    /// </summary>
    [SerializeField] private UnityEngine.Events.UnityEvent m_onPooledInstanceRestored;

    /// <summary>
    /// Raised when the object is freed and added back into the pool.
    /// </summary>
    [SerializeField] private UnityEngine.Events.UnityEvent m_onPooledInstanceFreed;

    //--------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------

    private void Awake()
    {
        // A fresh instance neither counts lifetime nor expires until it is fired.
        m_elapsedLifespan = 0.0f;
        m_hasBeenFired = false;
    }

    private void OnDestroy()
    {
        // Raising Expired on destroy lets listeners react to an instance that is destroyed before
        // expiring normally.
        Expire();
    }

    private void Update()
    {
        if (m_autoExpire && m_hasBeenFired)
        {
            // Lifetime counts with TimeManager.deltaTime and only after OnFired. A spawned
            // projectile that is never fired never expires by itself.
            m_elapsedLifespan += TimeManager.deltaTime;

            // A lifespan of 0 expires on the first Update after firing. The flags stay set, so
            // Expired is raised every frame until something frees the instance.
            if (m_elapsedLifespan >= m_lifespan)
            {
                Expire();
            }
        }
    }

    public void OnPooledInstanceCreated()
    {
        // Nothing to do.
    }

    public void OnPooledInstanceRestored()
    {
        m_onPooledInstanceRestored.Invoke();

        // Resetting here makes a reused instance count from zero and wait for a new fire.
        m_elapsedLifespan = 0.0f;
        m_hasBeenFired = false;
        // The object is activated after the restored event, so those listeners run while it is
        // still inactive.
        gameObject.SetActive(true);
    }

    public void OnPooledInstanceFreed()
    {
        // The freed event runs before deactivation, while the object is still active.
        m_onPooledInstanceFreed.Invoke();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Called to signify that the projectile has been fired.
    /// </summary>
    public void OnFired()
    {
        m_onFired.Invoke();
        // The flag is set after m_onFired, so those listeners still see the projectile as unfired.
        m_hasBeenFired = true;

        // Instant fire expires at once, but only when auto-expire is on.
        if (m_autoExpire && m_instantFire)
        {
            Expire();
        }
    }

    /// <summary>
    /// Expires the projectile.
    /// </summary>
    public void Expire()
    {
        // Expire only raises the event. Recycling is left to subscribers, and with none, nothing
        // happens.
        if (Expired != null)
            Expired(this);
    }
}
