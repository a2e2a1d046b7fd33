using UnityEngine;

/// <summary>
/// A class skill; the buffs it grants show its icon.
/// </summary>
[System.Serializable]
public class Skill
{
    [SerializeField] private Sprite m_icon;

    public Sprite Icon { get { return m_icon; } }
}
