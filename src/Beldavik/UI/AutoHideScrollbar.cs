/*
 * Hides the chosen horizontal or vertical scrollbar object when the ScrollRect's matching
 * scrollbar reports a size of 1 or more, which means the content fits in the viewport, and shows
 * it again once the size drops below 1. Each axis is polled every frame, but visibility is only
 * changed when its size differs from the last one seen.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Beldavik.UI
{
	[RequireComponent(typeof(ScrollRect))]
	public class AutoHideScrollbar: MonoBehaviour
	{
		[SerializeField] bool m_horizontal;
		[SerializeField] bool m_vertical;
		[SerializeField] private GameObject m_horizontalScrollbar;
		[SerializeField] private GameObject m_verticalScrollbar;
		[SerializeField] QuestLogWindow m_questLogWindow;


		ScrollRect m_scrollRect;
		float m_lastHorizontalScrollbarSize;
		float m_lastVerticalScrollbarSize;



		void Awake()
		{
			m_scrollRect = GetComponent<ScrollRect>();
			// A scrollbar never reports a size of -1, so the first Update always sees a change and
			// sets the initial visibility.
			m_lastHorizontalScrollbarSize = -1;
			m_lastVerticalScrollbarSize = -1;
		}



		
		public void Update()
		{
			// An axis is handled only when it is enabled and both the ScrollRect's scrollbar and
			// the object to toggle are assigned.
			if (m_horizontal && m_scrollRect.horizontalScrollbar != null && m_horizontalScrollbar != null)
			{
				//We check if the size has been changed because we must know when it's 1.
				if (!Mathf.Approximately(m_scrollRect.horizontalScrollbar.size, m_lastHorizontalScrollbarSize))
				{
					m_lastHorizontalScrollbarSize = m_scrollRect.horizontalScrollbar.size;

					//Enable/disable the scrollbars
					if (m_lastHorizontalScrollbarSize >= 1)
					{
						m_horizontalScrollbar.gameObject.SetActive(false);
					}
					else
					{
						m_horizontalScrollbar.gameObject.SetActive(true);
					}
				}
			}
			
			if (m_vertical && m_scrollRect.verticalScrollbar != null && m_verticalScrollbar != null)
			{
				//We check if the size has been changed because we must know when it's 1.
				if (!Mathf.Approximately(m_scrollRect.verticalScrollbar.size, m_lastVerticalScrollbarSize))
				{
					m_lastVerticalScrollbarSize = m_scrollRect.verticalScrollbar.size;

					//Enable/disable the scrollbars
					if (m_lastVerticalScrollbarSize >= 1)
					{
						m_verticalScrollbar.gameObject.SetActive(false);
					}
					else
					{
						m_verticalScrollbar.gameObject.SetActive(true);
					}
				}
			}
		}
	}
}
