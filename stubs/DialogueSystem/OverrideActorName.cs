// Stand-in for the Dialogue System's OverrideActorName: a component that gives its GameObject the actor name to show
// in place of the object's own name.
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public class OverrideActorName : MonoBehaviour
    {
        public string overrideName;
    }
}
