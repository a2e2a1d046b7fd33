// Stands for RAIN.Entities.EntityRig of the RAIN AI engine: the component that holds an Entity. The entity's form is the
// rig's parent object (the rig sits on a child of the character), or its own object at the root, unless set.
using UnityEngine;

namespace RAIN.Entities
{
    public class EntityRig : MonoBehaviour
    {
        readonly Entity m_entity = new Entity();

        public Entity Entity { get { return m_entity; } }

        void Awake()
        {
            if (m_entity.Form == null)
            {
                m_entity.Form = transform.parent != null ? transform.parent.gameObject : gameObject;
            }
        }
    }
}
