// Stand-in for Unity's GameObject: components, tag and layer, active state with Awake/OnEnable/OnDisable,
// component look-ups (also for interfaces), messages sent by reflection, and Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool m_dontDestroyOnLoad;
        internal bool m_isAsset;
        bool m_activeSelf = true;
        Transform m_transform;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.Attach(this);
            Components.Add(m_transform);
            Engine.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        // A clone made by Instantiate: its components are created without messages; AttachToScene sends them.
        GameObject(GameObject source, bool rectTransform)
        {
            name = source.name;
            tag = source.tag;
            layer = source.layer;
            m_activeSelf = source.m_activeSelf;
            m_transform = rectTransform ? new RectTransform() : new Transform();
            m_transform.Attach(this);
            Components.Add(m_transform);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_isAsset || m_destroyed) return false;
                for (Transform t = m_transform; t != null; t = t.parent)
                    if (!t.gameObject.m_activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (value == m_activeSelf) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            ActiveChanged(was);
        }

        /// <summary>Sends the messages that a change of this object's activeInHierarchy calls for, down its hierarchy.</summary>
        internal void ActiveChanged(bool was)
        {
            bool now = activeInHierarchy;
            if (was == now) return;
            foreach (GameObject go in ActiveBranch(true).ToList())
            {
                foreach (Component c in go.Components.ToList())
                {
                    if (now) Engine.Activate(c);
                    else Engine.Deactivate(c);
                }
            }
        }

        /// <summary>This object and the descendants whose activeInHierarchy follows it.</summary>
        IEnumerable<GameObject> ActiveBranch(bool root)
        {
            if (!root && !m_activeSelf) yield break;
            yield return this;
            foreach (Transform child in m_transform.Children.ToList())
                foreach (GameObject go in child.gameObject.ActiveBranch(false))
                    yield return go;
        }

        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (Transform child in m_transform.Children.ToList())
                foreach (GameObject go in child.gameObject.Hierarchy())
                    yield return go;
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(m_transform is RectTransform))
            {
                var rt = new RectTransform();
                rt.Attach(this);
                rt.TakeOver(m_transform);
                Components[0] = rt;
                m_transform = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            SerializedFields.ApplyDefaults(c);
            Components.Add(c);
            // Only the first type of each RequireComponent attribute is added here, unlike Unity,
            // which also adds the second and third types the attribute names.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            if (activeInHierarchy) Engine.Activate(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type) { return Components.FirstOrDefault(c => !c.m_destroyed && type.IsInstanceOfType(c)); }

        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

        public Component[] GetComponents(Type type) { return Components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component GetComponentInChildren(Type type, bool includeInactive) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return Hierarchy().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents(type)).ToArray();
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        public Component GetComponentInParent(Type type) { return GetComponentsInParent(type, false).FirstOrDefault(); }

        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var found = new List<Component>();
            for (Transform t = m_transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents(type));
            return found.ToArray();
        }

        // ---- messages ----

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Deliver(new[] { this }, methodName, value, options);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            Deliver(Hierarchy().ToList(), methodName, parameter, options);
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            var targets = new List<GameObject>();
            for (Transform t = m_transform; t != null; t = t.parent) targets.Add(t.gameObject);
            Deliver(targets, methodName, value, options);
        }

        void Deliver(IList<GameObject> targets, string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in targets)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.Components.ToList())
                    if (c is MonoBehaviour && !c.m_destroyed && Engine.SendTo(c, methodName, value)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- find ----

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in Engine.SceneObjects.Where(g => g.transform.parent == null && g.name == rootName))
                {
                    Transform t = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Engine.SceneObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.SceneObjects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        // ---- engine side ----

        internal GameObject CloneHierarchy(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(this, m_transform is RectTransform);
            map[this] = copy;
            map[m_transform] = copy.m_transform;
            foreach (Component c in Components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.Attach(copy);
                if (c is Behaviour) ((Behaviour)cc).m_enabled = ((Behaviour)c).m_enabled;
                copy.Components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in m_transform.Children)
                child.gameObject.CloneHierarchy(map).transform.SetParent(copy.m_transform, false);
            return copy;
        }

        /// <summary>Puts a fresh clone's hierarchy into the scene and sends Awake and OnEnable as a load does.</summary>
        internal void AttachToScene()
        {
            List<GameObject> all = Hierarchy().ToList();
            foreach (GameObject go in all) Engine.Register(go);
            if (!activeInHierarchy) return;
            foreach (GameObject go in all)
                if (go.activeInHierarchy)
                    foreach (Component c in go.Components.ToList()) Engine.Activate(c);
        }

        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            foreach (GameObject go in Hierarchy().Reverse().ToList())
            {
                foreach (Component c in go.Components.ToList()) c.DestroyNow();
                go.m_destroyed = true;
                Engine.Unregister(go);
            }
            if (m_transform.parent != null) m_transform.parent.Children.Remove(m_transform);
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
