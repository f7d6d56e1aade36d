/*
 * Abstract base for a queued job: holds Data, leaves Execute to subclasses, and reports results
 * through Completed.
 */
using System;

namespace WorkerThread
{
    public abstract class ExecuteEvent<T> : IExecute<T>
    {
        public virtual T Data { get; set; }

        public delegate void CompletedEventHandler(object sender, bool ExectuteResult, EventArgs e);

        public event CompletedEventHandler Completed;

        /// <summary>
        /// With no Completed handler attached, the call does nothing.
        /// </summary>
        protected virtual void OnCompleted(EventArgs e, bool ExectuteResult)
        {
            if (Completed != null)
                Completed(this, ExectuteResult, e);
        }

        public abstract bool Execute();
    }
}
