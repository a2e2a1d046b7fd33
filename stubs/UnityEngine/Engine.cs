// Stand-in only, not a Unity API: the frame loop that Unity runs by itself. The host (the example or a test)
// calls Step once a frame; it sends the messages, runs coroutines, Invoke and Destroy in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo[]> s_messages = new Dictionary<string, MethodInfo[]>();
        static readonly List<Action> s_animationEvents = new List<Action>();

        /// <summary>Raised by Reset, so that every part of the stand-in drops what it holds.</summary>
        internal static event Action Resetting;

        /// <summary>Raised at the very end of Step, so that a stand-in can advance its per-frame state once a frame.</summary>
        internal static event Action FrameEnded;

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            SceneManagement.SceneManager.ProcessPending();

            StartPending();
            // FixedUpdate runs exactly once per Step whatever deltaTime is. Unity runs it zero or
            // more times a frame on its fixed timestep.
            ForEachStarted("FixedUpdate");
            ResumeCoroutines(Coroutine.Phase.FixedUpdate);
            ForEachStarted("Update");
            RunInvokes();
            ResumeCoroutines(Coroutine.Phase.Update);
            foreach (Action send in s_animationEvents.ToList()) { s_animationEvents.Remove(send); send(); }
            foreach (MonoBehaviour b in Behaviours())
                if (b.m_started && b.isActiveAndEnabled && b.GetComponent<Animator>() != null) Call(b, "OnAnimatorMove");
            ForEachStarted("LateUpdate");
            // WaitForEndOfFrame resumes straight after LateUpdate here; in Unity it resumes after
            // the frame has been rendered.
            ResumeCoroutines(Coroutine.Phase.EndOfFrame);
            RunDestroyQueue();
            if (FrameEnded != null) FrameEnded();
        }

        /// <summary>Stand-in only: sends a message after the coming Update and before OnAnimatorMove, when Unity fires a clip's animation event.</summary>
        public static void SendAnimationEvent(GameObject target, string method, object value) { s_animationEvents.Add(() => target.SendMessage(method, value)); }

        /// <summary>Drops every object, coroutine and registry, and clears time.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToList()) { go.m_destroyed = true; foreach (Component c in go.Components) c.m_destroyed = true; }
            s_objects.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroyQueue.Clear();
            s_animationEvents.Clear();
            Time.Reset();
            if (Resetting != null) Resetting();
        }

        internal static IEnumerable<GameObject> SceneObjects { get { return s_objects.ToList(); } }

        internal static void Register(GameObject go) { if (!go.m_isAsset && !s_objects.Contains(go)) s_objects.Add(go); }

        internal static void Unregister(GameObject go) { s_objects.Remove(go); }

        static List<MonoBehaviour> Behaviours()
        {
            return s_objects.ToList().SelectMany(go => go.Components.OfType<MonoBehaviour>()).ToList();
        }

        static void StartPending()
        {
            for (bool any = true; any; )
            {
                any = false;
                foreach (MonoBehaviour b in Behaviours())
                {
                    if (b.m_started || !b.isActiveAndEnabled) continue;
                    b.m_started = any = true;
                    Call(b, "Start");
                }
            }
        }

        static void ForEachStarted(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (b.m_started && b.isActiveAndEnabled) Call(b, message);
        }

        // ---- component life cycle ----

        internal static void Activate(Component c)
        {
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                if (c is MonoBehaviour) Call(c, "Awake");
            }
            var b = c as Behaviour;
            if (b != null && b.enabled && !b.m_enableCalled && !b.m_destroyed && b.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void Deactivate(Component c)
        {
            var b = c as Behaviour;
            if (b != null && b.m_enableCalled) Disable(b);
            StopAll(c);
        }

        internal static void Enable(Behaviour b) { b.m_enableCalled = true; if (b is MonoBehaviour) Call(b, "OnEnable"); }

        internal static void Disable(Behaviour b) { b.m_enableCalled = false; if (b is MonoBehaviour) Call(b, "OnDisable"); }

        internal static void StopAll(Component c)
        {
            StopCoroutines(c as MonoBehaviour);
        }

        // ---- messages ----

        static MethodInfo[] FindMessage(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + ":" + name;
            MethodInfo[] found;
            if (s_messages.TryGetValue(key, out found)) return found;
            found = new MethodInfo[0];
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                MethodInfo[] declared = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
                if (declared.Length > 0) { found = declared; break; }
            }
            s_messages[key] = found;
            return found;
        }

        /// <summary>Calls an engine message with these arguments if the component's type declares it.</summary>
        internal static bool Call(Component c, string name, params object[] args)
        {
            MethodInfo m = FindMessage(c.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == args.Length)
                ?? FindMessage(c.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m == null) return false;
            Run(c, m, m.GetParameters().Length == 0 ? new object[0] : args);
            return true;
        }

        /// <summary>Delivers a SendMessage: a method with one parameter gets the value, one with none is called without it.</summary>
        internal static bool SendTo(Component c, string name, object value)
        {
            MethodInfo[] methods = FindMessage(c.GetType(), name);
            MethodInfo m = methods.FirstOrDefault(x => x.GetParameters().Length == 1 && (value == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                ?? methods.FirstOrDefault(x => x.GetParameters().Length == 1 && x.GetParameters()[0].IsOptional)
                ?? methods.FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m == null)
            {
                if (methods.Length > 0) Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name);
                return methods.Length > 0;
            }
            object[] args = m.GetParameters().Length == 0 ? new object[0] : new[] { value ?? (m.GetParameters()[0].HasDefaultValue ? m.GetParameters()[0].DefaultValue : null) };
            Run(c, m, args);
            return true;
        }

        static void Run(Component c, MethodInfo m, object[] args)
        {
            object result;
            try { result = m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
            var routine = result as IEnumerator;
            // Here any message whose method returns an IEnumerator, including Update, starts a
            // coroutine; Unity lets only some messages, such as Start, be coroutines.
            if (routine != null && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, routine);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            if (owner == null) return;
            foreach (Coroutine co in s_coroutines.Where(x => (object)x.Owner == owner).ToList()) Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.Done = true;
            s_coroutines.Remove(co);
        }

        static void ResumeCoroutines(Coroutine.Phase phase)
        {
            foreach (Coroutine co in s_coroutines.ToList())
            {
                if (co.Done) continue;
                if (Object.IsNull(co.Owner) || !co.Owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                if (co.IsReady(phase)) Advance(co);
            }
        }

        static void Advance(Coroutine co)
        {
            while (!co.Done)
            {
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var nested = top.Current as IEnumerator;
                if (nested != null) { co.Stack.Push(nested); continue; }
                co.Wait(top.Current);
                return;
            }
        }

        // ---- Invoke ----

        class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Rate;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = UnityEngine.Time.time + time, Rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            s_invokes.RemoveAll(e => (object)e.Owner == owner && (method == null || e.Method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_invokes.ToList())
            {
                if (Object.IsNull(e.Owner)) { s_invokes.Remove(e); continue; }
                if (e.Time > UnityEngine.Time.time || !s_invokes.Contains(e)) continue;
                if (e.Rate > 0f) e.Time += e.Rate;
                else s_invokes.Remove(e);
                if (!Call(e.Owner, e.Method)) Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
            }
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, UnityEngine.Time.time + delay));
        }

        static void RunDestroyQueue()
        {
            foreach (var entry in s_destroyQueue.ToList())
            {
                if (entry.Value > UnityEngine.Time.time) continue;
                s_destroyQueue.Remove(entry);
                if (!Object.IsNull(entry.Key)) entry.Key.DestroyNow();
            }
        }
    }
}
