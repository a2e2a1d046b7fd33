using UMA;
using UnityEngine;

namespace Beldavik.Customization
{
    /// <summary>
    /// Sits once in a scene and hands the scene's UMA generator to the avatars built at run time,
    /// and the player's male and female avatar templates to the player's classes.
    /// </summary>
    public class AvatarGeneratorContext : MonoBehaviour
    {
        [SerializeField]
        private UMAGeneratorBase m_umaGenerator;
        [SerializeField]
        private AvatarTemplate m_maleAvatarTemplate;
        [SerializeField]
        private AvatarTemplate m_femaleAvatarTemplate;

        private static AvatarGeneratorContext m_instance;

        public UMAGeneratorBase UMAGenerator
        {
            get { return m_umaGenerator; }
        }

        /// <summary>
        /// The player's avatar template of that gender: race, default proportions, skin and bare body.
        /// </summary>
        public AvatarTemplate GetAvatarTemplate(PlayerGender gender)
        {
            return gender == PlayerGender.Female ? m_femaleAvatarTemplate : m_maleAvatarTemplate;
        }

        /// <summary>
        /// The context of the loaded scene, also before it has woken, or null when there is none.
        /// </summary>
        public static AvatarGeneratorContext GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = FindObjectOfType<AvatarGeneratorContext>();
            }
            return m_instance;
        }

        void Awake()
        {
            m_instance = this;
        }

        void OnDestroy()
        {
            if (m_instance == this)
            {
                m_instance = null;
            }
        }
    }
}
