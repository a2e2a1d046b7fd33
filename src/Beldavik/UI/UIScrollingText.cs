/*
 * Scrolls a one-line label like a marquee when its main text is wider than this object. It waits
 * scrollDelay seconds, then slides the layout root left at scrollSpeed units per second. When the
 * duplicate text reaches the main text's starting point, it snaps back and repeats.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Beldavik.UI {
	public class UIScrollingText : MonoBehaviour {
		[SerializeField]
		RectTransform layoutRoot;
		[SerializeField]
		Text mainTextField;
		[SerializeField]
		Text secondaryTextField;
		[SerializeField]
		float scrollSpeed;
		[SerializeField]
		float scrollDelay;

		RectTransform rectTransform;

		public string text {
			get {
				return mainTextField.text;
			}
			set {
				mainTextField.text = value;
				secondaryTextField.text = value;
				// Setting new text restarts the scroll from the left.
				layoutRoot.anchoredPosition = Vector2.zero;
			}
		}

		void Awake() {
			rectTransform = GetComponent<RectTransform>();
		}
		void Start() {
			StartCoroutine(Scroll());
		}

		IEnumerator Scroll() {
			while (true) {
				if (mainTextField.rectTransform.sizeDelta.x > rectTransform.sizeDelta.x) {
					yield return new WaitForSeconds(scrollDelay);
					while (true) {
						layoutRoot.anchoredPosition -= Vector2.right * scrollSpeed * Time.deltaTime;
						// With the secondary copy at x = 300 and a speed of 50, one pass takes
						// about 6 seconds. Snapping back to zero looks seamless because both
						// fields show the same text.
						if (layoutRoot.anchoredPosition.x <= -secondaryTextField.rectTransform.anchoredPosition.x) {
							layoutRoot.anchoredPosition = Vector2.zero;
							break;
						}
						yield return null;
					}
				}
				yield return null;
			}
		}
	}
}
