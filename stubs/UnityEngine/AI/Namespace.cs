// Stands for Unity's UnityEngine.AI namespace (navigation meshes and agents). The game imports it in one AI module
// and takes nothing from it; an internal marker makes the using directive resolve.
namespace UnityEngine.AI { internal static class NamespaceMarker { } }
