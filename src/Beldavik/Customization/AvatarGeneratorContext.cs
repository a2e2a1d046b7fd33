using UMA;
using UnityEngine;

namespace Beldavik.Customization
{
    /// <summary>
    /// Sits once in a scene and hands the scene's UMA generator to the avatars built at run time.
    /// </summary>
    public class AvatarGeneratorContext : MonoBehaviour
    {
        [SerializeField]
        private UMAGeneratorBase m_umaGenerator;

        private static AvatarGeneratorContext m_instance;

        public UMAGeneratorBase UMAGenerator
        {
            get { return m_umaGenerator; }
        }

        /// <summary>
        /// The context of the loaded scene, or null when there is none.
        /// </summary>
        public static AvatarGeneratorContext GetInstance()
        {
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
