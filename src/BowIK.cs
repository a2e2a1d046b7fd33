using UnityEngine;

//---------------------------------------------------------------
/// <summary>
/// Bends a bow's string toward the drawing hand. While drawn, the string bone follows the IK goal
/// (the string-hand socket, with an offset); released, it springs back to its rest pose.
/// </summary>
//---------------------------------------------------------------
public class BowIK : MonoBehaviour
{
    //--------------------------------------------------------------
    // Attributes
    //--------------------------------------------------------------

    /// <summary>
    /// The bone at the middle of the bow string.
    /// </summary>
    [SerializeField] private Transform m_stringBone;

    /// <summary>
    /// Speed (units per second) at which a released string returns to rest.
    /// </summary>
    [SerializeField] private float m_releaseSpeed = 10.0f;

    private Transform m_goal;
    private Vector3 m_goalPositionOffset;
    private Quaternion m_goalRotationOffset = Quaternion.identity;
    private Vector3 m_restLocalPosition;
    private Quaternion m_restLocalRotation;
    private bool m_isDrawn;

    //--------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------

    private void Awake()
    {
        if (m_stringBone != null)
        {
            m_restLocalPosition = m_stringBone.localPosition;
            m_restLocalRotation = m_stringBone.localRotation;
        }
        m_isDrawn = false;
    }

    private void LateUpdate()
    {
        if (m_stringBone == null)
            return;

        if (m_isDrawn && m_goal != null)
        {
            m_stringBone.position = m_goal.TransformPoint(m_goalPositionOffset);
            m_stringBone.rotation = m_goal.rotation * m_goalRotationOffset;
        }
        else if (!m_isDrawn)
        {
            m_stringBone.localPosition = Vector3.MoveTowards(m_stringBone.localPosition, m_restLocalPosition, m_releaseSpeed * TimeManager.deltaTime);
            if (m_stringBone.localPosition == m_restLocalPosition)
                m_stringBone.localRotation = m_restLocalRotation;
        }
    }

    /// <summary>
    /// Sets the goal the drawn string follows.
    /// </summary>
    /// <param name="goal">Goal transform (the string-hand socket).</param>
    /// <param name="positionOffset">Position offset in the goal's space.</param>
    /// <param name="rotationOffset">Rotation offset relative to the goal.</param>
    public void SetIKGoal(Transform goal, Vector3 positionOffset, Quaternion rotationOffset)
    {
        m_goal = goal;
        m_goalPositionOffset = positionOffset;
        m_goalRotationOffset = rotationOffset;
    }

    /// <summary>
    /// Starts drawing the string: it follows the goal.
    /// </summary>
    public void Draw()
    {
        m_isDrawn = true;
    }

    /// <summary>
    /// Releases the string: it springs back to rest.
    /// </summary>
    public void Release()
    {
        m_isDrawn = false;
    }

    /// <summary>
    /// Puts the string back to rest at once.
    /// </summary>
    public void SnapBack()
    {
        m_isDrawn = false;
        if (m_stringBone != null)
        {
            m_stringBone.localPosition = m_restLocalPosition;
            m_stringBone.localRotation = m_restLocalRotation;
        }
    }
}
