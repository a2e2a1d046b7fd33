using System;
using System.Collections;
using UnityEngine;

//---------------------------------------------------------------
/// <summary>
/// Small helpers shared across the game.
/// </summary>
//---------------------------------------------------------------
public static class Utility
{
    /// <summary>
    /// Finds the side of the defender an attack comes from, on the horizontal plane: front or
    /// back within 45 degrees of the defender's facing, else left or right.
    /// </summary>
    public static AttackDirection FindAttackDirection(Transform attacker, Transform defender)
    {
        Vector3 toAttacker = attacker.position - defender.position;
        toAttacker.y = 0.0f;

        if (toAttacker.sqrMagnitude < 0.0001f)
            return AttackDirection.Front;

        Vector3 local = defender.InverseTransformDirection(toAttacker.normalized);
        local.y = 0.0f;
        local.Normalize();

        if (local.z >= 0.7071f)
            return AttackDirection.Front;
        if (local.z <= -0.7071f)
            return AttackDirection.Back;
        return local.x > 0.0f ? AttackDirection.Right : AttackDirection.Left;
    }

    /// <summary>
    /// Returns the element at index, or defaultValue when the array is null or the index is out
    /// of range.
    /// </summary>
    public static T GetArrayElementAtOrDefault<T>(T[] array, int index, T defaultValue)
    {
        if (array == null || index < 0 || index >= array.Length)
            return defaultValue;
        return array[index];
    }

    /// <summary>
    /// Waits for a number of real seconds; it keeps running while the game is paused.
    /// </summary>
    public static IEnumerator WaitForSecondsUnscaled(float seconds)
    {
        float elapsed = 0.0f;
        while (elapsed < seconds)
        {
            yield return null;
            elapsed += TimeManager.unscaledDeltaTime;
        }
    }

    /// <summary>
    /// Parses an enum value by its name; returns null when the name is not one of the enum's.
    /// </summary>
    public static object ToEnum(string value, Type enumType)
    {
        object result;
        if (!string.IsNullOrEmpty(value) && Enum.TryParse(enumType, value.Trim(), out result) && Enum.IsDefined(enumType, result))
            return result;
        return null;
    }

    /// <summary>
    /// Draws an arrow gizmo from a point along a direction, with a two-line head.
    /// </summary>
    public static void GizmoDrawArrow(Vector3 from, Vector3 direction, Color color, float headLength, float headAngle)
    {
        Gizmos.color = color;
        Gizmos.DrawRay(from, direction);

        if (direction.sqrMagnitude < 0.0001f)
            return;

        Vector3 right = Quaternion.LookRotation(direction) * Quaternion.Euler(0.0f, 180.0f + headAngle, 0.0f) * Vector3.forward;
        Vector3 left = Quaternion.LookRotation(direction) * Quaternion.Euler(0.0f, 180.0f - headAngle, 0.0f) * Vector3.forward;
        Gizmos.DrawRay(from + direction, right * headLength);
        Gizmos.DrawRay(from + direction, left * headLength);
    }
}
