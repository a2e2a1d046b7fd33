// Stands for RAIN.Entities.Entity of the RAIN AI engine: what AIs perceive. Plain data: its form (the object it stands
// for) and whether it can be perceived.
using UnityEngine;

namespace RAIN.Entities
{
    public class Entity
    {
        public GameObject Form { get; set; }

        public bool IsActive { get; set; } = true;
    }
}
