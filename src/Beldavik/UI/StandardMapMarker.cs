/*
 * Supplies the map UI with this scene's fast travel group, local map sprite and player placement.
 * The world-map position is a fixed serialized point, while the local-map position and the
 * rotation are recomputed from the live player on every read.
 */
using UnityEngine;

namespace Beldavik.UI
{
	public class StandardMapMarker : MapSceneMarker
	{
		[SerializeField] private int m_fastTravelGroup;
		[SerializeField] private Sprite m_localMapTexture;
		[SerializeField] private Vector2 m_positionOnLocalMap;
		[SerializeField] private Vector2 m_positionOnWorldMap;
		[SerializeField] private float m_pixelsPerMeter;

		public override int FastTravelGroup { get { return m_fastTravelGroup; } }
		public override Sprite LocalMapTexture { get { return m_localMapTexture; } }		
		public override Vector2 WorldPlayerPosition { get { return new Vector2(m_positionOnWorldMap.x, - m_positionOnWorldMap.y); } }
		public override Vector2 LocalPlayerPosition 
		{ 
			get 
			{
				PlayerController controller = PlayerController.GetInstance();
				Vector3 positionDelta = controller.transform.position - transform.position;
				float dynamicXPos = m_positionOnLocalMap.x + (positionDelta.x * m_pixelsPerMeter);
				// World X and Z offsets from this marker become map X and Y. With the marker at
				// the origin, the player at (2,0,3), 10 pixels per meter and a local point of
				// (100,50), the result is (120,-20).
				float dynamicYPos = - m_positionOnLocalMap.y + (positionDelta.z * m_pixelsPerMeter);
				return new Vector2(dynamicXPos, dynamicYPos); 
			} 
		}
		public override Quaternion PlayerRotation
		{
			get
			{
				PlayerController controller = PlayerController.GetInstance();
				return Quaternion.Euler(-Vector3.forward * controller.transform.eulerAngles.y);
			}
		}
		

		void Reset()
		{
			m_fastTravelGroup = -1;
			m_localMapTexture = null;
		}
	}
}
