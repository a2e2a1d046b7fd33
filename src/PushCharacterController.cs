using UnityEngine;

/// <summary>
/// Keeps the player from standing on this character's head: when the player lands on top of it,
/// the player is pushed off sideways.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class PushCharacterController : MonoBehaviour
{
    /// <summary>
    /// How far below the top of this character's controller a landing still counts as being on
    /// top of it.
    /// </summary>
    [SerializeField]
    private float m_maxOffset = 0.3f;

    /// <summary>
    /// How fast, in units per second, a character standing on top is pushed off.
    /// </summary>
    [SerializeField]
    private float m_pushSpeed = 3.0f;

    private CharacterController m_characterController;

    public CharacterController CharacterController
    {
        get
        {
            if (m_characterController == null)
            {
                m_characterController = GetComponent<CharacterController>();
            }
            return m_characterController;
        }
    }

    public float MaxOffset
    {
        get { return m_maxOffset; }
    }

    /// <summary>
    /// Moves the character that landed on top away from this one's centre on the horizontal
    /// plane. One standing straight over the centre is pushed forward.
    /// </summary>
    public void OnWasJumpedOn(CharacterController other)
    {
        Vector3 direction = other.transform.position - transform.position;
        direction.y = 0f;
        if (direction.sqrMagnitude < 0.0001f)
        {
            direction = transform.forward;
            direction.y = 0f;
        }

        other.Move(direction.normalized * m_pushSpeed * TimeManager.deltaTime);
    }
}
