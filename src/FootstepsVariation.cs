/*
 * Serializable settings that pair a sound group and per-foot variation names with a tag filter and
 * a layer filter.
 */
using UnityEngine;

[System.Serializable]
public class FootstepsVariation
{
    public string soundGroup;
    public string leftFootVariation;
    public string rightFootVariation;
    public string tagFilter;
    public LayerMask layerFilter;

    public FootstepsVariation() {}
}
