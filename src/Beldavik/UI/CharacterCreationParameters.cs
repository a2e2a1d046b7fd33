/*
 * Data and input pieces for character creation. CharacterCreationParameters holds one class's
 * chosen indices and shape values, and CharacterCustomizationSet turns those indices into
 * recolored overlays, slots and colors. CharacterCreationSliders groups the sliders that edit
 * these values, CharacterPreviewCamera places the preview camera, and CharacterPreviewTouchPad
 * turns drags into a rotation delta. Every index lookup in the customization set treats an
 * out-of-range index as "nothing chosen" rather than throwing. The touch pad only exposes Delta
 * for a reader to poll and moves nothing itself.
 */
using UnityEngine.UI;
using UnityEngine.Events;
using Beldavik.Customization;

namespace Beldavik.UI
{
    //Holds the parameters chosen during character creation
    public class CharacterCreationParameters
    {
        //Default details about player
        public PlayerGender gender;

        //Character customization details
        public int bodyType;
        /// <summary>
        /// This and the other int fields index the matching CharacterCustomizationSet arrays
        /// (bodyTypes, bodyTones, faceTypes and so on). 0 is the first entry. An index outside its
        /// array makes the set's getters return null, or leaves the copied color unchanged.
        /// </summary>
        public int bodyTone;
        public int faceType;
        public int eyebrows;
        public int faceMarkings;
        public int hairType;
        public int hairColor;
        public int beardType;
        public int beardColor;
        /// <summary>
        /// Shape values that Reset seeds from the current gender's template humanoid DNA; jawSize
        /// mirrors the DNA field named jawsSize.
        /// </summary>
        public float breastSize;
        public float upperWeight;
        public float lowerWeight;
        public float waist;
        public float noseSize;
        public float noseInclination;
        public float jawSize;
        public float mouthSize;
        public float height;

        /// <summary>
        /// Both templates are kept so a gender switch only needs Reset. Any gender other than Male
        /// uses the female template.
        /// </summary>
        private AvatarTemplate m_maleTemplate;
        private AvatarTemplate m_femaleTemplate;

        /// <summary>
        /// Evaluated on each read, so after a gender change these follow the new gender with no
        /// other bookkeeping.
        /// </summary>
        public AvatarTemplate avatarTemplate => (gender == PlayerGender.Male) ? m_maleTemplate : m_femaleTemplate;
        public AvatarDNA avatarDNA => (gender == PlayerGender.Male) ? m_maleTemplate.dna : m_femaleTemplate.dna;

        /// <summary>
        /// The templates are stored before Reset runs because Reset reads avatarDNA. New parameters
        /// always start as Male with defaults.
        /// </summary>
        public CharacterCreationParameters(AvatarTemplate maleTemplate, AvatarTemplate femaleTemplate)
        {
            m_maleTemplate = maleTemplate;
            m_femaleTemplate = femaleTemplate;
            Reset(PlayerGender.Male);
        }

        /// <summary>
        /// Puts every customization index back to 0 and every shape value back to the given
        /// gender's template DNA. The gender is written first because avatarDNA picks its template
        /// from it; e.g. Reset(Female) takes height from the female template's humanoidDNA.height.
        /// </summary>
        public void Reset(PlayerGender gender)
        {
            //Set gender
            this.gender = gender;

            //Reset customization to default values
            bodyType = 0;
            bodyTone = 0;
            faceType = 0;
            eyebrows = 0;
            faceMarkings = 0;
            hairType = 0;
            hairColor = 0;
            beardType = 0;
            beardColor = 0;
            breastSize = avatarDNA.humanoidDNA.breastSize;
            upperWeight = avatarDNA.humanoidDNA.upperWeight;
            lowerWeight = avatarDNA.humanoidDNA.lowerWeight;
            waist = avatarDNA.humanoidDNA.waist;
            noseSize = avatarDNA.humanoidDNA.noseSize;
            noseInclination = avatarDNA.humanoidDNA.noseInclination;
            jawSize = avatarDNA.humanoidDNA.jawsSize;
            mouthSize = avatarDNA.humanoidDNA.mouthSize;
            height = avatarDNA.humanoidDNA.height;
        }
    }

