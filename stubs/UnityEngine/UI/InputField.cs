// Stand-in for Unity's UI InputField: a Selectable that the game's console derives from; it keeps no text, as
// nothing in the game reads or types any.
namespace UnityEngine.UI
{
    public class InputField : Selectable { }
}
