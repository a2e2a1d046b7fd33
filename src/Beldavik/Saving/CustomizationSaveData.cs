/*
 * Holds one player class's chosen look as plain public fields, so that protobuf-net and Unity's
 * serializer can both write it as it stands. Nothing here checks or fills a value: a path that was
 * never set stays null and a number that was never set stays zero.
 */
using System;
using Beldavik.Customization;
using ProtoBuf;
using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// The look of one player class as chosen at character creation: the Resources paths of its
    /// overlays and slots, their colours, the body and face proportions and the gender.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class CustomizationSaveData
    {
        /// <summary>
        /// Each ProtoMember number names its field in the stored bytes, so changing or reusing a
        /// number makes saves already written load into the wrong field; a new field needs a number
        /// not used before.
        /// </summary>
        [ProtoMember(1)] public string bodyTextureResource;
        [ProtoMember(2)] public string faceTextureResource;
        [ProtoMember(3)] public string faceMarkingsResource;
        [ProtoMember(4)] public string eyebrowTextureResource;
        [ProtoMember(5)] public string hairMeshResource;
        [ProtoMember(6)] public string hairTextureResource;
        [ProtoMember(7)] public string hairStubbleMeshResource;
        [ProtoMember(8)] public string hairStubbleTextureResource;
        [ProtoMember(9)] public string beardMeshResource;
        /// <summary>
        /// gender is stored by its enum number, so renumbering or reordering PlayerGender changes
        /// what old saves load as.
        /// </summary>
        [ProtoMember(10)] public string beardTextureResource;
        [ProtoMember(11)] public string beardStubbleMeshResource;
        [ProtoMember(12)] public string beardStubbleTextureResource;

        /// <summary>
        /// Color carries no protobuf attributes; these four fields can be written only through a
        /// model that registers Color, as ProtobufDataSerializer's model does by r, g, b and a.
        /// </summary>
        [ProtoMember(13)] public Color bodyTone;
        [ProtoMember(14)] public Color eyebrowsColor;
        [ProtoMember(15)] public Color hairColor;
        [ProtoMember(16)] public Color beardColor;

        [ProtoMember(17)] public float breastSize;
        [ProtoMember(18)] public float upperBodyWeight;
        [ProtoMember(19)] public float lowerBodyWeight;
        [ProtoMember(20)] public float waistSize;
        [ProtoMember(21)] public float noseSize;
        [ProtoMember(22)] public float noseInclination;
        [ProtoMember(23)] public float jawSize;
        [ProtoMember(24)] public float mouthSize;
        [ProtoMember(25)] public float height;
        [ProtoMember(26)] public PlayerGender gender;
    }
}
