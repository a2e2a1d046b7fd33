// Stand-in for Unity's UI Scrollbar: its size (0..1). No layout runs here: the host's part sets size as the content would.
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        [SerializeField] float m_Size = 0.2f;

        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
    }
}
