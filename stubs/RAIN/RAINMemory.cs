// Stands for RAIN.Memory.RAINMemory of the RAIN AI engine: an AI's working memory, items stored by name. A name that was
// never set gives default(T).
using System.Collections.Generic;

namespace RAIN.Memory
{
    public class RAINMemory
    {
        readonly Dictionary<string, object> m_items = new Dictionary<string, object>();

        public T GetItem<T>(string name)
        {
            object value;
            if (m_items.TryGetValue(name, out value) && value is T) return (T)value;
            return default(T);
        }

        public object GetItem(string name)
        {
            object value;
            return m_items.TryGetValue(name, out value) ? value : null;
        }

        public void SetItem<T>(string name, T value)
        {
            m_items[name] = value;
        }
    }
}
