// Stand-in for Unity's RenderSettings: the scene's fog switch, kept and reported back (reset by Engine.Reset); nothing renders.
namespace UnityEngine
{
    public static class RenderSettings
    {
        static RenderSettings() { Engine.Resetting += () => fog = false; }

        public static bool fog { get; set; }
    }
}
