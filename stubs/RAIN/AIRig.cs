// Stands for RAIN.Core.AIRig of the RAIN AI engine: the component that runs an AI. Its body is its parent object (the
// rig sits on a child of the character), or its own object at the root, unless set. On Start it calls AIInit of every
// custom element once, and each frame Pre of all of them, then Post of all of them.
using UnityEngine;

namespace RAIN.Core
{
    public class AIRig : MonoBehaviour
    {
        readonly AI m_ai = new AI();

        public AI AI { get { return m_ai; } }

        void Awake()
        {
            if (m_ai.Body == null)
            {
                m_ai.Body = transform.parent != null ? transform.parent.gameObject : gameObject;
            }
        }

        void Start()
        {
            foreach (CustomAIElement element in m_ai.CustomElements) element.AIInit();
        }

        void Update()
        {
            foreach (CustomAIElement element in m_ai.CustomElements) element.Pre();
            foreach (CustomAIElement element in m_ai.CustomElements) element.Post();
        }
    }
}
