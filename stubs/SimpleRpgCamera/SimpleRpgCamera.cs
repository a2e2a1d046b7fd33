// Stands for the "Simple RPG Camera" asset (global namespace): the third-person camera on the player's camera prefab.
// It keeps its target, its view presets (with the reticle and aim-ray offsets), its aim target and the renderers to
// fade; after each frame's movement it places itself behind its target at its distance, turned by InputRotation
// (x = yaw, y = pitch, in degrees), or behind the target's own facing while stayBehindTarget is set. Reading the
// mouse is the host's part: it sets InputRotation and distance.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SimpleRpgCamera : MonoBehaviour
{
    /// <summary>One view preset of the camera.</summary>
    [Serializable]
    public class Preset
    {
        /// <summary>Viewport point (0..1) the aim ray goes through.</summary>
        public Vector2 rayOffset = new Vector2(0.5f, 0.5f);

        /// <summary>Where the HUD reticle sits for this preset.</summary>
        public Vector2 reticleOffset;
    }

    public Transform target;
    public Transform aimTarget;
    public bool stayBehindTarget;
    public bool allowRotation = true;
    public float distance = 5f;
    public float fadeDistance = 1f;
    public List<Preset> presets = new List<Preset>();

    readonly List<Renderer> m_objectsToFade = new List<Renderer>();

    public bool IsControllable { get; set; } = true;

    public Vector2 InputRotation { get; set; }

    public int CurrentPreset { get; private set; }

    /// <summary>Moves on to the next preset, back to the first after the last.</summary>
    public void CyclePresets()
    {
        if (presets.Count > 0)
        {
            CurrentPreset = (CurrentPreset + 1) % presets.Count;
        }
    }

    public void AddObjectToFade(Renderer renderer)
    {
        if (renderer != null && !m_objectsToFade.Contains(renderer))
        {
            m_objectsToFade.Add(renderer);
        }
    }

    public void RemoveObjectToFade(Renderer renderer)
    {
        m_objectsToFade.Remove(renderer);
    }

    void LateUpdate()
    {
        if (target == null)
        {
            return;
        }

        if (stayBehindTarget)
        {
            InputRotation = new Vector2(target.eulerAngles.y, InputRotation.y);
        }

        Quaternion rotation = Quaternion.Euler(InputRotation.y, InputRotation.x, 0f);
        transform.rotation = rotation;
        transform.position = target.position - rotation * Vector3.forward * distance;
    }
}