    /// <summary>
    /// Serializable so the sliders can be assigned as one group in the inspector. Each slider lines
    /// up with the CharacterCreationParameters field of the same name, index sliders and float
    /// shape sliders alike.
    /// </summary>
    [System.Serializable]
    //Collection of UI sliders used to change character creation parameters
    public class CharacterCreationSliders
    {
        //Slider handles for changing parameters
        public Slider bodyType;
        public Slider bodyTone;
        public Slider faceType;
        public Slider eyebrows;
        public Slider faceMarkings;
        public Slider hairType;
        public Slider hairColor;
        public Slider beardType;
        public Slider beardColor;
        public Slider breastSize;
        public Slider upperWeight;
        public Slider lowerWeight;
        public Slider waist;
        public Slider noseSize;
        public Slider noseInclination;
        public Slider jawSize;
        public Slider mouthSize;
        public Slider height;
    }

    /// <summary>
    /// One gender's wardrobe and look options. Armor slots replace the base template's bare body
    /// parts when set, and a null armor slot means no replacement for that part. The arrays supply
    /// the choices that parameter indices point at.
    /// </summary>
    [System.Serializable]
    //Handles customization options for the avatar
    public class CharacterCustomizationSet
    {
        //Customization wardrobe
        [UnityEngine.Header("Armor")]
        public AvatarSlot torso;
        public AvatarSlot gloves;
        public AvatarSlot boots;
        public AvatarSlot trousers;
        public AvatarSlot shoulderPads;

        /// <summary>
        /// Choice arrays that the parameter indices point into; each getter below checks the index
        /// against its own array before reading.
        /// </summary>
        [UnityEngine.Header("Customization"), UnityEngine.SerializeField]
        public AvatarOverlay[] bodyTypes;
        [UnityEngine.SerializeField]
        public AvatarOverlay[] faceTypes;
        [UnityEngine.SerializeField]
        public AvatarOverlay[] faceMarkings;
        [UnityEngine.SerializeField]
        public AvatarOverlay[] eyebrows;
        [UnityEngine.SerializeField]
        public AvatarHair[] beardTypes;
        [UnityEngine.SerializeField]
        public AvatarHair[] hairTypes;
        [UnityEngine.SerializeField]
        public UnityEngine.Color[] bodyTones;
        [UnityEngine.SerializeField]
        public UnityEngine.Color[] hairColors;
        [UnityEngine.SerializeField]
        public UnityEngine.Color[] beardColors;

        /// <summary>
        /// Returns null when bodyType is out of range, so the caller can fall back to plain skin.
        /// Otherwise it takes AvatarOverlay.Copy of the chosen entry, forces Color type and tints
        /// it with the chosen body tone. With an out-of-range tone, the color stays whatever the
        /// copy carries. The changes are made on the value Copy returns, not by assigning into
        /// bodyTypes.
        /// </summary>
        public AvatarOverlay GetBodyType(int bodyType, int bodyTone)
        {
            if (bodyType < 0 || bodyType >= bodyTypes.Length)
            {
                return null;
            }

            //Prepare overlay
            var overlay = AvatarOverlay.Copy(bodyTypes[bodyType]);
            overlay.overlayType = AvatarOverlay.OverlayType.Color;

            //Copy in color based on chosen body tone
            if (bodyTone >= 0 && bodyTone < bodyTones.Length)
            {
                overlay.color = bodyTones[bodyTone];
            }
            return overlay;
        }

        /// <summary>
        /// Same steps as GetBodyType but over faceTypes. It tints from bodyTones rather than a
        /// separate face palette, so face and body get the same color for the same bodyTone index.
        /// </summary>
        public AvatarOverlay GetFaceType(int faceType, int bodyTone)
        {
            if (faceType < 0 || faceType >= faceTypes.Length)
            {
                return null;
            }

            //Prepare overlay
            var overlay = AvatarOverlay.Copy(faceTypes[faceType]);
            overlay.overlayType = AvatarOverlay.OverlayType.Color;

            //Copy in color based on chosen body tone
            if (bodyTone >= 0 && bodyTone < bodyTones.Length)
            {
                overlay.color = bodyTones[bodyTone];
            }
            return overlay;
        }

