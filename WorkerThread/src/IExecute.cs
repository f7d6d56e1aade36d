/*
 * Contract for a job carrying Data and returning success from Execute.
 */
namespace WorkerThread
{
    public interface IExecute<T>
    {
        T Data {get;set;}

        bool Execute();
    }
}
