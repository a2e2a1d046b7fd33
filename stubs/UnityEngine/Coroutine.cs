// Stand-in for Unity's Coroutine: the running state of an IEnumerator started by a MonoBehaviour, and what it waits for.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { FixedUpdate, Update, EndOfFrame }

        internal readonly MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal bool Done;
        object m_waitFor;
        int m_frame;
        float m_until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Stack.Push(routine);
        }

        internal void Wait(object instruction)
        {
            m_waitFor = instruction;
            m_frame = Time.frameCount;
            var seconds = instruction as WaitForSeconds;
            if (seconds != null) m_until = Time.time + seconds.m_Seconds;
        }

        internal bool IsReady(Phase phase)
        {
            if (m_waitFor is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (m_waitFor is WaitForFixedUpdate) return phase == Phase.FixedUpdate && Time.frameCount > m_frame;
            if (phase != Phase.Update || Time.frameCount <= m_frame) return false;
            if (m_waitFor is WaitForSeconds) return Time.time >= m_until;
            var other = m_waitFor as Coroutine;
            if (other != null) return other.Done;
            var operation = m_waitFor as AsyncOperation;
            if (operation != null) return operation.isDone;
            return true;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_until;
        public WaitForSecondsRealtime(float time) { m_until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly System.Func<bool> m_predicate;
        public WaitUntil(System.Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return !m_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly System.Func<bool> m_predicate;
        public WaitWhile(System.Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return m_predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// Unity calls a handler at once if it is added after the operation has already completed.
        /// Here a handler added after Complete is never called.
        /// </summary>
        public event System.Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; if (completed != null) completed(this); }
    }
}
