/*
 * Plays a 3D footstep sound at the horse's transform each time a foot lands. It picks the water
 * group or the ground group by a flag that the enter-water and exit-water methods set.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// Subset of <see cref="MonoBehaviour"/> which controls footsteps
/// variation selection.
/// </summary>
public class HorseFootstepsController : MonoBehaviour
{
    [SerializeField]
    private bool m_allowFootsteps;

    [SerializeField]
    private string m_groundFootstepsGroup;

    [SerializeField]
    private string m_waterFootstepsGroup;

    private bool m_isInWater;

    private void OnFootOnGround()
    {
        if (m_allowFootsteps)
        {
            // m_isInWater starts false, so ground sounds play until OnHorseEnterWater is called.
            if (m_isInWater)
            {
                MasterAudio.PlaySound3DAndForget(m_waterFootstepsGroup, transform);
            }
            else
            {
                MasterAudio.PlaySound3DAndForget(m_groundFootstepsGroup, transform);
            }
        }
    }

    private void OnHorseEnterWater()
    {
        m_isInWater = true;
    }

    private void OnHorseExitWater()
    {
        m_isInWater = false;
    }
}
