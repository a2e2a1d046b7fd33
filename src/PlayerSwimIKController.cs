using RootMotion.FinalIK;
using UnityEngine;

/// <summary>
/// Bends the swimmer's body along the camera's view while swimming under the surface. It is
/// switched on and off with swimming (Enable/Disable); IsEnabled says each frame whether the IK
/// may act now. The IK weight blends in and out rather than jumping.
/// </summary>
public class PlayerSwimIKController : MonoBehaviour
{
    /// <summary>
    /// The solver that turns the body toward the swim target.
    /// </summary>
    [SerializeField]
    private AimIK m_swimIK;

    /// <summary>
    /// How fast the IK weight blends, per second.
    /// </summary>
    [SerializeField]
    private float m_blendSpeed = 2f;

    /// <summary>
    /// How far ahead of the body, along the camera's view, the swim target is placed.
    /// </summary>
    [SerializeField]
    private float m_targetDistance = 10f;

    private Transform m_target;
    private float m_weight;
    private bool m_isActive;
    private bool m_isEnabled;

    /// <summary>
    /// Whether the IK may act now (the swimmer is settled under the surface).
    /// </summary>
    public bool IsEnabled
    {
        get { return m_isEnabled; }
        set { m_isEnabled = value; }
    }

    void Awake()
    {
        m_target = new GameObject("_swim_target").transform;
        m_target.SetParent(transform, false);
        m_weight = 0f;
        m_isActive = false;
        m_isEnabled = false;

        if (m_swimIK != null)
        {
            m_swimIK.solver.IKPositionWeight = 0f;
            m_swimIK.solver.target = m_target;
        }
    }

    /// <summary>
    /// Starts the swim IK, when swimming begins.
    /// </summary>
    public void Enable()
    {
        m_isActive = true;
    }

    /// <summary>
    /// Stops the swim IK, when swimming ends; the weight then blends out.
    /// </summary>
    public void Disable()
    {
        m_isActive = false;
        m_isEnabled = false;
    }

    void LateUpdate()
    {
        float targetWeight = m_isActive && m_isEnabled ? 1f : 0f;
        m_weight = Mathf.MoveTowards(m_weight, targetWeight, m_blendSpeed * TimeManager.deltaTime);

        PlayerController player = PlayerController.GetInstance();
        if (player != null && player.Camera != null)
        {
            m_target.position = transform.position + player.Camera.transform.forward * m_targetDistance;
        }

        if (m_swimIK != null)
        {
            m_swimIK.solver.IKPositionWeight = m_weight;
        }
    }
}
