// Stands for RAIN.Core.AI of the RAIN AI engine: one AI, with the body it moves, its working memory and its custom
// elements (the game's AI modules). Behaviour trees, senses and navigation are RAIN assets and are not written.
using System.Collections.Generic;
using RAIN.Memory;
using UnityEngine;

namespace RAIN.Core
{
    public class AI
    {
        readonly List<CustomAIElement> m_customElements = new List<CustomAIElement>();

        /// <summary>The character the AI controls.</summary>
        public GameObject Body { get; set; }

        public RAINMemory WorkingMemory { get; } = new RAINMemory();

        /// <summary>Adds a custom element; it belongs to this AI from then on.</summary>
        public void AddCustomElement(CustomAIElement element)
        {
            if (element == null || m_customElements.Contains(element)) return;
            element.AI = this;
            m_customElements.Add(element);
        }

        /// <summary>The first custom element of that type, or null.</summary>
        public T GetCustomElement<T>() where T : CustomAIElement
        {
            foreach (CustomAIElement element in m_customElements)
            {
                T found = element as T;
                if (found != null) return found;
            }
            return null;
        }

        internal IEnumerable<CustomAIElement> CustomElements { get { return m_customElements.ToArray(); } }
    }
}
