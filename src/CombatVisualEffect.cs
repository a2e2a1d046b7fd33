using UnityEngine;

//---------------------------------------------------------------
/// <summary>
/// Handles a pooled effect (e.g., particle system prefab) in the combat system.
/// </summary>
//---------------------------------------------------------------
public class CombatVisualEffect : MonoBehaviour
{
    //--------------------------------------------------------------
    // Attributes
    //--------------------------------------------------------------

    /// <summary>
    /// The particle effect template.
    /// </summary>
    [SerializeField] GameObject m_particleEffectTemplate;

    /// <summary>
    /// Handles instances/objects.
    /// </summary>
    private Pool<PooledParticleEffect> m_pool;

    //--------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------

    private void Awake()
    {
        // The pool is created in Awake, so Play must not be called before this component has
        // awoken.
        m_pool = new Pool<PooledParticleEffect>(m_particleEffectTemplate);
    }

    private void OnDestroy()
    {
        m_pool.Dispose();
    }

    /// <summary>
    /// Plays the visual effect.
    /// </summary>
    /// <param name="duration">Optional: Override duration before effect expires.</param>
    public PooledParticleEffect Play(float? duration = null)
    {
        // With no position given, the effect plays at the world origin with identity rotation.
        return Play(Vector3.zero, Quaternion.identity, duration);
    }

    /// <summary>
    /// Plays the visual effect.
    /// </summary>
    /// <param name="position">Change in position.</param>
    /// <param name="duration">Optional: Override duration before effect expires.</param>
    public PooledParticleEffect Play(Vector3 position, float? duration = null)
    {
        return Play(position, Quaternion.identity, duration);
    }

    /// <summary>
    /// Plays the visual effect.
    /// </summary>
    /// <param name="position">Change in position.</param>
    /// <param name="rotation">Change in rotation.</param>
    /// <param name="duration">Optional: Override duration before effect expires.</param>
    public PooledParticleEffect Play(Vector3 position, Quaternion rotation, float? duration = null)
    {
        var effect = m_pool.GetObject();
        // The copier stays on the pooled instance across uses, so its Target is set on every Play.
        // A stale target would make a reused effect follow an old transform.
        var positionCopier = effect.GetOrAddComponent<CopyTransformPosition>();

        effect.name = string.Format("[POOLED_EFFECT]_{0}_{1}", gameObject.name, gameObject.GetInstanceID());
        effect.transform.parent = null;
        // The parent was just cleared, so these local values are world values.
        effect.transform.localPosition = position;
        effect.transform.localRotation = rotation;
        positionCopier.Target = null;

        // Duration is only written when an override is given.
        if (duration != null)
            effect.Duration = duration.Value;

        effect.Play();
        return effect;
    }

    /// <summary>
    /// Plays the visual effect.
    /// </summary>
    /// <param name="sourceTransform">Source transform (for position and rotation).</param>
    /// <param name="attachToTransform">If true, effect automatically copies source transform's position and rotation.</param>
    /// <param name="duration">Optional: Override duration before effect expires.</param>
    public PooledParticleEffect Play(Transform sourceTransform, bool attachToTransform = false, float? duration = null)
    {
        // A null source falls back to the origin, and attachToTransform is then ignored.
        if (sourceTransform == null)
            return Play(Vector3.zero, Quaternion.identity, duration);

        var effect = m_pool.GetObject();
        var positionCopier = effect.GetOrAddComponent<CopyTransformPosition>();

        effect.name = string.Format("[POOLED_EFFECT]_{0}_{1}", gameObject.name, gameObject.GetInstanceID());
        effect.transform.parent = null;
        effect.transform.localPosition = sourceTransform.position;
        effect.transform.localRotation = sourceTransform.rotation;
        // Clearing the target when not attaching keeps a reused instance from following a
        // transform from an earlier Play.
        positionCopier.Target = attachToTransform ? sourceTransform : null;

        if (duration != null)
            effect.Duration = duration.Value;

        effect.Play();
        return effect;
    }
}
