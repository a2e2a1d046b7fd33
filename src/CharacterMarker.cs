/*
 * Marks a character's place in the editor with a volume (center, radius, height) drawn as a box
 * gizmo plus a forward arrow. RuntimeAvatarGenerator switches the box off in Start through
 * DrawGizmo.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class CharacterMarker : MonoBehaviour
{
	[SerializeField]
	private Vector3 m_center;
	
	[SerializeField]
	private float m_radius;
	
	[SerializeField]
	private float m_height;
	
	[SerializeField]
	private bool m_drawGizmo = true;
	
	[SerializeField]
	[FormerlySerializedAs("m_color")]
	private Color m_markerColor = new Color32(48, 210, 56, 150);
	
	[SerializeField]
	private Color m_arrowColor = new Color32(210, 48, 56, 150);
	
	public Vector3 Center {
		get { return m_center; }
		set { m_center = value; }
	}
	
	public float Radius {
		get { return m_radius; }
		set { m_radius = value; }
	}
	
	public float Height {
		get { return m_height; }
		set { m_height = value; }
	}
	
	public Color MarkerColor {
		get { return m_markerColor; }
		set { m_markerColor = value; }
	}
	
	public Color ArrowColor {
		get { return m_arrowColor; }
		set { m_arrowColor = value; }
	}
	
	public bool DrawGizmo {
		get { return m_drawGizmo; }
		set { m_drawGizmo = value; }
	}
	
	void Reset()
	{
		m_markerColor = new Color32(48, 210, 56, 150);
		m_arrowColor = new Color32(210, 48, 56, 150);
		// These defaults describe a standing human: a center of 0.92 and a height of 1.7 make the
		// box span about 0.07 to 1.77 above the pivot.
		m_center = new Vector3(0.0f, 0.92f, 0.0f);
		m_radius = 0.3f;
		m_height = 1.7f;
		m_drawGizmo = true;
	}
	
	void OnDrawGizmos()
	{
		Color saveColor = Gizmos.color;
		Gizmos.color = m_markerColor;
		if (m_drawGizmo) {
			Matrix4x4 savedMatrix = Gizmos.matrix;
			// Drawing in local space makes the box rotate and scale with the object, and a radius
			// of 0.3 gives a 0.6 by 1.7 by 0.6 box.
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.DrawCube(m_center, new Vector3(m_radius * 2.0f, m_height, m_radius * 2.0f));
			Gizmos.matrix = savedMatrix;
		}
		// The arrow is drawn even when DrawGizmo is off, and here m_center is added as a
		// world-space offset.
		Utility.GizmoDrawArrow(transform.position + m_center + transform.forward * m_radius, transform.forward * 0.75f, m_arrowColor, 0.5f, 20.0f);
		Gizmos.color = saveColor;
	}
}
