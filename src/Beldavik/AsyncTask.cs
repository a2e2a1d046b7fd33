/*
 * A task that coroutines can yield on until Finish is called: keepWaiting mirrors IsRunning, and
 * Finished is raised with the task itself. The generic subclass stores its result in Value before
 * raising the event.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Beldavik
{
    public class AsyncTask : CustomYieldInstruction, IAsyncTask
    {
        public event UnityAction<IAsyncTask> Finished;

        public AsyncTask()
        {
            IsRunning = true;
        }

        public bool IsRunning { get; protected set; }
        public override bool keepWaiting { get { return IsRunning; } }

        public void Finish()
        {
            // The guard makes Finish idempotent, so a second call neither changes state nor raises
            // Finished again.
            if (IsRunning) {
                IsRunning = false;
                RaiseFinishedEvent();
            }
        }

        protected void RaiseFinishedEvent()
        {
            if (Finished != null) {
                Finished.Invoke(this);
            }
        }
    }

    public class AsyncTask<V> : AsyncTask
    {
        public AsyncTask() : base() { }
        public V Value { get; set; }

        public void Finish(V value)
        {
            if (IsRunning) {
                IsRunning = false;
                Value = value;
                RaiseFinishedEvent();
            }
        }
    }
}
