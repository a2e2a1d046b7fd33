// Stand-in for Unity's TextMesh: keeps its text and colour; nothing renders.
namespace UnityEngine
{
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }
}
