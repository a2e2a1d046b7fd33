// Stand-in for Unity's ExecuteEvents: sends an event to the active, enabled handlers on an object, as the EventSystem does.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T handler in handlers)
            {
                try { functor(handler, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }

        static List<T> Handlers<T>(GameObject go)
        {
            var found = new List<T>();
            if (go == null || !go.activeInHierarchy) return found;
            foreach (Component c in go.GetComponents<Component>())
            {
                var b = c as Behaviour;
                if (c is T && (b == null || b.isActiveAndEnabled)) found.Add((T)(object)c);
            }
            return found;
        }
    }
}
