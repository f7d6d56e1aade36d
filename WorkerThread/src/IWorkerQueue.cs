/*
 * Contract for a disposable job queue: put adds a job, get hands one back.
 */
using System;
using System.Collections.Concurrent;

namespace WorkerThread
{
    public interface IWorkerQueue<T, Execute> : IDisposable where Execute : IExecute<T>
    {
        ConcurrentQueue<Execute> queues { get; }

        Execute get();

        void put(Execute data);
    }
}
