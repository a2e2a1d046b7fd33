using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Beldavik.UI
{
	/// <summary>
	/// One row of the attribute list, bound to a single attribute ID: shows the shown class's value
	/// and spends one of its attribute points on the attribute when the increase button is pressed.
	/// </summary>
	public class AttributeField : MonoBehaviour, IPointerDownHandler
	{
		[SerializeField] private Text m_attributeNameText;
		[SerializeField] private Text m_attributeValueText;
		[SerializeField] private Text m_attributeTooltipText;
		[SerializeField] private Button m_increaseButton;

		private CharacterAttributeID m_attributeID;
		private PlayerClass m_playerClass;
		private bool m_listening;

		/// <summary>
		/// Raised after a point was spent on this attribute.
		/// </summary>
		public event Action<AttributeField> ValueChanged;
		/// <summary>
		/// Raised when the row is pressed, to show its tooltip.
		/// </summary>
		public event Action<AttributeField> ShowingTooltip;

		public void Initialize(CharacterAttributeID attributeID, string displayName, string tooltip)
		{
			m_attributeID = attributeID;
			m_attributeNameText.text = displayName;
			m_attributeTooltipText.text = tooltip;

			if (!m_listening)
			{
				m_increaseButton.onClick.AddListener(IncreaseValue);
				m_listening = true;
			}
		}

		public void OnPlayerClassChanged(PlayerClass playerClass)
		{
			m_playerClass = playerClass;
			UpdateContent();
		}

		private void UpdateContent()
		{
			m_attributeValueText.text = m_playerClass.Attributes.GetAttribute(m_attributeID).ToString();
		}

		/// <summary>
		/// Spends one unspent point of the shown class on this attribute; nothing happens without
		/// points.
		/// </summary>
		private void IncreaseValue()
		{
			if (m_playerClass == null || m_playerClass.AttributePoints <= 0)
			{
				return;
			}

			CharacterAttributes attributes = m_playerClass.Attributes;
			attributes.SetAttribute(m_attributeID, attributes.GetAttribute(m_attributeID) + 1);
			m_playerClass.AttributePoints--;
			UpdateContent();

			if (ValueChanged != null)
			{
				ValueChanged(this);
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (ShowingTooltip != null)
			{
				ShowingTooltip(this);
			}
		}
	}
}
