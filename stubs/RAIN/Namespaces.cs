// Stands for the RAIN AI engine's namespaces that the game's AI modules import but take nothing from (behaviour trees,
// minds, senses, navigation meshes, steering, motion). Each holds one internal marker so that its using directive
// resolves (a namespace that encloses another needs none); `using Path = RAIN.Motion.Path;` needs RAIN.Motion.Path.
namespace RAIN.Action { internal static class NamespaceMarker { } }
namespace RAIN.Minds { internal static class NamespaceMarker { } }
namespace RAIN.Navigation.NavMesh.Actions { internal static class NamespaceMarker { } }
namespace RAIN.Perception.Sensors.Mechanism { internal static class NamespaceMarker { } }
namespace RAIN.Representation { internal static class NamespaceMarker { } }
namespace RAIN.Steering { internal static class NamespaceMarker { } }
namespace RAIN.Motion.Path { internal static class NamespaceMarker { } }
