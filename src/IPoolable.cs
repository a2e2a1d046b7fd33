using UnityEngine.Events;

/// <summary>
/// A component whose instances are reused by a <see cref="Pool{T}"/>. Raising Expired gives the
/// instance back to its pool.
/// </summary>
public interface IPoolable<T>
{
    /// <summary>
    /// Raised when the instance is done and can go back to its pool.
    /// </summary>
    event UnityAction<T> Expired;

    /// <summary>
    /// Called once, when the pool creates the instance.
    /// </summary>
    void OnPooledInstanceCreated();

    /// <summary>
    /// Called each time the pool hands the instance out.
    /// </summary>
    void OnPooledInstanceRestored();

    /// <summary>
    /// Called each time the instance goes back into the pool.
    /// </summary>
    void OnPooledInstanceFreed();
}
