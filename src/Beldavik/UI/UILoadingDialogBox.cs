using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.UI
{
    /// <summary>
    /// Message box with no buttons, shown while a long operation runs; its owner closes it.
    /// </summary>
    public class UILoadingDialogBox : MonoBehaviour
    {
        [SerializeField]
        private Text m_message;

        public void Open(string message)
        {
            m_message.text = message;
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