        /// <summary>
        /// Returns the copied entry without any type or color change, or null for an out-of-range
        /// index; GetEyebrows below works the same way.
        /// </summary>
        public AvatarOverlay GetFaceMarking(int index)
        {
            if (index < 0 || index >= faceMarkings.Length)
            {
                return null;
            }

            return AvatarOverlay.Copy(faceMarkings[index]);
        }

        public AvatarOverlay GetEyebrows(int index)
        {
            if (index < 0 || index >= eyebrows.Length)
            {
                return null;
            }

            return AvatarOverlay.Copy(eyebrows[index]);
        }

        /// <summary>
        /// Both outputs start null, so an out-of-range hair index yields (null, null). Otherwise
        /// the slot is the entry's hairSlot as stored, and the overlay is a Color-type copy of its
        /// hairOverlay tinted from hairColors. For example, hair 1 with hairColor 5 and only three
        /// colors gives hairTypes[1]'s slot and an overlay whose color is left as copied.
        /// </summary>
        public void GetHair(int hair, int hairColor, out AvatarSlot avatarSlot, out AvatarOverlay overlay)
        {
            avatarSlot = null;
            overlay = null;

            //Check if this is valid
            if (hair < 0 || hair >= hairTypes.Length)
            {
                return;
            }

            //Setup the avatar slot for hair
            avatarSlot = hairTypes[hair].hairSlot;
            overlay = AvatarOverlay.Copy(hairTypes[hair].hairOverlay);
            overlay.overlayType = AvatarOverlay.OverlayType.Color;

            //Apply the color
            if (hairColor >= 0 && hairColor < hairColors.Length)
            {
                overlay.color = hairColors[hairColor];
            }
        }

        /// <summary>
        /// Same pattern as GetHair, but it returns the stubble slot and overlay of the same
        /// hairTypes entry, also tinted from hairColors, so hair and its stubble share a color.
        /// </summary>
        public void GetHairStubble(int hair, int hairColor, out AvatarSlot avatarSlot, out AvatarOverlay overlay)
        {
            avatarSlot = null;
            overlay = null;

            //Check if this is valid
            if (hair < 0 || hair >= hairTypes.Length)
            {
                return;
            }

            //Setup the avatar slot for hair
            avatarSlot = hairTypes[hair].stubbleSlot;
            overlay = AvatarOverlay.Copy(hairTypes[hair].stubbleOverlay);
            overlay.overlayType = AvatarOverlay.OverlayType.Color;

            //Apply the color
            if (hairColor >= 0 && hairColor < hairColors.Length)
            {
                overlay.color = hairColors[hairColor];
            }
        }

        /// <summary>
        /// Beard counterpart of GetHair: it indexes beardTypes and tints from beardColors, reading
        /// each entry's hairSlot and hairOverlay fields.
        /// </summary>
        public void GetBeard(int beard, int beardColor, out AvatarSlot avatarSlot, out AvatarOverlay overlay)
        {
            avatarSlot = null;
            overlay = null;

            //Check if this is valid
            if (beard < 0 || beard >= beardTypes.Length)
            {
                return;
            }

            //Setup the avatar slot for hair
            avatarSlot = beardTypes[beard].hairSlot;
            overlay = AvatarOverlay.Copy(beardTypes[beard].hairOverlay);
            overlay.overlayType = AvatarOverlay.OverlayType.Color;

            //Apply the color
            if (beardColor >= 0 && beardColor < beardColors.Length)
            {
                overlay.color = beardColors[beardColor];
            }
        }

