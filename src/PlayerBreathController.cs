using Beldavik.UI;
using UnityEngine;

/// <summary>
/// The player's air supply, in seconds of breath. It runs down while the player swims under water
/// and refills above it. The HUD's breath meter shows it while it is not full.
/// </summary>
public class PlayerBreathController : MonoBehaviour
{
    /// <summary>
    /// Air supply of a full breath, in seconds.
    /// </summary>
    [SerializeField]
    private float m_maxAirSupply = 30f;

    /// <summary>
    /// Seconds of air regained per second above water.
    /// </summary>
    [SerializeField]
    private float m_refillRate = 10f;

    private float m_airSupply;
    private bool m_isUnderwater;

    void Awake()
    {
        m_airSupply = m_maxAirSupply;
        m_isUnderwater = false;
    }

    void Update()
    {
        if (m_isUnderwater)
        {
            m_airSupply = Mathf.Max(0f, m_airSupply - TimeManager.deltaTime);
        }
        else if (m_airSupply < m_maxAirSupply)
        {
            m_airSupply = Mathf.Min(m_maxAirSupply, m_airSupply + m_refillRate * TimeManager.deltaTime);
        }

        UpdateBreathMeter();
    }

    public float GetAirSupply()
    {
        return m_airSupply;
    }

    public void SetAirSupply(float airSupply)
    {
        m_airSupply = Mathf.Clamp(airSupply, 0f, m_maxAirSupply);
        UpdateBreathMeter();
    }

    /// <summary>
    /// The meter is shown while the breath is not full, under water or refilling, and hidden when
    /// it is full again.
    /// </summary>
    private void UpdateBreathMeter()
    {
        UIInterface ui = UIInterface.Instance;
        if (ui == null || ui.BreathMeter == null)
        {
            return;
        }

        if (m_isUnderwater || m_airSupply < m_maxAirSupply)
        {
            ui.BreathMeter.Show();
            ui.BreathMeter.SetFillAmount(m_maxAirSupply > 0f ? m_airSupply / m_maxAirSupply : 0f);
        }
        else
        {
            ui.BreathMeter.Hide();
        }
    }

    /// <summary>
    /// Sent by PlayerController.OnUnderwaterEnter.
    /// </summary>
    private void OnPlayerUnderwaterEnter()
    {
        m_isUnderwater = true;
    }

    /// <summary>
    /// Sent by PlayerController.OnUnderwaterExit.
    /// </summary>
    private void OnPlayerUnderwaterExit()
    {
        m_isUnderwater = false;
    }
}
