using UnityEngine;

//---------------------------------------------------------------
/// <summary>
/// Creates and destroys the effect and projectile sources that weapons own.
/// </summary>
//---------------------------------------------------------------
public static class CombatUtils
{
    /// <summary>
    /// Creates a visual effect source from a prefab carrying a CombatVisualEffect.
    /// </summary>
    /// <param name="prefab">Effect prefab; may be null.</param>
    /// <returns>The effect source, or null without a usable prefab.</returns>
    public static CombatVisualEffect InstantiateVisualEffect(GameObject prefab)
    {
        return Instantiate<CombatVisualEffect>(prefab);
    }

    /// <summary>
    /// Destroys a visual effect source made by InstantiateVisualEffect, with its pooled instances.
    /// </summary>
    /// <param name="effect">Effect source; may be null.</param>
    public static void DestroyVisualEffect(CombatVisualEffect effect)
    {
        if (effect != null)
            Object.Destroy(effect.gameObject);
    }

    /// <summary>
    /// Creates a projectile source from a prefab carrying a CombatProjectile.
    /// </summary>
    /// <param name="prefab">Projectile source prefab; may be null.</param>
    /// <returns>The projectile source, or null without a usable prefab.</returns>
    public static CombatProjectile InstantiateProjectile(GameObject prefab)
    {
        return Instantiate<CombatProjectile>(prefab);
    }

    /// <summary>
    /// Destroys a projectile source made by InstantiateProjectile, with its pooled projectiles.
    /// </summary>
    /// <param name="projectile">Projectile source; may be null.</param>
    public static void DestroyProjectile(CombatProjectile projectile)
    {
        if (projectile != null)
            Object.Destroy(projectile.gameObject);
    }

    private static T Instantiate<T>(GameObject prefab) where T : Component
    {
        if (prefab == null)
            return null;

        GameObject instance = Object.Instantiate(prefab);
        T component = instance.GetComponent<T>();
        if (component == null)
        {
            Debug.LogError(string.Format("The prefab {0} has no {1} component.", prefab.name, typeof(T).Name));
            Object.Destroy(instance);
            return null;
        }

        // The source works from any scene and is active whatever state the prefab was kept in.
        Object.DontDestroyOnLoad(instance);
        instance.SetActive(true);
        return component;
    }
}
