/*
 * Base for jobs run by HttpWorker. The worker sets Data to its HttpClient and calls Execute, and
 * subclasses raise Completed through OnCompleted with the result and response body.
 */
using System;
using WorkerThread;

namespace QuadaTra.MainClass
{
    public abstract class HttpClientExecuteEvent : IExecute<System.Net.Http.HttpClient>
    {
        public delegate void CompletedEventHandler(object sender, bool ExectuteResult, string ResponseData, EventArgs e);
        public event CompletedEventHandler Completed;

        protected virtual void OnCompleted(EventArgs e, bool ExectuteResult, string ResponseData)
        {
            if (Completed != null)
                Completed(this, ExectuteResult, ResponseData, e);
        }

        /// <summary>
        /// Set by the worker just before Execute.
        /// </summary>
        public virtual System.Net.Http.HttpClient Data
        {
            get; set;
        }
        
        public string ResponseData
        {
            get; set;
        }

        public abstract bool Execute();
    }
}
