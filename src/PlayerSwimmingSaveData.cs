using System;
using ProtoBuf;

/// <summary>
/// What a save made while swimming keeps: the swim motor's desired depth (a world height), the
/// UniqueID of the water volume and the breath controller's air supply.
/// </summary>
[Serializable]
[ProtoContract]
public class PlayerSwimmingSaveData
{
    [ProtoMember(1)]
    public float desiredDepth;

    [ProtoMember(2)]
    public string waterVolumeID;

    [ProtoMember(3)]
    public float airSupply;
}
