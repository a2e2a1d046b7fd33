using UnityEngine;

namespace Beldavik.UI
{
    /// <summary>
    /// One screen of a MenuStateMachine, found by its ID. The machine opens it (OnEnter) and closes
    /// it (OnExit); a state that belongs to a machine is shown only while open. Visibility and
    /// focus are applied through the CanvasGroup: a hidden state is transparent and blocks no
    /// raycasts, and only a focused state's controls are interactable. A state that no machine
    /// manages is shown whenever VisibleSelf is set (the HUD).
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public abstract class MenuState : MonoBehaviour
    {
        [SerializeField]
        private string              m_id;
        [SerializeField]
        private bool                m_visibleSelf = true;
        [SerializeField]
        private bool                m_hasFocusSelf = true;

        private CanvasGroup         m_canvasGroup;
        private MenuStateMachine    m_stateMachine;
        private bool                m_isOpen;
        private bool                m_isTopState;

        protected virtual void Awake()
        {
            ApplyVisibility();
        }

        /// <summary>
        /// Called by the state machine right after the state is opened (IsOpen is already true).
        /// </summary>
        public virtual void OnEnter()
        {
        }

        /// <summary>
        /// Called by the state machine right after the state is closed (IsOpen is already false).
        /// </summary>
        public virtual void OnExit()
        {
        }

        /// <summary>
        /// Called by the machine that lists this state, before any state is opened.
        /// </summary>
        internal void Attach(MenuStateMachine stateMachine)
        {
            m_stateMachine = stateMachine;
            ApplyVisibility();
        }

        internal void Enter()
        {
            m_isOpen = true;
            m_isTopState = true;
            ApplyVisibility();
            OnEnter();
        }

        internal void Exit()
        {
            m_isOpen = false;
            m_isTopState = false;
            ApplyVisibility();
            OnExit();
        }

        /// <summary>
        /// A state covered by another one stays open and visible, but loses its focus until the
        /// states above it are popped.
        /// </summary>
        internal void SetTopState(bool isTopState)
        {
            m_isTopState = isTopState;
            ApplyVisibility();
        }

        private void ApplyVisibility()
        {
            if (m_canvasGroup == null)
            {
                m_canvasGroup = GetComponent<CanvasGroup>();
                if (m_canvasGroup == null)
                {
                    return;
                }
            }

            bool shown = IsShown;
            m_canvasGroup.alpha = shown ? 1.0f : 0.0f;
            m_canvasGroup.blocksRaycasts = shown;
            m_canvasGroup.interactable = shown && HasFocus;
        }

        /// <summary>
        /// Shown by itself: visible, and open if a machine manages it.
        /// </summary>
        private bool IsShown
        {
            get { return m_visibleSelf && (m_stateMachine == null || m_isOpen); }
        }

        /// <summary>
        /// Focused by itself and not covered by another state of its machine.
        /// </summary>
        private bool HasFocus
        {
            get { return m_hasFocusSelf && (m_stateMachine == null || m_isTopState); }
        }

        public string ID
        {
            get { return m_id; }
            set { m_id = value; }
        }

        /// <summary>
        /// True between the machine's OnEnter and OnExit of this state.
        /// </summary>
        public bool IsOpen
        {
            get { return m_isOpen; }
        }

        /// <summary>
        /// The state's own visibility; a state that a machine manages is also hidden while closed.
        /// </summary>
        public bool VisibleSelf
        {
            get { return m_visibleSelf; }
            set
            {
                m_visibleSelf = value;
                ApplyVisibility();
            }
        }

        /// <summary>
        /// True when this state is shown, its object is active in the hierarchy and every menu
        /// state above it in the transform hierarchy is visible too.
        /// </summary>
        public bool VisibleInHierarchy
        {
            get
            {
                if (!IsShown || !gameObject.activeInHierarchy)
                {
                    return false;
                }

                Transform parent = transform.parent;
                MenuState parentState = parent != null ? parent.GetComponentInParent<MenuState>() : null;
                return parentState == null || parentState.VisibleInHierarchy;
            }
        }

        /// <summary>
        /// The state's own focus; while false its controls are not interactable (e.g. during a
        /// purchase).
        /// </summary>
        public bool HasFocusSelf
        {
            get { return m_hasFocusSelf; }
            set
            {
                m_hasFocusSelf = value;
                ApplyVisibility();
            }
        }
    }
}
