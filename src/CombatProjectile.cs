using UnityEngine;

//---------------------------------------------------------------
/// <summary>
/// Handles projectile weapons in the combat system.
/// </summary>
//---------------------------------------------------------------
public class CombatProjectile : MonoBehaviour
{
    //--------------------------------------------------------------
    // Properties
    //--------------------------------------------------------------

    /// <summary>
    /// Gets whether or not there are any active alive projectiles from
    /// this combat projectile source.
    /// </summary>
    public bool AnyActiveInstances
    {
        get { return m_pool.AnyActiveObjects; }
    }

    //--------------------------------------------------------------
    // Attributes
    //--------------------------------------------------------------

    /// <summary>
    /// The template used to spawn/fire projectiles.
    /// </summary>
    [SerializeField] private GameObject m_projectileTemplate;

    /// <summary>
    /// The pool of projectile objects.
    /// </summary>
    private Pool<PooledProjectile> m_pool;

    //--------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------

    private void Awake()
    {
        // The pool is built from the template here, so Spawn, Fire and AnyActiveInstances rely on
        // this component having already awoken.
        m_pool = new Pool<PooledProjectile>(m_projectileTemplate);
    }

    private void OnDestroy()
    {
        // Disposing the pool with this source ties the pool's lifetime to this component.
        m_pool.Dispose();
    }

    /// <summary>
    /// Spawns a projectile instance from this source.
    /// </summary>
    /// <returns>The projectile instance.</returns>
    public PooledProjectile Spawn()
    {
        var projectile = m_pool.GetObject();
        // The source's name and instance id in the name tell pooled instances from different
        // sources apart in the hierarchy.
        projectile.name = string.Format("[POOLED_PROJECTILE]_{0}_{1}", gameObject.name, gameObject.GetInstanceID());
        // Detaching lets the projectile move in world space, independent of the source's
        // transform.
        projectile.transform.parent = null;
        return projectile;
    }

    /// <summary>
    /// Fires the specified projectile.
    /// </summary>
    /// <param name="projectile">Projectile instance.</param>
    /// <param name="attacker">Attacking character instance.</param>
    /// <param name="position">Optional: Spawn position.</param>
    /// <param name="rotation">Optional: Spawn rotation.</param>
    /// <param name="destination">Optional: Destination target.</param>
    public void Fire(PooledProjectile projectile, Character attacker, Vector3? position = null, Quaternion? rotation = null, Vector3? destination = null)
    {
        var attackStatus = projectile.GetComponent<IAttackStatus>();
        var bulletProjectile = projectile.GetComponent<IBulletProjectile>();
        var projectileController = projectile.GetComponent<IProjectileController>();

        // Fire detaches again and resets the scale, so a projectile reparented or rescaled since
        // Spawn still starts unscaled and at the root.
        projectile.transform.parent = null;
        projectile.transform.localScale = Vector3.one;

        // A null position or rotation leaves the transform as it is, which for a reused instance
        // is wherever its last use left it.
        if (position != null)
            projectile.transform.position = position.Value;
        if (rotation != null)
            projectile.transform.rotation = rotation.Value;
        if (attackStatus != null)
            attackStatus.SetAttacker(attacker);
        // Only bullet components get the destination. Without a destination they keep whatever
        // value they had.
        if (bulletProjectile != null && destination != null)
            bulletProjectile.SetDestination(destination.Value);
        if (projectileController != null)
        {
            projectileController.SetAttacker(attacker);

            // When a controller exists and a destination is given, LookAt replaces any rotation
            // passed in. The controller moves along its own rotation, so this aims the shot.
            if (destination != null)
                projectile.transform.LookAt(destination.Value);
        }

        // OnFired runs last so its listeners, and an instant-fire expiry, see the attacker, pose
        // and destination already applied.
        projectile.OnFired();
    }

    /// <summary>
    /// Spawns and fires a projectile.
    /// </summary>
    /// <param name="attacker">Attacking character instance.</param>
    /// <param name="position">Optional: Spawn position.</param>
    /// <param name="rotation">Optional: Spawn rotation.</param>
    /// <param name="destination">Optional: Destination target.</param>
    /// <returns>The fired projectile instance.</returns>
    public PooledProjectile SpawnAndFire(Character attacker, Vector3? position = null, Quaternion? rotation = null, Vector3? destination = null)
    {
        var projectile = Spawn();
        Fire(projectile, attacker, position, rotation, destination);
        return projectile;
    }
}
