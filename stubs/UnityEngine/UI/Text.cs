// Stand-in for Unity's UI Text: keeps its string (never null), font size and colour; renders nothing.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] int m_FontSize = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
    }
}
