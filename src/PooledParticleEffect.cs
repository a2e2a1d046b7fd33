using UnityEngine;
using UnityEngine.Events;

//---------------------------------------------------------------
/// <summary>
/// A pooled particle effect instance (blood, sparks, ripples). Play starts the particle systems
/// of the object; the effect expires back to its pool after its duration, or when stopped.
/// </summary>
//---------------------------------------------------------------
public class PooledParticleEffect : MonoBehaviour, IPoolable<PooledParticleEffect>
{
    //---------------------------------------------------------------
    // Events
    //---------------------------------------------------------------

    /// <summary>
    /// Occurs when the effect is done.
    /// </summary>
    public event UnityAction<PooledParticleEffect> Expired;

    //--------------------------------------------------------------
    // Attributes
    //--------------------------------------------------------------

    /// <summary>
    /// Seconds the effect plays before it expires. Zero or less plays until Stop.
    /// </summary>
    [SerializeField] private float m_duration = 1.0f;

    /// <summary>
    /// Duration set for the current use, replacing m_duration until the instance is reused.
    /// </summary>
    private float? m_durationOverride;

    /// <summary>
    /// Seconds since Play.
    /// </summary>
    private float m_elapsed;

    /// <summary>
    /// True from Play until the effect stops.
    /// </summary>
    private bool m_isPlaying;

    //--------------------------------------------------------------
    // Properties
    //--------------------------------------------------------------

    /// <summary>
    /// Gets or sets the seconds the effect plays before it expires (zero or less: until Stop).
    /// A value set here lasts until the instance goes back to its pool.
    /// </summary>
    public float Duration
    {
        get { return m_durationOverride ?? m_duration; }
        set { m_durationOverride = value; }
    }

    //--------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------

    private void Update()
    {
        if (m_isPlaying && Duration > 0.0f)
        {
            m_elapsed += TimeManager.deltaTime;
            if (m_elapsed >= Duration)
                Stop();
        }
    }

    /// <summary>
    /// Plays the particle systems of the effect and starts counting its duration.
    /// </summary>
    public void Play()
    {
        m_elapsed = 0.0f;
        m_isPlaying = true;

        foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>(true))
            particles.Play(false);
    }

    /// <summary>
    /// Stops the particle systems and expires the effect.
    /// </summary>
    public void Stop()
    {
        m_isPlaying = false;

        foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>(true))
            particles.Stop(false);

        if (Expired != null)
            Expired(this);
    }

    public void OnPooledInstanceCreated()
    {
        // Nothing to do.
    }

    public void OnPooledInstanceRestored()
    {
        m_durationOverride = null;
        m_elapsed = 0.0f;
        m_isPlaying = false;
        gameObject.SetActive(true);
    }

    public void OnPooledInstanceFreed()
    {
        m_isPlaying = false;
        gameObject.SetActive(false);
    }
}
