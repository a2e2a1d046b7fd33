using UnityEngine;

namespace Beldavik.UI
{
	/// <summary>
	/// This class is used by the world map UI and the local map UI, which must retrieve a position on a map to display the player.
	/// There is only one marker per scene.
	/// </summary>
	public abstract class MapSceneMarker : MonoBehaviour
	{
		protected static MapSceneMarker m_instance;
		
		public bool HasLocalMap { get { return LocalMapTexture != null; } }
		public abstract int FastTravelGroup { get; }
		public abstract Sprite LocalMapTexture { get; }
		public abstract Vector2 WorldPlayerPosition { get; }
		public abstract Vector2 LocalPlayerPosition { get; }
		public abstract Quaternion PlayerRotation { get; }

		/// <summary>
		/// The first marker to wake becomes the instance; later ones only log a warning and are
		/// never returned.
		/// </summary>
		protected virtual void Awake()
		{
			if(m_instance == null)
			{
				m_instance = this;
			}
			else
			{
				Debug.LogWarning("You shouldn't have more than one world map markers in the scene");
			}
		}

		/// <summary>
		/// Returns null until some marker has woken in the scene.
		/// </summary>
		public static MapSceneMarker FindMarker()
		{
			return m_instance;
		}
	}
}
