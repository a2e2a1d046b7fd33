// Stand-in for Unity's Renderer: keeps its enabled state and materials; nothing renders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Reading material(s) gives this renderer its own copies of the shared materials, as Unity does.</summary>
    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];
        [NonSerialized] List<Material> m_instances = new List<Material>();

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set { SetFirst(value); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_materials.Clone(); }
            set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_materials.Length; i++) Instance(i);
                return (Material[])m_materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        void SetFirst(Material value)
        {
            if (m_materials.Length == 0) m_materials = new Material[1];
            m_materials[0] = value;
        }

        Material Instance(int index)
        {
            Material shared = m_materials[index];
            if (shared == null) return null;
            if (m_instances == null) m_instances = new List<Material>();
            if (m_instances.Contains(shared)) return shared;
            var copy = new Material(shared) { name = shared.name + " (Instance)" };
            m_instances.Add(copy);
            m_materials[index] = copy;
            return copy;
        }
    }
}
