using Beldavik.Saving;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Beldavik.UI
{
    /// <summary>
    /// One save game in a list of save games: shows its title and date, and raises Clicked when the
    /// player clicks it (its button calls OnClick). The selection highlight is shown while selected.
    /// </summary>
    public class UISaveGameEntry : MonoBehaviour
    {
        [SerializeField]
        private Text            m_title;
        [SerializeField]
        private Text            m_date;
        [SerializeField]
        private GameObject      m_selectionHighlight;

        public event UnityAction<UISaveGameEntry> Clicked;

        /// <summary>
        /// The index of the save game in the manager the list was built from.
        /// </summary>
        public int ID { get; set; }

        public ISaveGame SaveGame { get; private set; }

        public bool IsEmpty
        {
            get { return SaveGame == null; }
        }

        public virtual void SetSaveGame(ISaveGame saveGame)
        {
            SaveGame = saveGame;
            m_title.text = saveGame != null ? saveGame.Title : "Empty";
            m_date.text = saveGame != null ? saveGame.Timestamp.ToString("yyyy-MM-dd HH:mm") : string.Empty;
        }

        /// <summary>
        /// Called by the entry's button.
        /// </summary>
        public void OnClick()
        {
            if (Clicked != null)
            {
                Clicked.Invoke(this);
            }
        }

        public void OnSelected()
        {
            m_selectionHighlight.SetActive(true);
        }

        public void OnDeselected()
        {
            m_selectionHighlight.SetActive(false);
        }
    }
}
