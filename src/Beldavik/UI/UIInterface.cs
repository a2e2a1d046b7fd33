/*
 * Runs the in-game HUD as a menu state: interact, tip, climb and level-up prompts, notification
 * popups, and a row of the player's buff icons. Awake hooks the player's level-up and buff events
 * and registers the first instance as the static Instance. OnDestroy clears Instance only if it
 * still points here. Start shows the level-up prompt when any of the three classes has unspent
 * attribute points. Buff icons come from a pool built with CreateNewBuffIcon and FreeBuffIcon, and
 * each buff change returns every shown icon and draws the list again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DarkTonic.MasterAudio;

namespace Beldavik.UI
{
    public class UIInterface : MenuState
    {
        [SerializeField]
        [Header("Parameters")]
        private UIQuestTracker      m_questTracker;
        [SerializeField]
        private UIBreathMeter       m_breathMeter;
        [SerializeField]
        private GameObject          m_buffIconPrefab;
        [SerializeField]
        private RectTransform       m_buffIconRoot;
        [SerializeField]
        private NotificationPopup   m_notificationPopup;
        [SerializeField]
        private GameObject          m_interactPrompt;
        [SerializeField]
        private GameObject          m_climbPrompt;
        [SerializeField]
        private GameObject          m_levelUpPrompt;
        [SerializeField]
        private string              m_levelUpSoundGroup;
        /// <summary>
        /// Upper bound on icons drawn; visible buffs beyond it get no icon.
        /// </summary>
        [SerializeField]
        private int                 m_maxBuffIcons;
        [SerializeField]
        private GameObject          m_tip;

        /// <summary>
        /// Pool built from CreateNewBuffIcon and FreeBuffIcon; icons leave it through GetObject and
        /// go back through FreeObject.
        /// </summary>
        private GenericPool<BuffIcon>   m_buffIconPool;
        /// <summary>
        /// Icons currently shown, in buff order, emptied back into the pool at the start of each
        /// rebuild.
        /// </summary>
        private System.Collections.Generic.List<BuffIcon> m_buffIcons;
        private PlayerCharacter         m_playerCharacter;

        protected override void Awake()
        {
            base.Awake();

            PlayerController pc     = PlayerController.GetInstance();
            m_playerCharacter       = pc.GetComponent<PlayerCharacter>();
            m_playerCharacter.LeveledUp  += HandlePlayerLeveledUp;
            m_playerCharacter.BuffsChanged          += HandleBuffsChanged;
            m_buffIconPool          = new GenericPool<BuffIcon>(CreateNewBuffIcon, FreeBuffIcon, null);
            m_buffIcons             = new System.Collections.Generic.List<BuffIcon>();

            // Only the first UIInterface to wake becomes Instance; later ones stay unregistered.
            if (m_instance == null)
            {
                m_instance = this;
            }
        }

        void Start()
        {
            PlayerController pc             = PlayerController.GetInstance();
            PlayerClassManager classManager = pc.GetComponent<PlayerClassManager>();

            PlayerClass warrior = classManager.GetPlayerClass(PlayerClassType.Warrior);
            PlayerClass ranger  = classManager.GetPlayerClass(PlayerClassType.Ranger);
            PlayerClass mage    = classManager.GetPlayerClass(PlayerClassType.Mage);

            // Any class holding unspent points brings the prompt up at start, not only a level-up
            // seen while running.
            if (warrior.AttributePoints > 0 || ranger.AttributePoints > 0 || mage.AttributePoints > 0)
            {
                ShowLevelUpPrompt();
            }
        }

        void OnDestroy()
        {
            if (m_playerCharacter != null)
            {
                m_playerCharacter.LeveledUp -= HandlePlayerLeveledUp;
                m_playerCharacter.BuffsChanged -= HandleBuffsChanged;
            }

            // Destroying an instance that is not the registered one leaves Instance in place.
            if (m_instance == this)
            {
                m_instance = null;
            }
        }

        public void SetInteractMessage(string message)
        {
            // Writes to the first Text under the prompt; with none found, the message is dropped.
            Text text = m_interactPrompt.GetComponentInChildren<Text>();
            if (text != null)
            {
                text.text = message;
            }
        }

        public void ShowInteractPrompt()
        {
            m_interactPrompt.SetActive(true);
        }

        public void HideInteractPrompt()
        {
            m_interactPrompt.SetActive(false);
        }

        public void SetTipMessage(string message)
        {
            // The tip is optional: with no m_tip assigned, all three tip calls do nothing.
            if (m_tip != null)
            {
                Text text = m_tip.GetComponentInChildren<Text>();
                if (text != null)
                {
                    text.text = message;
                }
            }
        }

        public void ShowTipPrompt()
        {
            if (m_tip != null)
            {
                m_tip.SetActive(true);
            }
        }

        public void HideTipPrompt()
        {
            if (m_tip != null)
            {
                m_tip.SetActive(false);
            }
        }

        public void ShowClimbPrompt()
        {
            m_climbPrompt.SetActive(true);
        }

        public void HideClimbPrompt()
        {
            m_climbPrompt.SetActive(false);
        }

        /// <summary>
        /// Lets callers that hold a bool set the climb prompt without choosing between Show and
        /// Hide.
        /// </summary>
        public void ToggleClimbPrompt(bool enabled)
        {
            m_climbPrompt.SetActive(enabled);
        }

        public void ShowLevelUpPrompt()
        {
            // The entry animation is triggered only when the prompt turns on, so repeated
            // level-ups don't restart it, but the sound below plays on every call.
            if (!m_levelUpPrompt.activeSelf)
            {
                m_levelUpPrompt.SetActive(true);
                Animator animator = m_levelUpPrompt.GetComponent<Animator>();
                animator.SetTrigger("EnterScreen");
            }
            
            MasterAudio.PlaySound(m_levelUpSoundGroup);
        }

        public void PushNotification(string message)
        {
            // Notifications are dropped, not queued, while this menu is not visible.
            if (VisibleSelf && VisibleInHierarchy)
            {
                m_notificationPopup.PushNotification(message);
            }
        }

        public void PushNotification(string format, params object[] args)
        {
            if (VisibleSelf && VisibleInHierarchy)
            {
                // The args are formatted here, so a format string that refers past the given args
                // throws before the popup is reached.
                m_notificationPopup.PushNotification(string.Format(format, args));
            }
        }

        public void HideLevelUpPrompt()
        {
            if (m_levelUpPrompt.activeSelf)
            {
                m_levelUpPrompt.SetActive(false);
            }
        }

        private void HandleBuffsChanged(Character character)
        {
            // Every shown icon is returned first, so each call rebuilds the row from the
            // character's full buff list.
            foreach (BuffIcon buffIcon in m_buffIcons)
            {
                m_buffIconPool.FreeObject(buffIcon);
            }
            m_buffIcons.Clear();

            // Hidden buffs are skipped before the cap is counted, so the first visible buffs show, up
            // to the cap.
            for (int i = 0; i < character.BuffCount && m_buffIcons.Count < m_maxBuffIcons; i++)
            {
                Buff buff = character.GetBuff(i);

                if (!buff.HideInUI)
                {
                    BuffIcon buffIcon = m_buffIconPool.GetObject();
                    m_buffIcons.Add(buffIcon);
                    buffIcon.Initialize(buff);
                    // FreeBuffIcon deactivates icons, so each icon handed out is switched on here.
                    buffIcon.gameObject.SetActive(true);
                }
            }
            // The root is shown only while it holds an icon.
            m_buffIconRoot.gameObject.SetActive(m_buffIcons.Count > 0);
        }

        private void HandlePlayerLeveledUp(ILevelingCharacter character)
        {
            ShowLevelUpPrompt();
        }

        private BuffIcon CreateNewBuffIcon()
        {
            GameObject buffIconGO       = Instantiate(m_buffIconPrefab);
            RectTransform buffIconRect  = buffIconGO.GetComponent<RectTransform>();
            // New icons are parented to the buff root without keeping their world position and
            // placed last, so they line up after existing icons.
            buffIconRect.SetParent(m_buffIconRoot, false);
            buffIconRect.SetAsLastSibling();
            return buffIconGO.GetComponent<BuffIcon>();
        }

        private void FreeBuffIcon(BuffIcon buffIcon)
        {
            // Cleanup unbinds the buff so the hidden icon stops reading it in Update.
            buffIcon.Cleanup();
            buffIcon.gameObject.SetActive(false);
        }

        public UIQuestTracker QuestTracker { get { return m_questTracker; } }
        public UIBreathMeter BreathMeter { get { return m_breathMeter; } }

        /// <summary>
        /// Static slot behind Instance, set in Awake and cleared in OnDestroy.
        /// </summary>
        private static UIInterface m_instance;
        public static UIInterface Instance { get { return m_instance; } }
    }
}