        /// <summary>
        /// Stubble counterpart of GetBeard, reading stubbleSlot and stubbleOverlay from the same
        /// beardTypes entry.
        /// </summary>
        public void GetBeardStubble(int beard, int beardColor, out AvatarSlot avatarSlot, out AvatarOverlay overlay)
        {
            avatarSlot = null;
            overlay = null;

            //Check if this is valid
            if (beard < 0 || beard >= beardTypes.Length)
            {
                return;
            }

            //Setup the avatar slot for hair
            avatarSlot = beardTypes[beard].stubbleSlot;
            overlay = AvatarOverlay.Copy(beardTypes[beard].stubbleOverlay);
            overlay.overlayType = AvatarOverlay.OverlayType.Color;

            //Apply the color
            if (beardColor >= 0 && beardColor < beardColors.Length)
            {
                overlay.color = beardColors[beardColor];
            }
        }

        /// <summary>
        /// Passes defColor to Utility.GetArrayElementAtOrDefault as the fallback for an index
        /// outside bodyTones. The hair and beard color getters below do the same over their own
        /// arrays.
        /// </summary>
        public UnityEngine.Color GetBodyTone(int bodyTone, UnityEngine.Color defColor)
        {
            return Utility.GetArrayElementAtOrDefault<UnityEngine.Color>(bodyTones, bodyTone, defColor);
        }

        public UnityEngine.Color GetHairColor(int hairColor, UnityEngine.Color defColor)
        {
            return Utility.GetArrayElementAtOrDefault<UnityEngine.Color>(hairColors, hairColor, defColor);
        }

        public UnityEngine.Color GetBeardColor(int beardColor, UnityEngine.Color defColor)
        {
            return Utility.GetArrayElementAtOrDefault<UnityEngine.Color>(beardColors, beardColor, defColor);
        }
    }

    /// <summary>
    /// Moves its own transform onto per-gender marker transforms: far for the full-body view, or a
    /// point between veryClose and close for the close-up.
    /// </summary>
    public class CharacterPreviewCamera : UnityEngine.MonoBehaviour
    {
        [UnityEngine.SerializeField]
        private PreviewSet m_malePreview;
        [UnityEngine.SerializeField]
        private PreviewSet m_femalePreview;

        /// <summary>
        /// Any gender other than Male uses the female markers. In close-up mode, heightPercent
        /// blends from veryClose (0) to close (1). Vector3.Lerp and Quaternion.Lerp clamp it, so
        /// values past either end stay on the end marker. For example, 0.5 puts the camera halfway
        /// between the two in both position and rotation. Full-body mode ignores heightPercent.
        /// </summary>
        public void SetPreview(PlayerGender gender, bool fullBodyPreview, float heightPercent)
        {
            if(gender == PlayerGender.Male)
            {
                if (fullBodyPreview)
                {
                    transform.position = m_malePreview.far.position;
                    transform.rotation = m_malePreview.far.rotation;
                }
                else
                {
                    transform.position = UnityEngine.Vector3.Lerp(m_malePreview.veryClose.position, m_malePreview.close.position, heightPercent);
                    transform.rotation = UnityEngine.Quaternion.Lerp(m_malePreview.veryClose.rotation, m_malePreview.close.rotation, heightPercent);
                }
            }
            else
            {
                if (fullBodyPreview)
                {
                    transform.position = m_femalePreview.far.position;
                    transform.rotation = m_femalePreview.far.rotation;
                }
                else
                {
                    transform.position = UnityEngine.Vector3.Lerp(m_femalePreview.veryClose.position, m_femalePreview.close.position, heightPercent);
                    transform.rotation = UnityEngine.Quaternion.Lerp(m_femalePreview.veryClose.rotation, m_femalePreview.close.rotation, heightPercent);
                }
            }
        }

        /// <summary>
        /// Marker transforms for one gender; only their position and rotation are read.
        /// </summary>
        [System.Serializable]
        public class PreviewSet
        {
            public UnityEngine.Transform far;
            public UnityEngine.Transform close;
            public UnityEngine.Transform veryClose;
        }
    }

