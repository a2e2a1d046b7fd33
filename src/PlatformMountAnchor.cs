using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A ledge the player can climb onto out of the water. Its transform sits on the edge the hands
/// grab and faces onto the platform. A swimmer touching its trigger is offered the climb.
/// </summary>
[RequireComponent(typeof(Collider))]
public class PlatformMountAnchor : MonoBehaviour
{
    [SerializeField]
    private UnityEvent m_onMountBegin;

    [SerializeField]
    private UnityEvent m_onMountEnd;

    /// <summary>
    /// The direction the climbing player faces.
    /// </summary>
    public Vector3 GrabAngle
    {
        get { return transform.forward; }
    }

    /// <summary>
    /// World point of the edge the hands are aligned to.
    /// </summary>
    public Vector3 GrabEdge
    {
        get { return transform.position; }
    }

    public void OnMountBegin()
    {
        m_onMountBegin.Invoke();
    }

    public void OnMountEnd()
    {
        m_onMountEnd.Invoke();
    }

    private void OnTriggerEnter(Collider other)
    {
        PlayerController player = other.GetComponentInParent<PlayerController>();
        if (player != null)
        {
            player.OnBeginTouchPlatformMountAnchor(this);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        PlayerController player = other.GetComponentInParent<PlayerController>();
        if (player != null)
        {
            player.OnEndTouchPlatformMountAnchor(this);
        }
    }
}
