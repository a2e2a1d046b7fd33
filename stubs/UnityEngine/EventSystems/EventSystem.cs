// Stand-in for Unity's EventSystem: the current one and the selected object, with the select/deselect events
// sent as selection changes. It reads no input: pointer events are the host's part.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_systems = new List<EventSystem>();

        [NonSerialized] GameObject m_CurrentSelected;
        [NonSerialized] bool m_SelectionGuard;
        [NonSerialized] BaseEventData m_DummyData;

        /// <summary>
        /// Unlike Unity, where setting current moves the given system to the front of the list,
        /// current here has no setter; it is read-only and is always the first system still
        /// enabled.
        /// </summary>
        public static EventSystem current
        {
            get { s_systems.RemoveAll(s => s == null); return s_systems.Count > 0 ? s_systems[0] : null; }
        }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

        BaseEventData baseEventDataCache { get { return m_DummyData ?? (m_DummyData = new BaseEventData(this)); } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, baseEventDataCache); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            if (selected != m_CurrentSelected)
            {
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            m_SelectionGuard = false;
        }

        protected override void OnEnable() { base.OnEnable(); s_systems.Add(this); }
        protected override void OnDisable() { s_systems.Remove(this); base.OnDisable(); }
    }
}
