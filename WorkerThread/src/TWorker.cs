/*
 * Worker loop: run pulls jobs from the shared WorkerQueue and executes each in turn.
 */
namespace WorkerThread
{
    public class Worker<T>:IWorker<T, ExecuteEvent<T>, WorkerQueue<T>>
    {
        public WorkerQueue<T> queues { get; private set; }

        public Worker(WorkerQueue<T> q)
        {
            queues = q;
        }

        public void run()
        {
            // Never exits, and the result of Execute is discarded.
            while (true)
                queues.get().Execute();
        }
    }
}
