using System;
using ProtoBuf;
using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// Saved state of a Transform: its local position, rotation and scale.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class TransformSaveData : ComponentStorage
    {
        [ProtoMember(1)] public Vector3 localPosition;
        [ProtoMember(2)] public Quaternion localRotation;
        [ProtoMember(3)] public Vector3 localScale;
    }
}
