// Stand-in for Unity's UI Text: keeps its string (never null) and colour; renders nothing.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] protected string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}
