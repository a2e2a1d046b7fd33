// Stand-in for Unity's TextAsset: a text file imported as an asset (XML data, for example); it holds the text it
// was made with.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string m_Text;

        public TextAsset(string text)
        {
            m_Text = text ?? string.Empty;
        }

        public string text { get { return m_Text; } }
    }
}
