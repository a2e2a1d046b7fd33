/*
 * Gives the same map data as StandardMapMarker, except that the local-map position first removes
 * the world streaming offset before measuring the player's distance from this marker.
 */
using Beldavik.SceneManagement;
using UnityEngine;
using TeamUtility.IO;

namespace Beldavik.UI
{
	public class StreamingMapMarker : MapSceneMarker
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
				WorldMover streamingController = WorldMover.GetInstance();
				Vector3 playerDelta = Vector3.zero;
				if(streamingController != null)
				{
					// When a WorldMover instance exists, its currentMove is subtracted from the
					// player's position. With the player at (12,0,5), a currentMove of (10,0,0)
					// and the marker at the origin, the offset used is (2,0,5); without a
					// WorldMover the raw offset is used.
					playerDelta = controller.transform.position - streamingController.currentMove - transform.position;
				}
				else
				{
					playerDelta = controller.transform.position - transform.position;									
				}

				// The offset's X and Z are scaled by m_pixelsPerMeter and added to the local
				// point, whose Y is negated as on the world map.
				float dynamicXPos = m_positionOnLocalMap.x + (playerDelta.x * m_pixelsPerMeter);
				float dynamicYPos = - m_positionOnLocalMap.y + (playerDelta.z * m_pixelsPerMeter);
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
