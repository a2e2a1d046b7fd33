using UnityEngine;

/// <summary>
/// Keeps a number field at or above a minimum in the inspector.
/// </summary>
public class MinValueAttribute : PropertyAttribute
{
    public readonly float min;

    public MinValueAttribute(float min)
    {
        this.min = min;
    }
}
