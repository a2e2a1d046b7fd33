using UnityEngine;

/// <summary>
/// Where an item model sits on the avatar: the name of the socket transform and the model's
/// local offset and rotation (Euler angles) under it.
/// </summary>
[System.Serializable]
public class WeaponSocket
{
    public string name;
    public Vector3 positionOffset;
    public Vector3 rotationOffset;
}
