// Stand-in for Unity's Material: a shader and named properties (floats, colours, textures) really stored and read back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Nothing renders. HasProperty answers whether the property was set on this material.</summary>
    public class Material : Object
    {
        // A list of serializable entries, so that Instantiate's field copy gives the copy its own properties.
        List<Property> m_properties = new List<Property>();

        Material() { }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public bool HasProperty(string propertyName) { return Find(propertyName) != null; }
        public float GetFloat(string propertyName) { return Get<float>(propertyName); }
        public void SetFloat(string propertyName, float value) { Set(propertyName, value); }
        public Color GetColor(string propertyName) { return Get<Color>(propertyName); }
        public void SetColor(string propertyName, Color value) { Set(propertyName, value); }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName); }
        public void SetTexture(string propertyName, Texture value) { Set(propertyName, value); }

        /// <summary>Takes over every property of the other material, as Unity copies its saved properties.</summary>
        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_properties = mat.m_properties.Select(p => new Property { name = p.name, value = p.value }).ToList();
        }

        Property Find(string propertyName) { return m_properties.FirstOrDefault(p => p.name == propertyName); }

        T Get<T>(string propertyName)
        {
            Property p = Find(propertyName);
            return p != null && p.value is T ? (T)p.value : default(T);
        }

        void Set(string propertyName, object value)
        {
            Property p = Find(propertyName);
            if (p == null) m_properties.Add(p = new Property { name = propertyName });
            p.value = value;
        }

        [Serializable]
        class Property
        {
            public string name;
            public object value;
        }
    }
}
