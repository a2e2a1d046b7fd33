using UMA;
using UnityEngine;

namespace Beldavik.Customization
{
    /// <summary>
    /// The full look of a character whose avatar is built at run time (an NPC, an enemy, a test
    /// dummy): its template, proportions, chosen face and body pieces and what it wears. A piece
    /// of clothing left empty shows the template's bare body part.
    /// </summary>
    public class AvatarRecipe : ScriptableObject
    {
        /// <summary>
        /// The object the avatar is built on; an empty object when not set.
        /// </summary>
        public GameObject prefab;
        public RuntimeAnimatorController animatorController;
        public AvatarTemplate avatarTemplate;
        public UMADnaHumanoid humanoidDNA = new UMADnaHumanoid();

        [Header("Appearance")]
        public AvatarOverlay bodyType;
        public AvatarOverlay faceType;
        public AvatarOverlay eyebrows;
        public AvatarOverlay faceMarkings;
        public AvatarHair hair;
        public AvatarHair beard;

        [Header("Equipment")]
        public AvatarSlot helmet;
        public AvatarSlot shoulders;
        public AvatarSlot torso;
        public AvatarSlot hands;
        public AvatarSlot legs;
        public AvatarSlot feet;
        public AvatarSlot[] accessories;
    }
}
