using UnityEngine;

/// <summary>
/// A projectile that travels to a given destination point.
/// </summary>
public interface IBulletProjectile
{
    /// <summary>
    /// Sets the point the projectile travels to.
    /// </summary>
    void SetDestination(Vector3 destination);
}
