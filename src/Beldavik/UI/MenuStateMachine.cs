using System.Collections.Generic;
using UnityEngine;

namespace Beldavik.UI
{
    /// <summary>
    /// A stack of menu states: PushState opens a state by ID over the current one, PopState closes
    /// the top state and gives the focus back to the one below. States are listed in the inspector;
    /// the start state, if any, is pushed on Start.
    /// </summary>
    public class MenuStateMachine : MonoBehaviour
    {
        [SerializeField]
        private MenuState[]     m_states;
        [SerializeField]
        private string          m_startState;

        private List<MenuState> m_stack = new List<MenuState>();

        void Awake()
        {
            foreach (MenuState state in m_states)
            {
                if (state != null)
                {
                    state.Attach(this);
                }
            }
        }

        void Start()
        {
            if (!string.IsNullOrEmpty(m_startState) && m_stack.Count == 0)
            {
                PushState(m_startState);
            }
        }

        /// <summary>
        /// Opens the state with this ID over the current one. An unknown ID or a state that is
        /// already open is ignored with a warning.
        /// </summary>
        public void PushState(string id)
        {
            MenuState state = FindState(id);
            if (state == null)
            {
                Debug.LogWarning(string.Format("MenuStateMachine: no menu state with ID '{0}'", id), this);
                return;
            }

            if (m_stack.Contains(state))
            {
                Debug.LogWarning(string.Format("MenuStateMachine: menu state '{0}' is already open", id), this);
                return;
            }

            if (m_stack.Count > 0)
            {
                m_stack[m_stack.Count - 1].SetTopState(false);
            }

            m_stack.Add(state);
            state.Enter();
        }

        /// <summary>
        /// Closes the top state; the state below it, if any, gets its focus back.
        /// </summary>
        public void PopState()
        {
            if (m_stack.Count == 0)
            {
                return;
            }

            MenuState state = m_stack[m_stack.Count - 1];
            m_stack.RemoveAt(m_stack.Count - 1);
            state.Exit();

            if (m_stack.Count > 0)
            {
                m_stack[m_stack.Count - 1].SetTopState(true);
            }
        }

        private MenuState FindState(string id)
        {
            foreach (MenuState state in m_states)
            {
                if (state != null && state.ID == id)
                {
                    return state;
                }
            }

            return null;
        }
    }
}
