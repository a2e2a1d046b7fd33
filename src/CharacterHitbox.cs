using UnityEngine;
using UnityEngine.Events;

//---------------------------------------------------------------
/// <summary>
/// A collider volume that attacks can hit (body, head, ...). It names the character it belongs
/// to through Root.
/// </summary>
//---------------------------------------------------------------
public class CharacterHitbox : MonoBehaviour
{
    //--------------------------------------------------------------
    // Attributes
    //--------------------------------------------------------------

    /// <summary>
    /// The object of the character that owns this hitbox. When unset, the nearest
    /// Character up the hierarchy is used, or else the hierarchy's root.
    /// </summary>
    [SerializeField] private Transform m_root;

    [Header("Events")]

    /// <summary>
    /// Raised when an attack hits this hitbox.
    /// </summary>
    [SerializeField] private UnityEvent m_onHit;

    //--------------------------------------------------------------
    // Properties
    //--------------------------------------------------------------

    /// <summary>
    /// Gets the object of the character that owns this hitbox.
    /// </summary>
    public Transform Root
    {
        get
        {
            if (m_root == null)
            {
                Character character = GetComponentInParent<Character>();
                m_root = character != null ? character.transform : transform.root;
            }
            return m_root;
        }
    }

    //--------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------

    /// <summary>
    /// Called by the attack that hit this hitbox, after its damage is applied.
    /// </summary>
    /// <param name="hitInfo">The hit.</param>
    public void OnHit(AttackHitInfo hitInfo)
    {
        m_onHit.Invoke();
    }
}
