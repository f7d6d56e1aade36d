/*
 * Fixed pool of threads that run queued HTTP jobs. The constructor builds one HttpWorker thread
 * per requested worker and Start launches them. put enqueues a job, and get spins until a job can
 * be dequeued.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WorkerThread;

namespace QuadaTra.MainClass
{
    class HttpWorkQueue : IWorkerQueue<System.Net.Http.HttpClient, HttpClientExecuteEvent>, IDisposable
    {
        public ConcurrentQueue<HttpClientExecuteEvent> queues { get; private set; }
        private List<Thread> threadList;

        public HttpWorkQueue(int wokers)
        {
            queues = new ConcurrentQueue<HttpClientExecuteEvent>();
            threadList = new List<Thread>(wokers);
            for (int j = 0; j < wokers; j++)
            {
                // Logs the process thread count and memory as each worker is made;
                // GetTotalMemory(true) forces a collection each time.
                Console.WriteLine(string.Format("Thread\tcount: {0}\tMemory use:{1} ", Process.GetCurrentProcess().Threads.Count, GC.GetTotalMemory(true)));

                Thread th = new Thread(new HttpWorker(this).run);
                th.Name = string.Format("Worker{0}", j);
                th.Priority = ThreadPriority.Highest;
                // Background threads, so their endless loops do not keep the process alive at
                // exit.
                th.IsBackground = true;
                threadList.Add(th);
            }

        }

        public void Start()
        {
            Parallel.ForEach(threadList, (o) =>
            {
                o.Start();
            });
        }

        public void Dispose()
        {
            Parallel.ForEach(threadList, (o) =>
            {
                o.Abort();
            });
        }

        /// <summary>
        /// Spins the calling worker until a job arrives, so idle workers keep polling the queue.
        /// </summary>
        public HttpClientExecuteEvent get()
        {
            HttpClientExecuteEvent data = null;
            SpinWait.SpinUntil(() => {
                return queues.TryDequeue(out data);
            });
            return data;
        }

        public void put(HttpClientExecuteEvent data)
        {
            queues.Enqueue(data);
        }
    }
}
