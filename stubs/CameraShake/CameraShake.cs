// Stands for the camera-shake asset on the player's main camera (global CameraShake): it receives the OnCameraShake
// message that the player's critical hits and the dragon's footfalls send with the name of one of its profiles. For
// the profile's time the camera is moved about where its rig put it that frame, by up to the profile's strength in
// metres; then it stays where the rig puts it. Each shake is logged with its profile's name.
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class CameraShake : MonoBehaviour
{
    /// <summary>A named shake: how far (metres) and how long (seconds) the camera shakes.</summary>
    [Serializable]
    public class Profile
    {
        public string name;
        public float strength;
        public float time;
    }

    public List<Profile> profiles = new List<Profile>();

    Profile m_shaking;
    float m_endTime;
    Vector3 m_offset;

    void OnCameraShake(string profile)
    {
        Profile found = profiles.Find(p => p.name == profile);
        if (found == null)
        {
            Debug.LogWarning("No camera shake profile " + profile);
            return;
        }
        m_shaking = found;
        m_endTime = Time.time + found.time;
        Debug.Log("Camera shake: " + profile);
    }

    // Back where the rig put the camera before anything moves it this frame.
    void Update()
    {
        transform.position -= m_offset;
        m_offset = Vector3.zero;
    }

    // After the rig's own LateUpdate, which comes first on the camera.
    void LateUpdate()
    {
        if (m_shaking == null || Time.time > m_endTime)
        {
            m_shaking = null;
            return;
        }
        float strength = m_shaking.strength;
        m_offset = new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), Random.Range(-strength, strength));
        transform.position += m_offset;
    }
}
