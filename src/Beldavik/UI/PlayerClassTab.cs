/*
 * A tab for one player class that raises Clicked on pointer down. It shows the selected sprite
 * when the current content matches its own class and the normal sprite otherwise. It also tints
 * its child text by whether the tab is interactable.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Beldavik.UI
{
	[RequireComponent(typeof(Image))]
	public class PlayerClassTab: MonoBehaviour, IPointerDownHandler
	{
		[SerializeField] Sprite m_normal;
		[SerializeField] Sprite m_selected;
		[SerializeField] PlayerClassType m_content;
		[SerializeField] Color m_enabledColor = Color.white;
		[SerializeField] Color m_disabledColor = Color.white;


		Image m_image;
		Text m_text;
		bool m_interactable;



		public event Action<PlayerClassTab> Clicked;



		public PlayerClassType Content
		{
			get
			{
				return m_content;
			}
		}
		public bool Interactable
		{
			get
			{
				return m_interactable;
			}
			set
			{
				m_interactable = value;

				m_text.color = m_interactable ? m_enabledColor : m_disabledColor;
			}
		}



		void Awake()
		{
			m_text = GetComponentInChildren<Text>();
			m_image = GetComponent<Image>();
			// Every tab starts out showing the selected sprite until OnContentChanged is called.
			m_image.overrideSprite = m_selected;
			Interactable = true;
		}
		public void OnContentChanged(PlayerClassType content)
		{
			if (content == m_content)
			{
				m_image.overrideSprite = m_selected;
			}
			else
			{
				m_image.overrideSprite = m_normal;
			}
		}



		#region Event Handlers
		public void OnPointerDown(PointerEventData eventData)
		{
			// Presses on a non-interactable tab are dropped, as are presses that have no
			// subscriber.
			if (m_interactable && Clicked != null)
			{
				Clicked(this);
			}
		}
		#endregion
	}
}
