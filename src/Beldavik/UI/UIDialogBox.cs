using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.UI
{
    /// <summary>
    /// Modal message box. Open shows the message with an OK button or with Accept and Decline
    /// buttons, and returns a task that finishes when the player presses one: true for OK or
    /// Accept, false for Decline.
    /// </summary>
    public class UIDialogBox : MonoBehaviour
    {
        public enum ButtonLayout
        {
            OK,
            AcceptAndDecline
        }

        [SerializeField]
        private Text            m_message;
        [SerializeField]
        private Button          m_okButton;
        [SerializeField]
        private Button          m_acceptButton;
        [SerializeField]
        private Button          m_declineButton;

        private AsyncTask<bool> m_task;
        private bool            m_listening;

        /// <summary>
        /// A box that is still waiting for an answer when opened again finishes its previous task
        /// with false, so no caller waits forever.
        /// </summary>
        public AsyncTask<bool> Open(string message, ButtonLayout layout)
        {
            AddButtonListeners();

            if (m_task != null)
            {
                m_task.Finish(false);
            }

            m_message.text = message;
            m_okButton.gameObject.SetActive(layout == ButtonLayout.OK);
            m_acceptButton.gameObject.SetActive(layout == ButtonLayout.AcceptAndDecline);
            m_declineButton.gameObject.SetActive(layout == ButtonLayout.AcceptAndDecline);

            m_task = new AsyncTask<bool>();
            gameObject.SetActive(true);
            return m_task;
        }

        /// <summary>
        /// The box usually starts inactive, so listeners are added on the first Open rather than
        /// in Awake.
        /// </summary>
        private void AddButtonListeners()
        {
            if (!m_listening)
            {
                m_okButton.onClick.AddListener(HandleAccepted);
                m_acceptButton.onClick.AddListener(HandleAccepted);
                m_declineButton.onClick.AddListener(HandleDeclined);
                m_listening = true;
            }
        }

        private void HandleAccepted()
        {
            Answer(true);
        }

        private void HandleDeclined()
        {
            Answer(false);
        }

        private void Answer(bool value)
        {
            // Hidden first, so a caller that opens another box when the task finishes keeps it
            // shown.
            gameObject.SetActive(false);
            AsyncTask<bool> task = m_task;
            m_task = null;
            if (task != null)
            {
                task.Finish(value);
            }
        }
    }
}
