/*
 * Contract for a worker that runs jobs drawn from its queue.
 */
namespace WorkerThread
{
    public interface IWorker<T, Execute,WorkerQueue>
        where Execute : IExecute<T>
        where WorkerQueue : IWorkerQueue<T,Execute>
    {
        WorkerQueue queues { get; }

        void run();

    }
}
