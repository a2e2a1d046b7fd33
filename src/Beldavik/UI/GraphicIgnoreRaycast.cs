/*
 * Makes a UI graphic ignore canvas raycasts by rejecting every point, so clicks pass through to
 * whatever lies beneath it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.UI {
	public class GraphicIgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter {
		#region ICanvasRaycastFilter
		public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) {
			return false;
		}
		#endregion
	}
}
