/*
 * Owns a job queue and its worker threads: the constructor starts the requested number of threads,
 * each running a Worker over this same queue. put enqueues, get hands jobs to those workers, and
 * Dispose aborts the threads.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace WorkerThread
{
    public class WorkerQueue<T> : IWorkerQueue<T, ExecuteEvent<T>>
    {
        public ConcurrentQueue<ExecuteEvent<T>> queues { get; private set; }

        private List<Thread> threadList;

        public WorkerQueue(int wokers)
        {
            queues = new ConcurrentQueue<ExecuteEvent<T>>();
            threadList = new List<Thread>(wokers);
            for (int i = 0; i < wokers; i++)
            {

                // GetTotalMemory(true) forces a collection before reading, so each line reports
                // memory after cleanup.
                Console.WriteLine(string.Format("Thread\tcount: {0}\tMemory use:{1} ", Process.GetCurrentProcess().Threads.Count, GC.GetTotalMemory(true)));

                Thread t = new Thread(new Worker<T>(this).run);
                t.Name = string.Format("Worker{0}", i);
                t.Start();
                threadList.Add(t);
            }
        }


        public void Dispose()
        {
            foreach (var item in threadList)
            {
                item.Abort();
            }
        }

        public ExecuteEvent<T> get()
        {
             ExecuteEvent<T> data = null;          

            // SpinUntil retries TryDequeue until it succeeds, so get returns only once a job
            // exists, and callers wait with no timeout.
            SpinWait.SpinUntil(() =>
            {
                 return queues.TryDequeue(out data);
            });
            return data;
        }

        public void put(ExecuteEvent<T> data)
        {
            queues.Enqueue(data);
        }


    }
}
