/*
 * Draws one buff's icon with a cooldown layer whose fill shrinks as the buff progresses.
 * Initialize binds a buff, Update refreshes the fill each frame while it is bound, and Cleanup
 * unbinds it so Update stops reading it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.UI
{
    public class BuffIcon : MonoBehaviour
    {
        [SerializeField]
        private Image   m_icon;
        [SerializeField]
        private Image   m_cooldownLayer;

        private Buff    m_buff;

        public void Initialize(Buff buff)
        {
            m_icon.overrideSprite       = buff.Icon;
            // The fill shows the part that remains: a Progress of 0.25 gives 0.75.
            m_cooldownLayer.fillAmount  = (1.0f - buff.Progress);
            m_buff                      = buff;
        }

        public void Cleanup()
        {
            m_buff = null;
        }

        void Update()
        {
            if (m_buff != null)
            {
                m_cooldownLayer.fillAmount = (1.0f - m_buff.Progress);
            }
        }
    }
}
