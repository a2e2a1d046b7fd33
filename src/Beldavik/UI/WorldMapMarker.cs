/*
 * Marks a scene that has only the world map. It supplies no local texture, places the player by
 * converting their offset from this marker into map pixels, and turns the player's yaw into an
 * icon rotation.
 */
namespace Beldavik.UI
{
    using UnityEngine;
    using Beldavik.UI;
    using Beldavik.SceneManagement;

    public class WorldMapMarker : MapSceneMarker
    {
        [SerializeField]
        private int m_fastTravelGroup;
        [SerializeField]
        private Vector2 m_positionOnWorldMap = default;
        [SerializeField]
        private float m_pixelsPerMeter;

        public override int FastTravelGroup => m_fastTravelGroup;
        public override Sprite LocalMapTexture => null;
        public override Vector2 WorldPlayerPosition
        {
            get
            {
                var player = PlayerController.GetInstance();
                var worldMover = WorldMover.GetInstance();
                var distanceFromCenter = Vector3.zero;
                if (worldMover != null)
                {
                    // When a WorldMover exists, its currentMove is subtracted before the offset
                    // from the marker is measured.
                    distanceFromCenter = player.transform.position - worldMover.currentMove - transform.position;
                }
                else
                {
                    distanceFromCenter = player.transform.position - transform.position;
                }
                // For example, with the marker at (1000, 500) on the map and 2 pixels per meter, a
                // player 10 m along x and 20 m along z from the marker maps to (1020, -460).
                return new Vector2(m_positionOnWorldMap.x + distanceFromCenter.x * m_pixelsPerMeter, -m_positionOnWorldMap.y + distanceFromCenter.z * m_pixelsPerMeter);
            }
        }
        public override Vector2 LocalPlayerPosition => Vector3.zero;
        public override Quaternion PlayerRotation
        {
            get
            {
                var player = PlayerController.GetInstance();
                // A yaw of y becomes a z rotation of -y, so 90 degrees of yaw gives the icon -90.
                return Quaternion.Euler(-Vector3.forward * player.transform.eulerAngles.y);
            }
        }

        private void Reset()
        {
            m_fastTravelGroup = -1;
        }
    }

}
