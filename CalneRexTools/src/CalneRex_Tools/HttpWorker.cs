/*
 * Loop body for one queue thread: it takes jobs one by one, hands each its own HttpClient and runs
 * it.
 */
using System;
using System.Threading;
using WorkerThread;

namespace QuadaTra.MainClass
{
    class HttpWorker : IWorker<System.Net.Http.HttpClient, HttpClientExecuteEvent, HttpWorkQueue>
    {
        public HttpWorkQueue queues { get; private set; }
        public System.Net.Http.HttpClient client;

        public HttpWorker(HttpWorkQueue q)
        {
            queues = q;
            client = new System.Net.Http.HttpClient();
            // One-second timeout, so a slower host is reported as a failed request.
            client.Timeout = TimeSpan.FromSeconds(1);
        }
        public void run()
        {
            // Never ends, since the lambda returns false.
            SpinWait.SpinUntil(() => {
                HttpClientExecuteEvent i = queues.get();
                i.Data = client;
                i.Execute();
                return false;
            });
        }
    }
}
