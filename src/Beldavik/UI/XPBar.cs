/*
 * Fills an Image with the player's progress through the current level, read from the player's
 * ILevelingCharacter and refreshed on its XPChanged event. With animation on, Update eases toward
 * the new fill; otherwise the fill is set at once and Update stays disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.UI
{
    [RequireComponent(typeof(Image))]
    public class XPBar : MonoBehaviour
    {
        [SerializeField]
        private bool  m_animate;
        [SerializeField]
        private float m_animationSpeed = 1.0f;

        private ILevelingCharacter  m_character;
        private Image               m_image;
        private float               m_fillTarget;
        
        void Start()
        {
            m_image         = GetComponent<Image>();
            m_fillTarget    = 0.0f;

            GameObject playerGO = PlayerController.GetGameObject();
            m_character = playerGO.GetComponent<ILevelingCharacter>();
            m_character.XPChanged += HandleXPChanged;
            // Progress within the level: experience 150, with the level running from 100 to 300,
            // gives 50 / 200 = 0.25.
            m_fillTarget = (float)(m_character.Experience - m_character.PreviousLevelExperience) / 
                (float)(m_character.NextLevelExperience - m_character.PreviousLevelExperience);
            m_image.fillAmount = m_fillTarget;

            enabled = m_animate;
        }
        
        void Update()
        {
            if (!Mathf.Approximately(m_image.fillAmount, m_fillTarget))
            {
                // Each frame Lerp closes a share of the gap equal to speed times delta time,
                // clamped to 1.
                m_image.fillAmount = Mathf.Lerp(m_image.fillAmount, m_fillTarget, m_animationSpeed * TimeManager.deltaTime);
            }
        }

        void OnDestroy()
        {
            if (m_character != null)
            {
                m_character.XPChanged -= HandleXPChanged;
            }
        }

        private void HandleXPChanged(ILevelingCharacter character)
        {
            float fillAmount = (float)(character.Experience - character.PreviousLevelExperience) / (float)(character.NextLevelExperience - character.PreviousLevelExperience);
            if (m_animate)
            {
                m_fillTarget = fillAmount;
                // A smaller target, as after crossing into a new level, restarts the bar from
                // empty so it grows instead of shrinking. Fill 0.9 with a new target of 0.2 resets
                // to 0, then eases up to 0.2.
                if (m_fillTarget < m_image.fillAmount)
                {
                    m_image.fillAmount = 0.0f;
                }
            }
            else
            {
                m_image.fillAmount = fillAmount;
            }
        }
    }
}
