using UMA;
using UnityEngine;

namespace Beldavik.Customization
{
    /// <summary>
    /// The base of an avatar of one gender: its UMA race, default proportions, skin and the bare
    /// body parts used where no clothing is worn.
    /// </summary>
    public class AvatarTemplate : ScriptableObject
    {
        public RaceData race;
        public AvatarDNA dna;

        /// <summary>
        /// Holds the skin overlays that the body parts inherit.
        /// </summary>
        [Header("Body")]
        public AvatarSlot skin;
        public AvatarSlot torso;
        public AvatarSlot hands;
        public AvatarSlot legs;
        public AvatarSlot feet;
        public AvatarSlot underwear;

        [Header("Face")]
        public AvatarSlot head;
        public AvatarSlot eyebrows;
        public AvatarSlot eyes;
        public AvatarSlot innerMouth;
        public AvatarSlot faceMarking;
    }
}
