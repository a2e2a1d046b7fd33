/*
 * Forwards a named button press to MobileInputAdapter for use from UI events.
 */
using UnityEngine;

namespace Beldavik.UI
{
	public class UISimulateInput : MonoBehaviour
	{
		public void Simulate(string buttonName)
		{
			MobileInputAdapter.SimulateInput(buttonName);
		}
	}
}
