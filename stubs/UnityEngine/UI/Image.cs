// Stand-in for Unity's UI Image: keeps sprite, overrideSprite, fillAmount (clamped 0..1) and colour; renders nothing.
using System;

namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [NonSerialized] Sprite m_OverrideSprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        // As in Unity, reading overrideSprite gives the sprite shown: the override if set, else the sprite.
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; } }

        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }
}
