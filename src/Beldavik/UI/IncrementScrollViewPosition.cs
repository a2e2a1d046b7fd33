/*
 * Scrolls a vertical scroll view up or down by four children's worth of its normalized 0 to 1
 * range on each call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.UI {
	[RequireComponent(typeof(ScrollRect))]
	public class IncrementScrollViewPosition : MonoBehaviour {
		ScrollRect m_scrollView;

		void Awake() {
			m_scrollView = GetComponent<ScrollRect>();
		}

		public void ScrollUp() {
			float newPosition = m_scrollView.verticalNormalizedPosition;
			// With 20 children the step is 4/20 = 0.2, so 0.7 becomes 0.9, and Clamp01 keeps the
			// result between 0 and 1.
			newPosition = Mathf.Clamp01(newPosition + (1f / m_scrollView.content.childCount) * 4);
			m_scrollView.verticalNormalizedPosition = newPosition;
		}

		public void ScrollDown() {
			float newPosition = m_scrollView.verticalNormalizedPosition;
			newPosition = Mathf.Clamp01(newPosition - (1f / m_scrollView.content.childCount) * 4);
			m_scrollView.verticalNormalizedPosition = newPosition;
		}
	}
}