    /// <summary>
    /// Tracks a press that starts on this UI element and turns each drag step into a scaled Delta
    /// in the RectTransform's local units. Delta keeps its last value between drag events. It is
    /// cleared on pointer up, or when the pointer leaves the rectangle, after which drags are
    /// ignored until the next press.
    /// </summary>
    public class CharacterPreviewTouchPad : UnityEngine.MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IDragHandler, UnityEngine.EventSystems.IPointerUpHandler
    {
        /// <summary>
        /// Per-axis multipliers for the local pointer movement; (1, 1) passes it through unscaled.
        /// </summary>
        [UnityEngine.SerializeField]
        private UnityEngine.Vector2 m_sensitivity = UnityEngine.Vector2.one;
        [UnityEngine.SerializeField]
        private AxisOption m_axesToUse;

        private UnityEngine.RectTransform m_transform;
        /// <summary>
        /// Last pointer position in local coordinates, used as the reference for the next drag's
        /// movement.
        /// </summary>
        private UnityEngine.Vector2 m_pointerPos;
        private UnityEngine.Vector2 m_delta;
        private bool m_isPointerDown;

        public UnityEngine.Vector2 Delta => m_delta;

        public enum AxisOption
        {
            Both,
            OnlyHorizontal,
            OnlyVertical
        }

        /// <summary>
        /// Caches the RectTransform used by the coordinate conversion and the bounds test, and
        /// starts idle with a zero Delta.
        /// </summary>
        private void Start()
        {
            m_transform = GetComponent<UnityEngine.RectTransform>();
            m_isPointerDown = false;
            m_delta.Set(0f, 0f);
            ResetAxisValues();
        }

        public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
            //Log the beginning press and convert the event data into world corrdinates
            m_isPointerDown = true;
            // Stores the press point in the rectangle's local space so the first drag has a
            // starting point, converting with the press camera the event reports.
            UnityEngine.RectTransformUtility.ScreenPointToLocalPointInRectangle(m_transform, eventData.position, eventData.pressEventCamera, out m_pointerPos);
        }

        public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            //Double check that the player has initiated input on this UI element
            if (m_isPointerDown)
            {
                //Calculate the delta pointer movement from the last event passed
                var oldPointerPos = m_pointerPos;
                // m_pointerPos is overwritten with the new local point after the old one is kept,
                // so their difference is this step's movement.
                UnityEngine.RectTransformUtility.ScreenPointToLocalPointInRectangle(m_transform, eventData.position, eventData.pressEventCamera, out m_pointerPos);

                //Update the axis values but only if we're within the bounds
                if (m_pointerPos.x >= m_transform.rect.x && m_pointerPos.x <= m_transform.rect.xMax && m_pointerPos.y >= m_transform.rect.y && m_pointerPos.y <= m_transform.rect.yMax)
                {
                    // rect.x is the left edge and xMax the right, so edge points count as inside;
                    // e.g. a 200x100 rect centered on its pivot accepts x from -100 to 100.
                    UpdateAxisValues(m_pointerPos - oldPointerPos);
                }
                else
                {
                    //Disable further pointer triggers
                    ResetAxisValues();
                    // Once the pointer leaves, the press is over: later drags in the same gesture
                    // are ignored even if the pointer comes back inside.
                    m_isPointerDown = false;
                }
            }
        }

        /// <summary>
        /// Ends the gesture so Delta stops reporting movement once the pointer is released.
        /// </summary>
        public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
        {
            //Log the ending press
            m_isPointerDown = false;

            //Reset axis values
            ResetAxisValues();
        }

        /// <summary>
        /// Scales each selected component of the step. For example, a step of (5, 3) with
        /// sensitivity (2, 1) and OnlyHorizontal sets Delta.x to 10 and leaves Delta.y at 0.
        /// </summary>
        private void UpdateAxisValues(UnityEngine.Vector2 delta)
        {
            //Set horizontal axis delta
            if (m_axesToUse == AxisOption.Both || m_axesToUse == AxisOption.OnlyHorizontal)
            {
                m_delta.x = delta.x * m_sensitivity.x;
            }

            //Set vertical axis delta
            if (m_axesToUse == AxisOption.Both || m_axesToUse == AxisOption.OnlyVertical)
            {
                m_delta.y = delta.y * m_sensitivity.y;
            }
        }
        private void ResetAxisValues()
        {
            m_delta.Set(0f, 0f);
        }
    }
}
