// Stand-in for Unity's BaseEventData: the data passed to an event handler.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }
}
