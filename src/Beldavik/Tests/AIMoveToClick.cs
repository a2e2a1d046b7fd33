/*
 * While the left mouse button is held, each frame casts a ray from the camera through the cursor
 * against groundMask. A hit moves the marker there and writes the point as "destination" into the
 * rig's working memory, and a miss hides the marker.
 */
using UnityEngine;
using RAIN.Core;

namespace Beldavik.Tests 
{
	public class AIMoveToClick : MonoBehaviour
	{   
		public Camera mainCamera;
		public AIRig aiRig;
		public Transform clickMarker;
		public LayerMask groundMask;

		void Start()
		{
			clickMarker.gameObject.SetActive(false);
		}

		void Update()
		{
			if (Input.GetMouseButton(0))
			{
				Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, Mathf.Infinity, groundMask))
				{
					clickMarker.gameObject.SetActive(true);
					clickMarker.position = hit.point;
					aiRig.AI.WorkingMemory.SetItem<Vector3>("destination", hit.point);
				}
				else
				{
					clickMarker.gameObject.SetActive(false);
				}
			}
		}
	}
}
