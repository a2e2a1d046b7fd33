/*
 * Every frame, snaps this object's world position and rotation onto the target; an unset target
 * leaves it where it is.
 */
using UnityEngine;

public class CopyTransformPosition : MonoBehaviour
{
	[SerializeField]
	private Transform m_target;

	public Transform Target
	{
		get { return m_target; }
		set { m_target = value; }
	}

	void Update()
	{
		if(m_target != null)
		{
			transform.position = m_target.position;
			transform.rotation = m_target.rotation;
		}
	}
}
