// Stand-in for Unity's Camera: keeps its settings and makes rays from its transform for a Screen.width x Screen.height screen.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float aspect { get { return Screen.width / (float)Screen.height; } }

        /// <summary>The first enabled Camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.SceneObjects)
                {
                    if (!go.activeInHierarchy || go.tag != "MainCamera") continue;
                    Camera cam = go.Components.OfType<Camera>().FirstOrDefault(c => c.enabled && !c.m_destroyed);
                    if (cam != null) return cam;
                }
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        /// <summary>A ray from the near plane through a viewport point ((0,0) bottom left, (1,1) top right); z is ignored, as in Unity.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Transform t = transform;
            float x = 2f * position.x - 1f, y = 2f * position.y - 1f;
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var direction = new Vector3(x * tan * aspect, y * tan, 1f);
            return new Ray(t.position + t.rotation * (direction * nearClipPlane), t.rotation * direction);
        }
    }
}
