/*
 * Sets Unity's scene-wide RenderSettings fog flag on, off, or to its opposite state.
 */
using UnityEngine;

public class ChangeFogVisibility : MonoBehaviour {

	public void ToggleFog() {

		RenderSettings.fog = !RenderSettings.fog;

	}

	public void EnableFog() {

		RenderSettings.fog = true;


	}

public void DisableFog() {

		RenderSettings.fog = false;
		}

}
