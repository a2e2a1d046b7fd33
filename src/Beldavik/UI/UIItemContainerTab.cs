using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Beldavik.UI
{
    /// <summary>
    /// A tab of the container screen for one mode (Take or Give); pressing it raises Clicked, and
    /// it shows its selected sprite while its mode is the screen's.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class UIItemContainerTab : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField]
        private Sprite m_normal;
        [SerializeField]
        private Sprite m_selected;
        [SerializeField]
        private ItemContainerMode m_mode;

        private Image m_image;

        public event Action<UIItemContainerTab> Clicked;

        public ItemContainerMode Mode
        {
            get { return m_mode; }
        }

        private void Awake()
        {
            m_image = GetComponent<Image>();
            m_image.overrideSprite = m_normal;
        }

        public void OnModeChanged(ItemContainerMode mode)
        {
            m_image.overrideSprite = mode == m_mode ? m_selected : m_normal;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (Clicked != null)
            {
                Clicked(this);
            }
        }
    }
}
