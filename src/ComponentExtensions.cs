using UnityEngine;

/// <summary>
/// Extension methods for components.
/// </summary>
public static class ComponentExtensions
{
    /// <summary>
    /// Returns the T component on the component's object, adding one when there is none.
    /// </summary>
    public static T GetOrAddComponent<T>(this Component component) where T : Component
    {
        T result = component.GetComponent<T>();
        if (result == null)
            result = component.gameObject.AddComponent<T>();
        return result;
    }
}
